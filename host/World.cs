// What play shows beyond the HUD's panels and texts, printed when it changes: the level's fans, the swipe path (as the
// swipe it draws), the wind's display hidden when there is no wind and the wind arrow's turn, the multiplier meter's
// fill, each basket's size and whether it moves, each ball catching fire or bouncing, and the basket each ball was
// thrown at and where it lands (in which basket, for a hit) or explodes.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public sealed class World
    {
        // The length of the swipe printed for the swipe path, and the least rebound speed printed as a bounce.
        const float SWIPE_LENGTH = 3f;
        const float MIN_BOUNCE = 2f;

        GameManager m_level;
        Quaternion? m_swipe_turn;
        bool m_wind_shown;
        readonly Dictionary<BasketBehavior, float> m_sizes = new Dictionary<BasketBehavior, float> ();
        readonly Dictionary<BasketBehavior, Vector3> m_positions = new Dictionary<BasketBehavior, Vector3> ();
        readonly HashSet<BasketBehavior> m_moving = new HashSet<BasketBehavior> ();
        readonly HashSet<BallBehavior> m_burning = new HashSet<BallBehavior> ();
        readonly Dictionary<BallBehavior, float> m_fall_speeds = new Dictionary<BallBehavior, float> ();
        int m_score;
        readonly List<Flight> m_thrown = new List<Flight> ();
        readonly List<GameObject> m_fans = new List<GameObject> ();
        string m_fans_printed;
        readonly Settled m_fill = new Settled ();
        readonly Settled m_arrow = new Settled ();

        static void print (string line) { Launcher.s_display.print (line); }

        // A ball that waited to be thrown, with what its [ball] line needs, kept while it is there: a ball can be
        // destroyed in flight (a grenade explodes) before its line is printed.
        sealed class Flight
        {
            public BallBehavior ball;
            public string name, basket;
            public float x;
            public bool thrown;
        }

        public void update ()
        {
            GameManager level = GameManager.getInstance ();
            if (level != m_level) {
                m_level = level;
                m_thrown.Clear ();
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
            swipePath (hud.m_swipe_path_base);
            windShown (hud.m_wind_indicator_text.gameObject.activeSelf);
            foreach (BasketBehavior basket in level.m_baskets)
                if (basket != null)
                    this.basket (basket);
            // Every ball keeps the touch target it was made with.
            foreach (GameObject touch in GameObject.FindGameObjectsWithTag ("ReadyBall"))
                ball (touch.GetComponentInParent<BallBehavior> ());
            thrown (level);

            Image fill = hud.m_boost_meter.m_fill_bar;
            if (fill.gameObject.activeInHierarchy)
                settled (m_fill, "[meter] fill " + fill.fillAmount.ToString ("0.00"));
            else
                m_fill.forget ();

            // The arrow is turned about its y axis: 0° for a wind blowing to the left (negative), 180° to the right.
            Image arrow = hud.m_wind_arrow;
            if (arrow.gameObject.activeInHierarchy) {
                float x = (arrow.transform.rotation * new Vector3 (1f, 0f, 0f)).x;
                double degrees = Math.Acos (Math.Max (-1f, Math.Min (1f, x))) * 180.0 / Math.PI;
                settled (m_arrow, "[wind] arrow " + Math.Round (degrees) + "°");
            } else
                m_arrow.forget ();
        }

        static void settled (Settled line, string now)
        {
            if (line.update (now))
                print (now);
        }

        // The path is turned about z from straight up; the swipe along it is the turned up vector, (-sin, cos).
        void swipePath (GameObject path)
        {
            if (path == null || !path.activeInHierarchy) {
                m_swipe_turn = null;
                return;
            }
            Quaternion turn = path.transform.rotation;
            if (m_swipe_turn.HasValue && m_swipe_turn.Value.z == turn.z && m_swipe_turn.Value.w == turn.w)
                return;
            m_swipe_turn = turn;
            print (string.Format (CultureInfo.InvariantCulture, "[swipe path] swipe {0:0.00} {1:0.00}",
                -SWIPE_LENGTH * 2f * turn.z * turn.w + 0f, SWIPE_LENGTH * (turn.w * turn.w - turn.z * turn.z)));
        }

        // No wind hides the wind's arrow and speed.
        void windShown (bool shown)
        {
            if (!shown && m_wind_shown)
                print ("[wind] none");
            m_wind_shown = shown;
        }

        void basket (BasketBehavior basket)
        {
            float size = basket.transform.localScale.x, was;
            if (m_sizes.TryGetValue (basket, out was) && was != size)
                print ("[basket] " + basket.name + " size " + size.ToString ("0.##", CultureInfo.InvariantCulture));
            m_sizes[basket] = size;

            Vector3 position = basket.transform.position, before;
            bool moving = m_positions.TryGetValue (basket, out before) && position != before;
            m_positions[basket] = position;
            if (moving && m_moving.Add (basket))
                print ("[basket] " + basket.name + " moving");
            else if (!moving && m_moving.Remove (basket))
                print ("[basket] " + basket.name + " stopped at x " + position.x.ToString ("0.00", CultureInfo.InvariantCulture));
        }

        void ball (BallBehavior ball)
        {
            bool burning = ball.m_fire_particles.Length > 0 && ball.m_fire_particles[0].gameObject.activeSelf;
            if (burning && m_burning.Add (ball))
                print ("[ball] " + ball.m_properties.ball_type + " on fire");

            // A bounce: falling one frame, rising the next.
            if (ball.m_rigidbody == null || ball.m_rigidbody.isKinematic)
                return;
            float speed = ball.m_rigidbody.velocity.y, fall;
            if (m_fall_speeds.TryGetValue (ball, out fall) && fall < 0f && speed >= MIN_BOUNCE)
                print ("[ball] " + ball.m_properties.ball_type + " bounces up at " + speed.ToString ("0.0", CultureInfo.InvariantCulture));
            m_fall_speeds[ball] = speed;
        }

        // Each ball that waited to be thrown, once its shot is recorded or it is destroyed in flight: a hit raised the
        // score. A ball that flies has left the depth it waited at.
        void thrown (GameManager level)
        {
            BallBehavior ready = Launcher.readyBall ();
            if (ready != null && !ready.m_shot_recorded && !m_thrown.Exists (flight => flight.ball == ready))
                m_thrown.Add (new Flight { ball = ready, name = ready.m_properties.ball_type });
            int score = level.m_current_state.score;
            foreach (Flight flight in m_thrown.ToArray ()) {
                BallBehavior ball = flight.ball;
                if (ball != null) {
                    // A ball has its basket once it is tossed.
                    flight.basket = ball.m_basket != null ? ball.m_basket.name : null;
                    flight.x = ball.transform.position.x;
                    flight.thrown |= ball.transform.position.z != level.BALL_START_POS.z;
                }
                // A ball taken off the toss position unthrown (another throwable chosen) is dropped.
                if (ball == null && !flight.thrown)
                    m_thrown.Remove (flight);
                else if (ball == null || ball.m_shot_recorded) {
                    m_thrown.Remove (flight);
                    string result = score > m_score ? "in " + level.LastHitBasket : "a miss";
                    print ("[ball] " + flight.name + " thrown at " + flight.basket + (ball == null ? " explodes" : " lands")
                        + " at x = " + flight.x.ToString ("0.00") + ", " + result);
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
                print (now);
            }
        }
    }
}
