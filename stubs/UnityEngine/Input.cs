// Stand-in for the Unity engine's Input, fed by the host (EngineHost.SetMousePosition, MouseDown, MouseUp, KeyDown):
// a press or a release counts during the next frame; a held, pressed or released mouse button is also the first touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        internal static Vector3 s_mouse_position;
        internal static bool s_held, s_down, s_up;
        internal static readonly HashSet<KeyCode> s_keys_down = new HashSet<KeyCode> ();

        public static Vector3 mousePosition { get { return s_mouse_position; } }
        public static bool GetMouseButtonDown (int button) { return button == 0 && s_down; }
        public static bool GetMouseButtonUp (int button) { return button == 0 && s_up; }
        public static bool GetKeyDown (KeyCode key) { return s_keys_down.Contains (key); }

        public static Touch[] touches
        {
            get { return s_held || s_down || s_up ? new[] { new Touch { position = s_mouse_position } } : new Touch[0]; }
        }

        internal static void endFrame ()
        {
            s_down = false;
            s_up = false;
            s_keys_down.Clear ();
        }

        internal static void reset ()
        {
            endFrame ();
            s_held = false;
            s_mouse_position = Vector3.zero;
        }
    }
}
