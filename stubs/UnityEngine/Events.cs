// Stand-in for the Unity engine's events (UnityEngine.Events) and the UI's base behaviour (UnityEngine.EventSystems):
// an event keeps its listeners and Invoke runs them in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction ();
    public delegate void UnityAction<T0> (T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> m_listeners = new List<UnityAction> ();

        public void AddListener (UnityAction call) { m_listeners.Add (call); }

        public void Invoke ()
        {
            foreach (UnityAction call in m_listeners.ToArray ())
                call ();
        }
    }

    public abstract class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>> ();

        public void AddListener (UnityAction<T0> call) { m_listeners.Add (call); }

        public void Invoke (T0 arg0)
        {
            foreach (UnityAction<T0> call in m_listeners.ToArray ())
                call (arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start () { }
    }
}
