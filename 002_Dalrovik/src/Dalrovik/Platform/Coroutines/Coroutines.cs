/*
 * A Unity component that owns one Routines list and steps it in exactly one of FixedUpdate, Update
 * or LateUpdate, as chosen by SetPhase, with Update as the default. Adding, killing and
 * ExceptionHandler forward straight to that list, and destroying the component kills every routine
 * it still owns that isn't done.
 */
using System;

namespace Dalrovik.Platform.Coroutines
{
    public class Coroutines : UnityEngine.MonoBehaviour
    {
        public Action<Exception> ExceptionHandler
        {
            get { return routines.ExceptionHandler; }
            set { routines.ExceptionHandler = value; }
        }

        public enum Phase
        {
            FixedUpdate,
            Update,
            LateUpdate
        }

        private Phase phase = Phase.Update;
        private Routines routines = new Routines();

        public void OnDestroy()
        {
            KillAll();
        }

        /// <summary>
        /// Takes effect at the next Unity callback. For example, switching from Update to
        /// LateUpdate during Update steps the list a second time in that frame.
        /// </summary>
        public void SetPhase( Phase phase )
        {
            this.phase = phase;
        }

        public IRoutine Add( object value )
        {
            return routines.Add( value );
        }
        public IRoutine AddWithMarker( object value, object marker )
        {
            return routines.AddWithMarker( value, marker );
        }

        public void Kill( IRoutine routine )
        {
            routines.Kill( routine );
        }

        public void KillByMarker( object marker )
        {
            routines.KillByMarker( marker );
        }

        public void KillAll()
        {
            routines.KillAll();
        }

        public void FixedUpdate()
        {
            if (phase == Phase.FixedUpdate)
            {
                routines.Update();
            }
        }

        public void Update()
        {
            if (phase == Phase.Update)
            {
                routines.Update();
            }
        }

        public void LateUpdate()
        {
            if (phase == Phase.LateUpdate)
            {
                routines.Update();
            }
        }
    }
}
