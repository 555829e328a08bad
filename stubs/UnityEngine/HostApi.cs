// The engine stand-in's own calls, not the engine's: what the host program (and the tests) need to drive it.
// Register the scenes and prefabs, feed input, step frames of 1/60 s, and reset everything between tests.
using System;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = Runtime.FrameTime;

        // SceneManager.LoadScene(name) builds a scene by calling this: it makes the scene's objects and sets their
        // fields. Their Awake runs when the builder returns.
        public static void RegisterScene (string name, Action builder) { Runtime.s_scenes[name] = builder; }

        // Makes prefab (with its children) a template outside every scene: never active, woken or updated, left by
        // scene loads, copied by Instantiate. With a path, Resources.Load and LoadAll return it; without one, it is
        // only referenced by fields. Registering before adding components keeps them from waking.
        public static GameObject RegisterPrefab (string path, GameObject prefab)
        {
            Runtime.registerPrefab (prefab);
            if (path != null)
                Resources.s_prefabs.Add (new System.Collections.Generic.KeyValuePair<string, GameObject> (path.Trim ('/'), prefab));
            return prefab;
        }

        // One frame: Start for new behaviours, scene loads, FixedUpdate and 2D physics, Update, Invoke, coroutines,
        // LateUpdate, end-of-frame coroutines, the destroy queue; then time advances by 1/60 s.
        public static void Step () { Runtime.step (); }

        // Names the layers of an animator's controller, as the controller asset would; each starts at weight 1.
        public static void SetAnimatorLayers (Animator animator, params string[] layers)
        {
            foreach (string layer in layers) {
                animator.m_layers.Add (layer);
                animator.m_layer_weights.Add (1f);
            }
        }

        // Input, in screen pixels; a press, a release or a key counts during the next frame.
        public static void SetMousePosition (float x, float y) { Input.s_mouse_position = new Vector3 (x, y, 0f); }
        public static void MouseDown () { Input.s_down = true; Input.s_held = true; }
        public static void MouseUp () { Input.s_up = true; Input.s_held = false; }
        public static void KeyDown (KeyCode key) { Input.s_keys_down.Add (key); }

        // Set once the game calls Application.Quit: the host ends its run.
        public static bool QuitRequested { get { return Application.s_quit_requested; } }

        // The application goes to the background (true) or comes back (false).
        public static void ApplicationPause (bool paused) { Runtime.applicationPause (paused); }

        // Destroys every object (OnDestroy runs) and forgets scenes, prefabs, loaded resources, input, physics state
        // and time; PlayerPrefs are read again from the file the environment names.
        public static void Reset ()
        {
            Runtime.reset ();
            Resources.reset ();
            Input.reset ();
            Physics2D.reset ();
            PlayerPrefs.reset ();
            Application.s_quit_requested = false;
        }
    }
}
