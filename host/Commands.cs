// The typed commands, one a line: swipe DX DY, click NAME, wait SECONDS, event OBJECT METHOD, back, quit. Blank lines and lines starting
// with # are skipped. Game time passes only while a command runs.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        // How long a swipe's finger moves, and the longest a swipe waits for a ball to be ready.
        const int SWIPE_FRAMES = 6;
        const float BALL_TIMEOUT = 5f;

        // Runs one command; false when the run should end.
        public static bool run (string line)
        {
            string[] words = line.Trim ().Split (' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith ("#"))
                return true;
            Launcher.s_display.print ("> " + string.Join (" ", words));
            float x, y;
            switch (words[0]) {
            case "swipe":
                if (words.Length == 3 && number (words[1], out x) && number (words[2], out y))
                    swipe (x, y);
                else
                    Launcher.s_display.print ("[host] usage: swipe DX DY");
                break;
            case "click":
                if (words.Length >= 2)
                    click (string.Join (" ", words, 1, words.Length - 1));
                else
                    Launcher.s_display.print ("[host] usage: click NAME");
                break;
            case "wait":
                if (words.Length == 2 && number (words[1], out x))
                    Launcher.run (x);
                else
                    Launcher.s_display.print ("[host] usage: wait SECONDS");
                break;
            case "event":
                if (words.Length == 3)
                    PropReport.animationEvent (words[1], words[2]);
                else
                    Launcher.s_display.print ("[host] usage: event OBJECT METHOD");
                break;
            case "back":
                EngineHost.KeyDown (KeyCode.Escape);
                Launcher.step ();
                break;
            case "quit":
                return false;
            default:
                Launcher.s_display.print ("[host] unknown command: " + words[0] + " (swipe DX DY, click NAME, wait SECONDS, event OBJECT METHOD, back, quit)");
                break;
            }
            return !EngineHost.QuitRequested;
        }

        static bool number (string word, out float value)
        {
            return float.TryParse (word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        // A finger pressed on the ready ball, moved by (dx, dy) world units (the view is 10 units high) and lifted.
        static void swipe (float dx, float dy)
        {
            BallBehavior ball = Launcher.readyBall ();
            for (float t = 0f; ball == null && t < BALL_TIMEOUT && !EngineHost.QuitRequested; t += EngineHost.FrameTime) {
                Launcher.step ();
                ball = Launcher.readyBall ();
            }
            if (ball == null) {
                Launcher.s_display.print ("[host] no ball to throw");
                return;
            }
            Camera camera = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Camera> ();
            Vector3 from = ball.transform.position;
            Vector3 to = from + new Vector3 (dx, dy, 0f);
            touch (camera, from);
            EngineHost.MouseDown ();
            Launcher.step ();
            for (int i = 1; i <= SWIPE_FRAMES; i++) {
                touch (camera, Vector3.Lerp (from, to, (float)i / SWIPE_FRAMES));
                Launcher.step ();
            }
            EngineHost.MouseUp ();
            Launcher.step ();
        }

        static void touch (Camera camera, Vector3 world)
        {
            Vector3 screen = camera.WorldToScreenPoint (world);
            EngineHost.SetMousePosition (screen.x, screen.y);
        }

        // A button's click (or a toggle's flip), found by the name of its object among those active; only one the display
        // shows can be touched.
        static void click (string name)
        {
            GameObject target = GameObject.Find (name);
            Button button = target != null ? target.GetComponent<Button> () : null;
            Toggle toggle = target != null ? target.GetComponent<Toggle> () : null;
            if ((button != null || toggle != null) && !Launcher.s_display.shown (target))
                Launcher.s_display.print ("[host] " + name + " is not shown");
            else if (button != null && button.interactable)
                button.onClick.Invoke ();
            else if (toggle != null && toggle.interactable)
                toggle.isOn = !toggle.isOn;
            else if (button != null || toggle != null)
                Launcher.s_display.print ("[host] " + name + " is not interactable");
            else
                Launcher.s_display.print ("[host] no button named " + name);
            Launcher.step ();
        }
    }
}
