// Stand-in for the Unity engine's player loop and its yield instructions: the lifecycle messages found by
// reflection, coroutines, Invoke, deferred Destroy, Instantiate as a copy of a hierarchy, and scene loading.
// Not the engine: one frame of 1/60 s at a time, driven by the host through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator> ();
        internal bool m_done;
        internal bool m_end_of_frame;
        // The routine resumes no earlier than this frame, and not before m_until seconds.
        internal int m_frame;
        internal double m_until;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds (float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Waits while keepWaiting is true; an enumerator, so that other routine engines can run it too.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext () { return keepWaiting; }
        public void Reset () { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitUntil (Func<bool> predicate) { m_predicate = predicate; }

        public override bool keepWaiting { get { return !m_predicate (); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Settable here so that the scene loader can mark a load finished; in Unity isDone is
        /// read-only.
        /// </summary>
        public bool isDone { get; set; }
    }

    internal static class Runtime
    {
        /// <summary>
        /// Each step moves the clock on by exactly this much, and Time.time is computed from the
        /// frame count alone, whereas Unity's frame time follows the real clock. FixedUpdate here
        /// runs once per step, while Unity runs it zero or more times per frame at its own fixed
        /// timestep, which is 0.02 s by default.
        /// </summary>
        internal const float FrameTime = 1f / 60f;
        // Time.time is a float: waits are compared with this much slack.
        const double Slack = 1e-4;

        internal static int s_last_id;
        internal static readonly List<GameObject> s_objects = new List<GameObject> ();
        internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action> ();

        static readonly List<Coroutine> s_coroutines = new List<Coroutine> ();
        static readonly List<Invocation> s_invocations = new List<Invocation> ();
        static readonly List<KeyValuePair<Object, double>> s_destroy_queue = new List<KeyValuePair<Object, double>> ();
        static readonly List<PendingLoad> s_pending_loads = new List<PendingLoad> ();
        static readonly List<MonoBehaviour> s_pending_awake = new List<MonoBehaviour> ();
        static int s_defer_awake;
        static bool s_in_step;
        static bool s_in_end_of_frame;

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double until;
        }

        sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        sealed class Messages
        {
            /// <summary>
            /// Only these lifecycle messages are called by this player loop. OnEnable, OnDisable
            /// and the exit and stay trigger and collision messages, which Unity sends, are never
            /// called here.
            /// </summary>
            public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnApplicationPause,
                OnTriggerEnter2D, OnCollisionEnter2D;
        }

        static readonly Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages> ();

        static Messages messages (Type type)
        {
            Messages m;
            if (!s_messages.TryGetValue (type, out m)) {
                m = new Messages {
                    Awake = find (type, "Awake", 0),
                    Start = find (type, "Start", 0),
                    Update = find (type, "Update", 0),
                    LateUpdate = find (type, "LateUpdate", 0),
                    FixedUpdate = find (type, "FixedUpdate", 0),
                    OnDestroy = find (type, "OnDestroy", 0),
                    OnApplicationPause = find (type, "OnApplicationPause", 1),
                    OnTriggerEnter2D = find (type, "OnTriggerEnter2D", 1),
                    OnCollisionEnter2D = find (type, "OnCollisionEnter2D", 1),
                };
                s_messages[type] = m;
            }
            return m;
        }

        // The most derived method of that name, whatever its visibility.
        static MethodInfo find (Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof (MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters ().Length == parameters)
                        return m;
            return null;
        }

        // As in the engine, an exception in a message is logged and the frame goes on.
        static object call (MonoBehaviour mb, MethodInfo method, params object[] args)
        {
            if (method == null)
                return null;
            try {
                return method.Invoke (mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            } catch (Exception e) {
                Debug.LogException (e);
                return null;
            }
        }

        // ---- objects

        internal static List<GameObject> hierarchy (GameObject root)
        {
            List<GameObject> all = new List<GameObject> { root };
            for (int i = 0; i < all.Count; i++)
                foreach (Transform child in all[i].m_transform.m_children)
                    all.Add (child.m_gameObject);
            return all;
        }

        // The active objects of the loaded scenes, in the order they were made.
        internal static List<GameObject> live ()
        {
            List<GameObject> found = new List<GameObject> ();
            foreach (GameObject go in s_objects)
                if (!go.m_destroyed && go.activeInHierarchy)
                    found.Add (go);
            return found;
        }

        internal static void applicationPause (bool paused)
        {
            foreach (MonoBehaviour mb in behaviours ())
                call (mb, messages (mb.GetType ()).OnApplicationPause, paused);
        }

        static List<MonoBehaviour> behaviours ()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour> ();
            foreach (GameObject go in live ())
                foreach (Component c in go.m_components)
                    if (c is MonoBehaviour mb)
                        found.Add (mb);
            return found;
        }

        internal static Object findObjectOfType (Type type)
        {
            foreach (GameObject go in live ()) {
                if (type.IsInstanceOfType (go))
                    return go;
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType (c))
                        return c;
            }
            return null;
        }

        // ---- awake and activation

        // Awake waits while a scene is built or a copy is made, so that it sees the fields set.
        static void deferAwake (Action build)
        {
            s_defer_awake++;
            try {
                build ();
            } finally {
                s_defer_awake--;
            }
            if (s_defer_awake == 0) {
                MonoBehaviour[] pending = s_pending_awake.ToArray ();
                s_pending_awake.Clear ();
                foreach (MonoBehaviour mb in pending)
                    if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
                        awake (mb);
            }
        }

        static void awake (MonoBehaviour mb)
        {
            if (mb.m_awoken)
                return;
            mb.m_awoken = true;
            call (mb, messages (mb.GetType ()).Awake);
        }

        internal static void added (MonoBehaviour mb)
        {
            if (s_defer_awake > 0)
                s_pending_awake.Add (mb);
            else if (mb.m_gameObject.activeInHierarchy)
                awake (mb);
        }

        // An object that becomes active wakes; one that becomes inactive loses its coroutines.
        internal static void activeChanged (GameObject go, bool was_active)
        {
            bool active = go.activeInHierarchy;
            if (active == was_active)
                return;
            foreach (GameObject g in hierarchy (go))
                foreach (Component c in g.m_components.ToArray ()) {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (ReferenceEquals (mb, null))
                        continue;
                    if (!active)
                        stopCoroutines (mb);
                    else if (g.activeInHierarchy)
                        added (mb);
                }
        }

        // ---- coroutines and Invoke

        internal static Coroutine startCoroutine (MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.m_gameObject.activeInHierarchy) {
                Debug.LogError ("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = mb };
            co.m_stack.Push (routine);
            s_coroutines.Add (co);
            resume (co);
            return co;
        }

        // Runs the routine to its next yield. A yielded enumerator (WaitUntil too) runs nested; null or any other
        // value waits one frame.
        static void resume (Coroutine co)
        {
            while (!co.m_done) {
                if (co.m_stack.Count == 0) {
                    co.m_done = true;
                    return;
                }
                IEnumerator top = co.m_stack.Peek ();
                bool more;
                try {
                    more = top.MoveNext ();
                } catch (Exception e) {
                    Debug.LogException (e);
                    co.m_done = true;
                    return;
                }
                if (!more) {
                    co.m_stack.Pop ();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested) {
                    co.m_stack.Push (nested);
                    continue;
                }
                // A yielded Coroutine or AsyncOperation is neither an enumerator nor a
                // WaitForSeconds, so here it only waits until the next frame. Unity instead waits
                // until that coroutine has finished or the operation is done.
                co.m_end_of_frame = yielded is WaitForEndOfFrame;
                co.m_frame = Time.frameCount + (s_in_step && (!co.m_end_of_frame || s_in_end_of_frame) ? 1 : 0);
                co.m_until = yielded is WaitForSeconds w ? Time.time + (double)w.m_seconds : 0;
                return;
            }
        }

        static void stopCoroutines (MonoBehaviour mb)
        {
            foreach (Coroutine co in s_coroutines)
                if (ReferenceEquals (co.m_owner, mb))
                    co.m_done = true;
        }

        static void resumeCoroutines (bool end_of_frame)
        {
            foreach (Coroutine co in s_coroutines.ToArray ()) {
                if (co.m_done || co.m_owner.m_destroyed) {
                    co.m_done = true;
                    continue;
                }
                if (co.m_end_of_frame == end_of_frame && Time.frameCount >= co.m_frame && Time.time + Slack >= co.m_until)
                    resume (co);
            }
            s_coroutines.RemoveAll (co => co.m_done);
        }

        internal static void invoke (MonoBehaviour mb, string name, float time)
        {
            MethodInfo method = find (mb.GetType (), name, 0);
            if (method == null) {
                Debug.LogError ("Trying to Invoke method: " + mb.GetType ().Name + "." + name + " couldn't be called.");
                return;
            }
            s_invocations.Add (new Invocation { owner = mb, method = method, until = Time.time + (double)time });
        }

        static void runInvocations ()
        {
            foreach (Invocation i in s_invocations.ToArray ()) {
                if (i.owner.m_destroyed)
                    s_invocations.Remove (i);
                else if (Time.time + Slack >= i.until) {
                    s_invocations.Remove (i);
                    call (i.owner, i.method);
                }
            }
        }

        internal static void sendMessage (GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_components.ToArray ()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals (mb, null))
                    continue;
                MethodInfo m = find (mb.GetType (), name, 1);
                if (m != null)
                    call (mb, m, value);
                else if ((m = find (mb.GetType (), name, 0)) != null)
                    call (mb, m);
                received |= m != null;
            }
            if (!received)
                Debug.LogError ("SendMessage " + name + " has no receiver!");
        }

        internal static void sendPhysicsMessage (GameObject go, bool collision, object arg)
        {
            if (go.m_destroyed || !go.activeInHierarchy)
                return;
            foreach (Component c in go.m_components.ToArray ())
                if (c is MonoBehaviour mb) {
                    Messages m = messages (mb.GetType ());
                    call (mb, collision ? m.OnCollisionEnter2D : m.OnTriggerEnter2D, arg);
                }
        }

        // ---- destroy

        internal static void destroyLater (Object obj, float t)
        {
            if (!ReferenceEquals (obj, null))
                s_destroy_queue.Add (new KeyValuePair<Object, double> (obj, Time.time + (double)t));
        }

        static void runDestroyQueue ()
        {
            foreach (KeyValuePair<Object, double> entry in s_destroy_queue.ToArray ())
                if (Time.time + Slack >= entry.Value) {
                    s_destroy_queue.Remove (entry);
                    destroyNow (entry.Key);
                }
        }

        static void destroyNow (Object obj)
        {
            if (obj.m_destroyed)
                return;
            if (obj is GameObject go) {
                List<GameObject> all = hierarchy (go);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray ())
                        if (c is MonoBehaviour mb && mb.m_awoken)
                            call (mb, messages (mb.GetType ()).OnDestroy);
                foreach (GameObject g in all) {
                    g.m_destroyed = true;
                    foreach (Component c in g.m_components)
                        c.m_destroyed = true;
                    s_objects.Remove (g);
                }
                if (!ReferenceEquals (go.m_transform.m_parent, null)) {
                    go.m_transform.m_parent.m_children.Remove (go.m_transform);
                    go.m_transform.m_parent = null;
                }
            } else if (obj is Transform) {
                Debug.LogError ("Destroying the transform component is not permitted.");
            } else if (obj is Component c) {
                if (c is MonoBehaviour mb && mb.m_awoken)
                    call (mb, messages (mb.GetType ()).OnDestroy);
                c.m_destroyed = true;
                c.m_gameObject.m_components.Remove (c);
            } else {
                obj.m_destroyed = true;
            }
        }

        // ---- instantiate: a copy of the hierarchy, fields copied, references into it pointing into the copy

        internal static Object instantiate (Object original, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals (original, null))
                throw new ArgumentException ("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_gameObject;
            // Unity's Instantiate also copies other objects, such as a ScriptableObject. This stub
            // copies only game objects and components and throws for anything else.
            if (ReferenceEquals (source, null))
                throw new NotSupportedException ("The stand-in copies game objects and components only.");
            Dictionary<object, object> map = new Dictionary<object, object> (ReferenceEqualityComparer.Instance);

            Object result = null;
            deferAwake (() => {
                GameObject clone = cloneHierarchy (source, null, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>> (map))
                    if (pair.Key is Component)
                        copyFields (pair.Key, pair.Value, pair.Key.GetType (), map);
                clone.m_name = source.m_name + "(Clone)";
                clone.m_transform.position = position ?? source.m_transform.position;
                clone.m_transform.rotation = rotation ?? source.m_transform.rotation;
                result = (Object)map[original];
            });
            return result;
        }

        static GameObject cloneHierarchy (GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject (source.m_name);
            clone.tag = source.tag;
            clone.m_active_self = source.m_active_self;
            map[source] = clone;
            if (source.m_transform.GetType () != typeof (Transform))
                clone.AddComponent (source.m_transform.GetType ());
            map[source.m_transform] = clone.m_transform;
            if (!ReferenceEquals (parent, null)) {
                clone.m_transform.m_parent = parent;
                parent.m_children.Add (clone.m_transform);
            }
            foreach (Component c in source.m_components)
                if (!(c is Transform))
                    map[c] = clone.AddComponent (c.GetType ());
            foreach (Transform child in source.m_transform.m_children)
                cloneHierarchy (child.m_gameObject, clone.m_transform, map);
            return clone;
        }

        static bool isEngineType (Type t) { return t.Assembly == typeof (Object).Assembly; }

        // A class of the game's own that the engine would serialize.
        static bool isSerializableClass (Type t)
        {
            return t.IsClass && t.IsDefined (typeof (SerializableAttribute), false) && !typeof (Delegate).IsAssignableFrom (t)
                && !(t.Namespace ?? "").StartsWith ("System");
        }

        // The engine's own classes keep all their state; the game's keep what the engine serializes: public
        // or [SerializeField] fields of serializable types.
        static bool copied (FieldInfo f)
        {
            if (f.IsDefined (typeof (NonSerializedAttribute), false))
                return false;
            if (isEngineType (f.DeclaringType))
                return true;
            return (f.IsPublic || f.IsDefined (typeof (SerializeField), false)) && !f.IsInitOnly && serializable (f.FieldType);
        }

        static bool serializable (Type t)
        {
            if (t.IsArray)
                return serializable (t.GetElementType ());
            if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>))
                return serializable (t.GetGenericArguments ()[0]);
            return t.IsValueType || t == typeof (string) || typeof (Object).IsAssignableFrom (t)
                || isEngineType (t) || isSerializableClass (t);
        }

        static void copyFields (object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof (Object) && t != typeof (object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (copied (f))
                        f.SetValue (to, copy (f.GetValue (from), map));
        }

        static object copy (object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            Type t = value.GetType ();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || value is MemberInfo)
                return value;
            object done;
            if (map.TryGetValue (value, out done))
                return done;
            if (value is Object)
                return value;
            if (value is Delegate d) {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList ()) {
                    object target = part.Target;
                    result = Delegate.Combine (result, target != null && map.TryGetValue (target, out done)
                        ? Delegate.CreateDelegate (part.GetType (), done, part.Method) : part);
                }
                return result;
            }
            if (t.IsValueType) {
                // The boxed value is already a copy: copy what it refers to.
                copyFields (value, value, t, map);
                return value;
            }
            if (value is Array a) {
                Array r = Array.CreateInstance (t.GetElementType (), a.Length);
                map[value] = r;
                for (int i = 0; i < a.Length; i++)
                    r.SetValue (copy (a.GetValue (i), map), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) {
                IList r = (IList)Activator.CreateInstance (t);
                map[value] = r;
                foreach (object item in (IList)value)
                    r.Add (copy (item, map));
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (Dictionary<,>)) {
                IDictionary r = (IDictionary)Activator.CreateInstance (t);
                map[value] = r;
                foreach (DictionaryEntry e in (IDictionary)value)
                    r[copy (e.Key, map)] = copy (e.Value, map);
                return r;
            }
            if (isEngineType (t) || isSerializableClass (t)) {
                object r = t.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance (t, true) : RuntimeHelpers.GetUninitializedObject (t);
                map[value] = r;
                copyFields (value, r, t, map);
                return r;
            }
            return value;
        }

        // ---- scenes

        internal static bool requestLoad (string name, LoadSceneMode mode, AsyncOperation operation)
        {
            if (!s_scenes.ContainsKey (name)) {
                Debug.LogError ("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            s_pending_loads.Add (new PendingLoad { name = name, mode = mode, operation = operation });
            return true;
        }

        static void runLoads ()
        {
            PendingLoad[] loads = s_pending_loads.ToArray ();
            s_pending_loads.Clear ();
            foreach (PendingLoad load in loads) {
                if (load.mode == LoadSceneMode.Single)
                    foreach (GameObject go in s_objects.ToArray ())
                        if (!go.m_destroyed && ReferenceEquals (go.m_transform.m_parent, null) && !go.m_dont_destroy && !go.m_prefab)
                            destroyNow (go);
                Action build = s_scenes[load.name];
                deferAwake (() => {
                    try {
                        build ();
                    } catch (Exception e) {
                        Debug.LogException (e);
                    }
                });
                if (load.operation != null)
                    load.operation.isDone = true;
            }
        }

        // ---- the frame

        static void runStarts ()
        {
            bool started = true;
            while (started) {
                started = false;
                foreach (MonoBehaviour mb in behaviours ())
                    if (mb.m_awoken && !mb.m_started && mb.enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) {
                        mb.m_started = true;
                        started = true;
                        if (call (mb, messages (mb.GetType ()).Start) is IEnumerator routine)
                            startCoroutine (mb, routine);
                    }
            }
        }

        static void runPhase (Func<Messages, MethodInfo> phase)
        {
            foreach (MonoBehaviour mb in behaviours ())
                if (mb.m_started && mb.enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
                    call (mb, phase (messages (mb.GetType ())));
        }

        internal static void step ()
        {
            s_in_step = true;
            try {
                runStarts ();
                runLoads ();
                runStarts ();
                runPhase (m => m.FixedUpdate);
                Physics2D.step (FrameTime);
                runPhase (m => m.Update);
                runInvocations ();
                resumeCoroutines (false);
                runPhase (m => m.LateUpdate);
                s_in_end_of_frame = true;
                resumeCoroutines (true);
                s_in_end_of_frame = false;
                runDestroyQueue ();
                Input.endFrame ();
            } finally {
                s_in_step = false;
                s_in_end_of_frame = false;
            }
            Time.frameCount++;
            Time.time = (float)(Time.frameCount / 60.0);
        }

        internal static void registerPrefab (GameObject prefab)
        {
            bool was_active = prefab.activeInHierarchy;
            if (!ReferenceEquals (prefab.m_transform.m_parent, null))
                prefab.m_transform.SetParent (null);
            prefab.m_prefab = true;
            activeChanged (prefab, was_active);
        }

        internal static void reset ()
        {
            foreach (GameObject go in s_objects.ToArray ())
                if (!go.m_destroyed && ReferenceEquals (go.m_transform.m_parent, null))
                    destroyNow (go);
            // What an OnDestroy made goes too, without messages.
            foreach (GameObject go in s_objects) {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                    c.m_destroyed = true;
            }
            s_objects.Clear ();
            s_scenes.Clear ();
            s_coroutines.Clear ();
            s_invocations.Clear ();
            s_destroy_queue.Clear ();
            s_pending_loads.Clear ();
            s_pending_awake.Clear ();
            Time.time = 0f;
            Time.frameCount = 0;
        }
    }
}
