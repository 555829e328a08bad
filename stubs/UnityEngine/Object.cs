// Stand-in for the Unity engine (UnityEngine.Object, Component, Behaviour, MonoBehaviour): not the engine, only the
// members the game and the platform library call. A destroyed object compares equal to null, as in the engine.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string m_name;
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] internal readonly int m_id = ++Runtime.s_last_id;

        // A component's name is its GameObject's name.
        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && !ReferenceEquals (c.m_gameObject, null) ? c.m_gameObject.m_name : m_name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && !ReferenceEquals (c.m_gameObject, null))
                    c.m_gameObject.m_name = value;
                else
                    m_name = value;
            }
        }

        static bool isAlive (Object o) { return !ReferenceEquals (o, null) && !o.m_destroyed; }

        static bool compare (Object a, Object b)
        {
            if (ReferenceEquals (a, null) || ReferenceEquals (b, null))
                return !isAlive (a) && !isAlive (b);
            return ReferenceEquals (a, b);
        }

        public static implicit operator bool (Object o) { return isAlive (o); }
        public static bool operator == (Object a, Object b) { return compare (a, b); }
        public static bool operator != (Object a, Object b) { return !compare (a, b); }
        public override bool Equals (object other) { return (other == null || other is Object) && compare (this, other as Object); }
        public override int GetHashCode () { return m_id; }

        public static void Destroy (Object obj) { Destroy (obj, 0f); }
        public static void Destroy (Object obj, float t) { Runtime.destroyLater (obj, t); }

        public static void DontDestroyOnLoad (Object target)
        {
            // A component or child object here marks its whole root to survive scene loads,
            // whereas Unity's DontDestroyOnLoad works only for root objects or components on them
            // and leaves a child object as it is.
            GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
            if (!ReferenceEquals (go, null))
                go.transform.root.gameObject.m_dont_destroy = true;
        }

        public static T Instantiate<T> (T original) where T : Object { return (T)Runtime.instantiate (original, null, null); }
        public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Runtime.instantiate (original, position, rotation); }

        public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType (typeof (T)); }
        public static Object FindObjectOfType (Type type) { return Runtime.findObjectOfType (type); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public T GetComponent<T> () { return m_gameObject.GetComponent<T> (); }
        public T GetComponentInChildren<T> () { return m_gameObject.GetComponentInChildren<T> (); }
        public T[] GetComponentsInChildren<T> () { return m_gameObject.GetComponentsInChildren<T> (); }
        public T GetComponentInParent<T> () { return m_gameObject.GetComponentInParent<T> (); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled only stores the flag here, so no OnEnable or OnDisable runs; Unity calls
        /// them on a MonoBehaviour whose enabled value changes.
        /// </summary>
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled { get { return enabled && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_started;

        // Runs up to the routine's first yield now; the rest runs in later frames.
        public Coroutine StartCoroutine (IEnumerator routine) { return Runtime.startCoroutine (this, routine); }

        public void StopCoroutine (Coroutine routine)
        {
            if (routine != null)
                routine.m_done = true;
        }

        // Calls the named method, private or overridden, of this object after time seconds.
        public void Invoke (string methodName, float time) { Runtime.invoke (this, methodName, time); }
    }
}
