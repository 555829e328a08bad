// What play shows beyond the HUD's panels and texts, printed when it changes: the swipe path (as the swipe it draws),
// the wind's display hidden when there is no wind, each basket's size and whether it moves, and each ball catching
// fire or bouncing.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Host
{
    public sealed class World
    {
        // The length of the swipe printed for the swipe path, and the least rebound speed printed as a bounce.
        const float SWIPE_LENGTH = 3f;
        const float MIN_BOUNCE = 2f;

        readonly Display m_display;
        Quaternion? m_swipe_turn;
        bool m_wind_shown;
        readonly Dictionary<BasketBehavior, float> m_sizes = new Dictionary<BasketBehavior, float> ();
        readonly Dictionary<BasketBehavior, Vector3> m_positions = new Dictionary<BasketBehavior, Vector3> ();
        readonly HashSet<BasketBehavior> m_moving = new HashSet<BasketBehavior> ();
        readonly HashSet<BallBehavior> m_burning = new HashSet<BallBehavior> ();
        readonly Dictionary<BallBehavior, float> m_fall_speeds = new Dictionary<BallBehavior, float> ();

        public World (Display display) { m_display = display; }

        public void update ()
        {
            HUDRelay hud = Object.FindObjectOfType<HUDRelay> ();
            GameManager game = GameManager.getInstance ();
            if (hud == null || game == null)
                return;
            swipePath (hud.m_swipe_path_base);
            windShown (hud.m_wind_indicator_text.gameObject.activeSelf);
            foreach (BasketBehavior basket in game.m_baskets)
                if (basket != null)
                    this.basket (basket);
            // Every ball keeps the touch target it was made with.
            foreach (GameObject touch in GameObject.FindGameObjectsWithTag ("ReadyBall"))
                ball (touch.GetComponentInParent<BallBehavior> ());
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
            m_display.print (string.Format (CultureInfo.InvariantCulture, "[swipe path] swipe {0:0.00} {1:0.00}",
                -SWIPE_LENGTH * 2f * turn.z * turn.w + 0f, SWIPE_LENGTH * (turn.w * turn.w - turn.z * turn.z)));
        }

        // No wind hides the wind's arrow and speed.
        void windShown (bool shown)
        {
            if (!shown && m_wind_shown)
                m_display.print ("[wind] none");
            m_wind_shown = shown;
        }

        void basket (BasketBehavior basket)
        {
            float size = basket.transform.localScale.x, was;
            if (m_sizes.TryGetValue (basket, out was) && was != size)
                m_display.print ("[basket] " + basket.name + " size " + size.ToString ("0.##", CultureInfo.InvariantCulture));
            m_sizes[basket] = size;

            Vector3 position = basket.transform.position, before;
            bool moving = m_positions.TryGetValue (basket, out before) && position != before;
            m_positions[basket] = position;
            if (moving && m_moving.Add (basket))
                m_display.print ("[basket] " + basket.name + " moving");
            else if (!moving && m_moving.Remove (basket))
                m_display.print ("[basket] " + basket.name + " stopped at x " + position.x.ToString ("0.00", CultureInfo.InvariantCulture));
        }

        void ball (BallBehavior ball)
        {
            bool burning = ball.m_fire_particles.Length > 0 && ball.m_fire_particles[0].gameObject.activeSelf;
            if (burning && m_burning.Add (ball))
                m_display.print ("[ball] " + ball.m_properties.ball_type + " on fire");

            // A bounce: falling one frame, rising the next.
            if (ball.m_rigidbody == null || ball.m_rigidbody.isKinematic)
                return;
            float speed = ball.m_rigidbody.velocity.y, fall;
            if (m_fall_speeds.TryGetValue (ball, out fall) && fall < 0f && speed >= MIN_BOUNCE)
                m_display.print ("[ball] " + ball.m_properties.ball_type + " bounces up at "
                    + speed.ToString ("0.0", CultureInfo.InvariantCulture));
            m_fall_speeds[ball] = speed;
        }
    }
}
