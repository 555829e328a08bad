// Stand-in for the Unity engine's Transform and RectTransform: position, rotation and scale relative to a parent, the
// children, and a UI rectangle; only the members the game calls, plus what the host sets up scenes with.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform> ();

        Vector3 m_local_position = Vector3.zero;
        Quaternion m_local_rotation = Quaternion.identity;
        Vector3 m_local_scale = Vector3.one;

        public Vector3 localPosition { get { return m_local_position; } set { m_local_position = value; } }
        public Vector3 localScale { get { return m_local_scale; } set { m_local_scale = value; } }

        public Vector3 position
        {
            get { return ReferenceEquals (m_parent, null) ? m_local_position : m_parent.transformPoint (m_local_position); }
            set { m_local_position = ReferenceEquals (m_parent, null) ? value : m_parent.inverseTransformPoint (value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals (m_parent, null) ? m_local_rotation : m_parent.rotation * m_local_rotation; }
            set { m_local_rotation = ReferenceEquals (m_parent, null) ? value : inverse (m_parent.rotation) * value; }
        }

        // The product of the scales up the hierarchy (rotations are left out).
        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_local_scale;
                for (Transform t = m_parent; !ReferenceEquals (t, null); t = t.m_parent)
                    s = new Vector3 (s.x * t.m_local_scale.x, s.y * t.m_local_scale.y, s.z * t.m_local_scale.z);
                return s;
            }
        }

        /// <summary>
        /// Read-only here, unlike Unity, whose Transform.parent also has a setter; reparenting has
        /// to go through SetParent, which keeps the world values and reports the active change to
        /// Runtime.
        /// </summary>
        public Transform parent { get { return m_parent; } }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals (t.m_parent, null))
                    t = t.m_parent;
                return t;
            }
        }

        /// <summary>
        /// An index outside the children makes the list throw ArgumentOutOfRangeException, where
        /// Unity throws its own UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild (int index) { return m_children[index]; }
        public IEnumerator GetEnumerator () { return m_children.ToArray ().GetEnumerator (); }

        // The world position, rotation and scale stay.
        public void SetParent (Transform parent)
        {
            Vector3 world_position = position;
            Quaternion world_rotation = rotation;
            Vector3 world_scale = lossyScale;
            bool was_active = m_gameObject.activeInHierarchy;

            if (!ReferenceEquals (m_parent, null))
                m_parent.m_children.Remove (this);
            m_parent = parent;
            if (!ReferenceEquals (parent, null))
                parent.m_children.Add (this);

            position = world_position;
            rotation = world_rotation;
            Vector3 p = ReferenceEquals (parent, null) ? Vector3.one : parent.lossyScale;
            m_local_scale = new Vector3 (world_scale.x / p.x, world_scale.y / p.y, world_scale.z / p.z);
            Runtime.activeChanged (m_gameObject, was_active);
        }

        Vector3 transformPoint (Vector3 local)
        {
            Vector3 scaled = new Vector3 (local.x * m_local_scale.x, local.y * m_local_scale.y, local.z * m_local_scale.z);
            Vector3 p = m_local_position + m_local_rotation * scaled;
            return ReferenceEquals (m_parent, null) ? p : m_parent.transformPoint (p);
        }

        Vector3 inverseTransformPoint (Vector3 world)
        {
            Vector3 p = ReferenceEquals (m_parent, null) ? world : m_parent.inverseTransformPoint (world);
            Vector3 r = inverse (m_local_rotation) * (p - m_local_position);
            return new Vector3 (r.x / m_local_scale.x, r.y / m_local_scale.y, r.z / m_local_scale.z);
        }

        static Quaternion inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }

        // Puts t (a RectTransform) in this transform's place: same values, parent and children.
        internal void replaceWith (Transform t)
        {
            t.m_local_position = m_local_position;
            t.m_local_rotation = m_local_rotation;
            t.m_local_scale = m_local_scale;
            t.m_parent = m_parent;
            if (!ReferenceEquals (m_parent, null))
                m_parent.m_children[m_parent.m_children.IndexOf (this)] = t;
            t.m_children.AddRange (m_children);
            foreach (Transform child in m_children)
                child.m_parent = t;
            m_children.Clear ();
            m_gameObject.m_components[0] = t;
            m_gameObject.m_transform = t;
            m_destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        // The rectangle around the pivot, which is taken to be the centre.
        public Rect rect { get { return new Rect (-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }

        /// <summary>
        /// Read and written as the local x and y, whereas Unity measures it from the anchors'
        /// reference point, so the two agree only when that point lies at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3 (value.x, value.y, localPosition.z); }
        }
    }
}
