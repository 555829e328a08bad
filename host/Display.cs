// What the UI shows, printed when it changes: the level loaded, each HUD panel shown or hidden (by its Animator's
// bools, see HudScene) and each visible text's new text, once it has settled (a counting animation prints its end).
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public sealed class Display
    {
        readonly TextWriter m_out;
        readonly Dictionary<Text, Settled> m_texts = new Dictionary<Text, Settled> ();
        readonly Dictionary<GameObject, bool> m_panels = new Dictionary<GameObject, bool> ();
        readonly Dictionary<Toggle, bool> m_toggles = new Dictionary<Toggle, bool> ();
        // This frame's answers of visible ().
        readonly Dictionary<GameObject, bool> m_visible = new Dictionary<GameObject, bool> ();
        GameObject m_hud;
        GameManager m_level;

        public Display (TextWriter output) { m_out = output; }

        public void print (string line) { m_out.WriteLine (line); }

        public void update ()
        {
            GameObject hud = GameObject.Find ("HUD");
            GameManager level = GameManager.getInstance ();
            if (hud != null && level != null && level != m_level) {
                m_level = level;
                print ("[level] " + level.Level);
            }
            if (hud != m_hud) {
                m_hud = hud;
                m_texts.Clear ();
                m_panels.Clear ();
                m_toggles.Clear ();
            }
            if (hud == null)
                return;
            m_visible.Clear ();

            // Parents before children; a panel no longer active (or gone) is hidden.
            HashSet<GameObject> seen = new HashSet<GameObject> ();
            foreach (Transform t in hud.GetComponentsInChildren<Transform> ()) {
                seen.Add (t.gameObject);
                panel (t.gameObject);
            }
            foreach (GameObject go in new List<GameObject> (m_panels.Keys))
                if (!seen.Contains (go)) {
                    if (m_panels[go])
                        print ("[hide] " + go.name);
                    m_panels.Remove (go);
                }

            foreach (Text text in hud.GetComponentsInChildren<Text> ())
                update (text);
            foreach (Toggle toggle in hud.GetComponentsInChildren<Toggle> ())
                update (toggle);
        }

        // A shown toggle's state, printed when it is shown and when it flips.
        void update (Toggle toggle)
        {
            bool was;
            if (!visible (toggle.gameObject))
                m_toggles.Remove (toggle);
            else if (!m_toggles.TryGetValue (toggle, out was) || was != toggle.isOn) {
                m_toggles[toggle] = toggle.isOn;
                print ("[toggle] " + toggle.name + ": " + (toggle.isOn ? "on" : "off"));
            }
        }

        // Prints the texts still settling.
        public void flush ()
        {
            m_visible.Clear ();
            foreach (KeyValuePair<Text, Settled> entry in m_texts) {
                string pending = entry.Value.flush ();
                if (pending != null && entry.Key != null && visible (entry.Key.gameObject))
                    show (entry.Key, pending);
            }
        }

        // A shown text's text, once it has settled (a counting animation prints its end).
        void update (Text text)
        {
            if (!visible (text.gameObject)) {
                m_texts.Remove (text);
                return;
            }
            Settled line;
            if (!m_texts.TryGetValue (text, out line))
                m_texts[text] = line = new Settled ();
            if (line.update (text.text))
                show (text, text.text);
        }

        // An empty text shows nothing, and is not printed.
        void show (Text text, string now)
        {
            if (now == "")
                return;
            GameObject parent = text.transform.parent.gameObject;
            string name = parent.GetComponent<HUDRelay> () != null ? text.name : parent.name + "/" + text.name;
            print ("[text] " + name + ": " + now);
        }

        void panel (GameObject go)
        {
            if (!isPanel (go))
                return;
            bool now = visible (go), was;
            bool known = m_panels.TryGetValue (go, out was);
            if (known && was == now)
                return;
            m_panels[go] = now;
            if (known || now)
                print ((now ? "[show] " : "[hide] ") + go.name);
        }

        // Shown by its own Animator's "on" or "hidden", or by its parent's Animator bool of its name.
        static bool isPanel (GameObject go)
        {
            Animator own = go.GetComponent<Animator> ();
            Animator parent = go.transform.parent != null ? go.transform.parent.GetComponent<Animator> () : null;
            return has (own, "on") || has (own, "hidden") || has (parent, go.name);
        }

        // Whether the object is shown now: active, and no Animator of it or above it hides it.
        public bool shown (GameObject go)
        {
            m_visible.Clear ();
            return visible (go);
        }

        bool visible (GameObject go)
        {
            bool shown;
            if (m_visible.TryGetValue (go, out shown))
                return shown;
            Transform parent = go.transform.parent;
            Animator own = go.GetComponent<Animator> ();
            Animator above = parent != null ? parent.GetComponent<Animator> () : null;
            shown = go.activeInHierarchy && !(has (own, "on") && !own.GetBool ("on")) && !(has (own, "hidden") && own.GetBool ("hidden"))
                && !(has (above, go.name) && !above.GetBool (go.name)) && (parent == null || visible (parent.gameObject));
            m_visible[go] = shown;
            return shown;
        }

        static bool has (Animator animator, string parameter)
        {
            if (animator == null)
                return false;
            foreach (AnimatorControllerParameter p in animator.parameters)
                if (p.name == parameter && p.type == AnimatorControllerParameterType.Bool)
                    return true;
            return false;
        }
    }

    // A line printed once it has stayed the same for a number of frames (6 by default: texts count up, the meter and the
    // wind arrow are animated), and again only when it changes.
    sealed class Settled
    {
        readonly int m_frames;
        string m_printed;
        string m_pending;
        int m_count;

        public Settled (int frames = 6) { m_frames = frames; }

        // Called once a frame with the line of the moment: true on the frame the line settles, to be printed.
        public bool update (string now)
        {
            if (now == m_printed) {
                m_pending = null;
                return false;
            }
            if (now != m_pending) {
                m_pending = now;
                m_count = 0;
                return false;
            }
            if (++m_count < m_frames)
                return false;
            m_printed = now;
            m_pending = null;
            return true;
        }

        // The line still settling, taken as printed (null when there is none).
        public string flush ()
        {
            string pending = m_pending;
            if (pending != null)
                m_printed = pending;
            m_pending = null;
            return pending;
        }

        public void forget ()
        {
            m_printed = null;
            m_pending = null;
        }
    }
}
