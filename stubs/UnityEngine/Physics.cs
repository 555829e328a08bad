// Stand-in for the Unity engine's physics, plainly. 3D: no simulation, only a ray cast against box colliders (the ready
// ball's touch target). 2D: bodies that are not kinematic move by velocity, gravity and drag; colliders are
// axis-aligned boxes and circles from the transform's position and scale (rotation is left out); two colliders that
// start to overlap raise OnTriggerEnter2D (one of them a trigger) or OnCollisionEnter2D (a body moving into the other
// bounces by the materials' bounciness and loses speed along the contact by their friction), once, on both objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---- 3D

    public class Rigidbody : Component { }

    public abstract class Collider : Component
    {
        // The distance along the ray (of unit direction) to where it enters this collider, or -1.
        internal abstract float raycast (Vector3 origin, Vector3 direction);
    }

    // A box of the default size, 1 x 1 x 1, about the object's position and by its scale.
    public class BoxCollider : Collider
    {
        /// <summary>
        /// A ray whose origin lies inside the box hits it at distance 0 here, because enter starts
        /// at 0; Unity's Physics.Raycast does not detect a collider that contains the ray's origin.
        /// </summary>
        internal override float raycast (Vector3 origin, Vector3 direction)
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] lo = { c.x - Math.Abs (s.x) / 2f, c.y - Math.Abs (s.y) / 2f, c.z - Math.Abs (s.z) / 2f };
            float[] hi = { c.x + Math.Abs (s.x) / 2f, c.y + Math.Abs (s.y) / 2f, c.z + Math.Abs (s.z) / 2f };
            float enter = 0f, exit = float.MaxValue;
            for (int i = 0; i < 3; i++) {
                if (Math.Abs (d[i]) < 1e-8f) {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return -1f;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = Math.Max (enter, Math.Min (t1, t2));
                exit = Math.Min (exit, Math.Max (t1, t2));
            }
            return enter <= exit ? enter : -1f;
        }
    }

    public struct RaycastHit
    {
        internal Collider m_collider;

        public Rigidbody rigidbody { get { return ReferenceEquals (m_collider, null) ? null : m_collider.GetComponentInParent<Rigidbody> (); } }
    }

    public static class Physics
    {
        public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit ();
            float length = direction.magnitude;
            if (length < 1e-8f)
                return false;
            direction = direction / length;
            float nearest = maxDistance;
            foreach (GameObject go in Runtime.live ())
                foreach (Component c in go.m_components)
                    if (c is Collider collider) {
                        float t = collider.raycast (origin, direction);
                        if (t >= 0f && t <= nearest) {
                            nearest = t;
                            hitInfo.m_collider = collider;
                        }
                    }
            return !ReferenceEquals (hitInfo.m_collider, null);
        }
    }

    // ---- 2D

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D (string name) { m_name = name; }

        public float bounciness { get; set; } = 0f;
        public float friction { get; set; } = 0.4f;
    }

    // A body of mass 1.
    public class Rigidbody2D : Component
    {
        Vector2 m_force;

        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float drag { get; set; }
        /// <summary>
        /// Kept but never applied, since bodies here do not rotate; Unity damps a body's spin by
        /// it.
        /// </summary>
        public float angularDrag { get; set; } = 0.05f;

        public void AddForce (Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse)
                velocity = velocity + force;
            else
                m_force = m_force + force;
        }

        internal void integrate (float dt)
        {
            // A kinematic body stays where it is here, whatever its velocity; in Unity a kinematic
            // Rigidbody2D still moves by its velocity, and only forces and gravity leave it alone.
            if (isKinematic) {
                m_force = Vector2.zero;
                return;
            }
            Vector2 v = velocity + (Physics2D.gravity + m_force) * dt;
            v = v * (1f / (1f + drag * dt));
            m_force = Vector2.zero;
            velocity = v;
            Vector3 p = transform.position;
            transform.position = new Vector3 (p.x + v.x * dt, p.y + v.y * dt, p.z);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        internal Rigidbody2D body { get { return GetComponentInParent<Rigidbody2D> (); } }

        // A circle (radius > 0) or a box (half > 0) around centre, in world space.
        internal abstract void shape (out Vector2 centre, out Vector2 half, out float radius);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override void shape (out Vector2 centre, out Vector2 half, out float radius)
        {
            Vector3 s = transform.lossyScale;
            centre = transform.position;
            half = new Vector2 (Math.Abs (size.x * s.x) / 2f, Math.Abs (size.y * s.y) / 2f);
            radius = 0f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void shape (out Vector2 centre, out Vector2 half, out float r)
        {
            Vector3 s = transform.lossyScale;
            centre = transform.position;
            half = Vector2.zero;
            r = radius * Math.Max (Math.Abs (s.x), Math.Abs (s.y));
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public static class Physics2D
    {
        // Colliders closer than this still touch: a resting contact does not start again every frame.
        const float Skin = 0.01f;
        // Below this speed into the contact, a collision does not bounce.
        const float BounceThreshold = 1f;

        static HashSet<long> s_touching = new HashSet<long> ();

        public static Vector2 gravity { get; set; } = new Vector2 (0f, -9.81f);

        public static Collider2D[] OverlapCircleAll (Vector2 point, float radius)
        {
            List<Collider2D> found = new List<Collider2D> ();
            foreach (Collider2D c in colliders ()) {
                Vector2 centre, half, n, p;
                float r;
                c.shape (out centre, out half, out r);
                if (contact (point, Vector2.zero, radius, centre, half, r, out n, out p) > 0f)
                    found.Add (c);
            }
            return found.ToArray ();
        }

        static List<Collider2D> colliders ()
        {
            List<Collider2D> found = new List<Collider2D> ();
            foreach (GameObject go in Runtime.live ())
                foreach (Component c in go.m_components)
                    if (c is Collider2D collider && collider.enabled)
                        found.Add (collider);
            return found;
        }

        // How deep shape a sinks into shape b (negative: how far apart), the normal from a to b and a contact point.
        static float contact (Vector2 ca, Vector2 ha, float ra, Vector2 cb, Vector2 hb, float rb, out Vector2 normal, out Vector2 point)
        {
            Vector2 d = cb - ca;
            if (ra > 0f && rb > 0f) {
                float distance = d.magnitude;
                normal = distance > 1e-6f ? d * (1f / distance) : new Vector2 (0f, 1f);
                point = ca + normal * ra;
                return ra + rb - distance;
            }
            if (ra > 0f || rb > 0f) {
                // A circle against a box, worked out from the circle's side.
                bool circle_first = ra > 0f;
                Vector2 c = circle_first ? ca : cb, bc = circle_first ? cb : ca, bh = circle_first ? hb : ha;
                float r = circle_first ? ra : rb;
                Vector2 closest = new Vector2 (Math.Max (bc.x - bh.x, Math.Min (c.x, bc.x + bh.x)), Math.Max (bc.y - bh.y, Math.Min (c.y, bc.y + bh.y)));
                Vector2 away = c - closest;
                float distance = away.magnitude;
                float depth;
                Vector2 to_box;
                if (distance > 1e-6f) {
                    to_box = away * (-1f / distance);
                    depth = r - distance;
                } else {
                    float ox = bh.x - Math.Abs (c.x - bc.x), oy = bh.y - Math.Abs (c.y - bc.y);
                    to_box = ox < oy ? new Vector2 (c.x < bc.x ? 1f : -1f, 0f) : new Vector2 (0f, c.y < bc.y ? 1f : -1f);
                    depth = Math.Min (ox, oy) + r;
                }
                normal = circle_first ? to_box : to_box * -1f;
                point = closest;
                return depth;
            }
            float over_x = ha.x + hb.x - Math.Abs (d.x), over_y = ha.y + hb.y - Math.Abs (d.y);
            normal = over_x < over_y ? new Vector2 (d.x < 0f ? -1f : 1f, 0f) : new Vector2 (0f, d.y < 0f ? -1f : 1f);
            point = new Vector2 ((Math.Max (ca.x - ha.x, cb.x - hb.x) + Math.Min (ca.x + ha.x, cb.x + hb.x)) / 2f,
                (Math.Max (ca.y - ha.y, cb.y - hb.y) + Math.Min (ca.y + ha.y, cb.y + hb.y)) / 2f);
            return Math.Min (over_x, over_y);
        }

        internal static void step (float dt)
        {
            foreach (GameObject go in Runtime.live ())
                foreach (Component c in go.m_components.ToArray ())
                    if (c is Rigidbody2D body)
                        body.integrate (dt);

            List<Collider2D> all = colliders ();
            HashSet<long> touching = new HashSet<long> ();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++) {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D body_a = a.body, body_b = b.body;
                    if (ReferenceEquals (a.gameObject, b.gameObject) || (ReferenceEquals (body_a, null) && ReferenceEquals (body_b, null))
                        || ReferenceEquals (body_a, body_b))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool moving_a = !trigger && !ReferenceEquals (body_a, null) && !body_a.isKinematic;
                    bool moving_b = !trigger && !ReferenceEquals (body_b, null) && !body_b.isKinematic;
                    if (!trigger && !moving_a && !moving_b)
                        continue;

                    Vector2 ca, ha, cb, hb, normal, point;
                    float ra, rb;
                    a.shape (out ca, out ha, out ra);
                    b.shape (out cb, out hb, out rb);
                    float depth = contact (ca, ha, ra, cb, hb, rb, out normal, out point);
                    long key = a.m_id < b.m_id ? ((long)a.m_id << 32) | (uint)b.m_id : ((long)b.m_id << 32) | (uint)a.m_id;
                    if (depth <= -Skin || (depth <= 0f && !s_touching.Contains (key)))
                        continue;
                    touching.Add (key);
                    bool starts = !s_touching.Contains (key);

                    if (!trigger) {
                        float share_a = moving_a ? (moving_b ? 0.5f : 1f) : 0f;
                        if (depth > 0f) {
                            if (moving_a)
                                separate (body_a, normal * -1f, depth * share_a, a.sharedMaterial, b.sharedMaterial);
                            if (moving_b)
                                separate (body_b, normal, depth * (1f - share_a), a.sharedMaterial, b.sharedMaterial);
                        }
                        // Only the start of a contact raises a message here; Unity also sends
                        // OnCollisionStay2D, OnCollisionExit2D, OnTriggerStay2D and
                        // OnTriggerExit2D, which never arrive from this stub.
                        if (starts) {
                            // Each collision here carries a single contact point, where Unity can
                            // report two for boxes that meet along an edge.
                            ContactPoint2D[] contacts = { new ContactPoint2D { point = point } };
                            Runtime.sendPhysicsMessage (a.gameObject, true, new Collision2D { collider = b, contacts = contacts });
                            Runtime.sendPhysicsMessage (b.gameObject, true, new Collision2D { collider = a, contacts = contacts });
                        }
                    } else if (starts) {
                        Runtime.sendPhysicsMessage (a.gameObject, false, b);
                        Runtime.sendPhysicsMessage (b.gameObject, false, a);
                    }
                }
            s_touching = touching;
        }

        // Moves the body out along the normal (pointing away from the other collider) and bounces it.
        static void separate (Rigidbody2D body, Vector2 normal, float distance, PhysicsMaterial2D m1, PhysicsMaterial2D m2)
        {
            Vector3 p = body.transform.position;
            body.transform.position = new Vector3 (p.x + normal.x * distance, p.y + normal.y * distance, p.z);

            Vector2 v = body.velocity;
            float into = -Vector2.Dot (v, normal);
            if (into <= 0f)
                return;
            float bounciness = Math.Max (m1 != null ? m1.bounciness : 0f, m2 != null ? m2.bounciness : 0f);
            if (into < BounceThreshold)
                bounciness = 0f;
            float friction = (float)Math.Sqrt ((m1 != null ? m1.friction : 0.4f) * (m2 != null ? m2.friction : 0.4f));
            Vector2 along = v + normal * into;
            float speed = along.magnitude;
            float slowed = Math.Max (0f, speed - friction * (1f + bounciness) * into);
            along = speed > 1e-6f ? along * (slowed / speed) : Vector2.zero;
            body.velocity = along + normal * (into * bounciness);
        }

        internal static void reset ()
        {
            s_touching = new HashSet<long> ();
            gravity = new Vector2 (0f, -9.81f);
        }
    }
}
