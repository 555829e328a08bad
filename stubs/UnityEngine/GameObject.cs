// Stand-in for the Unity engine's GameObject: a named, tagged, activatable holder of components in the transform
// hierarchy; only the members the game calls, plus SendMessage for the host's animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component> ();
        [NonSerialized] internal Transform m_transform;
        [NonSerialized] internal bool m_active_self = true;
        [NonSerialized] internal bool m_dont_destroy;
        // The root of a registered prefab: a template outside every scene, never active, woken or updated.
        [NonSerialized] internal bool m_prefab;

        public GameObject () : this ("New Game Object") { }

        public GameObject (string name)
        {
            m_name = name;
            m_transform = new Transform ();
            m_transform.m_gameObject = this;
            m_components.Add (m_transform);
            Runtime.s_objects.Add (this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_active_self; } }

        public bool activeInHierarchy { get { return activeInTree && !m_transform.root.m_gameObject.m_prefab; } }

        // Active here and up the hierarchy, inside a prefab too.
        internal bool activeInTree
        {
            get
            {
                for (Transform t = m_transform; !ReferenceEquals (t, null); t = t.m_parent)
                    if (!t.m_gameObject.m_active_self)
                        return false;
                return true;
            }
        }

        public void SetActive (bool value)
        {
            if (value == m_active_self)
                return;
            bool was_active = activeInHierarchy;
            m_active_self = value;
            Runtime.activeChanged (this, was_active);
        }

        public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

        public Component AddComponent (Type componentType)
        {
            Component c = (Component)Activator.CreateInstance (componentType, true);
            c.m_gameObject = this;
            // A RectTransform takes the place of the Transform.
            if (c is Transform t)
                m_transform.replaceWith (t);
            else
                m_components.Add (c);
            if (c is MonoBehaviour mb)
                Runtime.added (mb);
            return c;
        }

        public T GetComponent<T> ()
        {
            foreach (Component c in m_components)
                if (c is T found)
                    return found;
            return default (T);
        }

        // The lookups below look at active objects only, as the engine's do (in a prefab, at those set active).
        public T GetComponentInChildren<T> ()
        {
            T[] found = GetComponentsInChildren<T> ();
            return found.Length > 0 ? found[0] : default (T);
        }

        public T[] GetComponentsInChildren<T> ()
        {
            List<T> found = new List<T> ();
            foreach (GameObject go in Runtime.hierarchy (this))
                if (go.activeInTree)
                    foreach (Component c in go.m_components)
                        if (c is T t)
                            found.Add (t);
            return found.ToArray ();
        }

        public T GetComponentInParent<T> ()
        {
            for (Transform t = m_transform; !ReferenceEquals (t, null); t = t.m_parent)
                if (t.m_gameObject.activeInTree) {
                    T found = t.m_gameObject.GetComponent<T> ();
                    if (found != null)
                        return found;
                }
            return default (T);
        }

        // Calls the named method on every behaviour of this object, as an animation event does.
        public void SendMessage (string methodName, object value = null)
        {
            if (activeInHierarchy)
                Runtime.sendMessage (this, methodName, value);
        }

        public static GameObject Find (string name)
        {
            foreach (GameObject go in Runtime.live ())
                if (go.m_name == name)
                    return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag (string tag)
        {
            GameObject[] found = FindGameObjectsWithTag (tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag (string tag)
        {
            List<GameObject> found = new List<GameObject> ();
            foreach (GameObject go in Runtime.live ())
                if (go.tag == tag)
                    found.Add (go);
            return found.ToArray ();
        }
    }
}
