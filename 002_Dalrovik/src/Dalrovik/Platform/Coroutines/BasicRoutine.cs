using System;

namespace Dalrovik.Platform.Coroutines
{
    /// <summary>
    /// Base of every routine: it starts Running and is Done once its state leaves Running.
    /// </summary>
    public abstract class BasicRoutine : IRoutine
    {
        protected RoutineState state = RoutineState.Running;

        public object Owner { get; set; }

        public Exception Exception { get; private set; }

        public RoutineState State
        {
            get { return state; }
        }

        public bool Done
        {
            get { return state != RoutineState.Running; }
        }

        public abstract void Step();

        public virtual void Kill()
        {
            if ( Done )
                return;
            state = RoutineState.Killed;
        }

        /// <summary>
        /// Records the exception; with throws set the routine also ends, through Kill, so a
        /// container kills its children too.
        /// </summary>
        protected void Throw( Exception e, bool throws )
        {
            Exception = e;
            if ( throws )
            {
                Kill();
            }
        }
    }
}
