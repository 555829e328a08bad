// What play shows besides the HUD's texts and panels, printed when it changes: the basket each ball was thrown at and
// where it lands (in which basket, for a hit), the multiplier meter's fill, the wind arrow's turn and the level's fans.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public sealed class PlayDisplay
    {
        // Frames a value must keep before it is printed (the meter and the arrow are animated).
        const int SETTLE_FRAMES = 6;

        GameManager m_level;
        int m_score;
        readonly List<BallBehavior> m_balls = new List<BallBehavior> ();
        readonly List<GameObject> m_fans = new List<GameObject> ();
        string m_fans_printed;
        readonly Settled m_fill = new Settled ();
        readonly Settled m_arrow = new Settled ();

        public void update ()
        {
            GameManager level = GameManager.getInstance ();
            if (level != m_level) {
                m_level = level;
                m_balls.Clear ();
                m_fans.Clear ();
                m_fans_printed = null;
                m_fill.forget ();
                m_arrow.forget ();
            }
            if (level == null)
                return;
            fans ();
            HUDRelay hud = GameObject.FindObjectOfType<HUDRelay> ();
            if (hud == null)
                return;
            balls (level);

            Image fill = hud.m_boost_meter.m_fill_bar;
            if (fill.gameObject.activeInHierarchy)
                m_fill.update ("[meter] fill " + fill.fillAmount.ToString ("0.00"));
            else
                m_fill.forget ();

            // The arrow is turned about its y axis: 0° for a wind blowing to the left (negative), 180° to the right.
            Image arrow = hud.m_wind_arrow;
            if (arrow.gameObject.activeInHierarchy) {
                float x = (arrow.transform.rotation * new Vector3 (1f, 0f, 0f)).x;
                double degrees = Math.Acos (Math.Max (-1f, Math.Min (1f, x))) * 180.0 / Math.PI;
                m_arrow.update ("[wind] arrow " + Math.Round (degrees) + "°");
            } else
                m_arrow.forget ();
        }

        // Each ball that waited to be thrown, once its shot is recorded: a hit raised the score.
        void balls (GameManager level)
        {
            BallBehavior ready = Launcher.readyBall ();
            if (ready != null && !ready.m_shot_recorded && !m_balls.Contains (ready))
                m_balls.Add (ready);
            int score = level.m_current_state.score;
            foreach (BallBehavior ball in m_balls.ToArray ()) {
                if (ball == null)
                    m_balls.Remove (ball);
                else if (ball.m_shot_recorded) {
                    m_balls.Remove (ball);
                    string result = score > m_score ? "in " + level.LastHitBasket : "a miss";
                    Launcher.s_display.print ("[ball] " + ball.m_properties.ball_type + " thrown at " + ball.m_basket.name
                        + " lands at x = " + ball.transform.position.x.ToString ("0.00") + ", " + result);
                }
            }
            m_score = score;
        }

        // The fans, found while the level still shows both as built; printed once the game has switched them.
        void fans ()
        {
            foreach (string tag in new[] { "FanLeft", "FanRight" })
                foreach (GameObject fan in GameObject.FindGameObjectsWithTag (tag))
                    if (!m_fans.Contains (fan))
                        m_fans.Add (fan);
            if (m_fans.Count == 0)
                return;
            List<string> states = new List<string> ();
            bool all_on = true;
            foreach (GameObject fan in m_fans) {
                if (fan == null)
                    continue;
                bool on = fan.activeSelf;
                all_on &= on;
                states.Add (fan.name + (on ? " on" : " off"));
            }
            string now = "[fans] " + string.Join (", ", states);
            if (now != m_fans_printed && !(all_on && m_fans_printed == null)) {
                m_fans_printed = now;
                Launcher.s_display.print (now);
            }
        }

        // A line printed once it has stayed the same for SETTLE_FRAMES frames, and again only when it changes.
        sealed class Settled
        {
            string m_printed;
            string m_pending;
            int m_frames;

            public void update (string now)
            {
                if (now == m_printed) {
                    m_pending = null;
                    return;
                }
                if (now != m_pending) {
                    m_pending = now;
                    m_frames = 0;
                } else if (++m_frames >= SETTLE_FRAMES) {
                    m_printed = now;
                    m_pending = null;
                    Launcher.s_display.print (now);
                }
            }

            public void forget ()
            {
                m_printed = null;
                m_pending = null;
            }
        }
    }
}
