/*
 * Base behaviour shared by throwable balls. It applies a BallProperties set to physics and fire
 * effects, and links the ball to the InputManager drag delegate and to GameManager. Toss, hit and
 * miss handling are empty virtuals. The base also writes release and landing positions into
 * GameManager's shared rewind state. A separate rewind ball reads that state through showRewind
 * and replays the flight backwards along a parabolic arc, then destroys itself and invokes the
 * caller's callback. Rewind balls never subscribe to input, and they skip restitution changes.
 */
using System.Collections;
using UnityEngine;
using System;

public class BallBehavior : MonoBehaviour {
    public enum BallState { Ready, Tossed, Released, Complete, Rewinding }
    public enum Weight { light, heavy, explosive }

    [Serializable] public class BallProperties {
        public string ball_type;
        public string old_name;

        public string icon_path;
        public string lstrings_path;

        public Weight weight;
        public bool burning;
        public bool flammable;
        public bool mesh_visual;

        public float linear_damping;
        public float angular_damping;
        public float restitution;

        public GameObject destruction_animation;
        public float destruction_impulse;
        public float destruction_scale;

        public GameObject impact_animation;
        public float time_between_impacts;
        public float threshold_speed;

        public float final_timeout;

        public bool rarely_moves_after_landing;
        public bool bouncing_impossible;

        public float wind_effectiveness = 1f;
        public int point_multiplier = 1;

        public string prerequisite_achievement;
    }

    /// <summary>
    /// rewindArc divides the remaining rewind time by this value, so it sets the scale of the arc's
    /// 0..1 progress.
    /// </summary>
    public const float FLIGHT_TIME = 1.5f;
    public const float DEFAULT_TOSS_HEIGHT = 3f;
    public const float MAX_WIND = 6.0f;
    public const float BALL_CURVE = 6.0f;
    public const float WIND_POWER = 4.5f;
    public const float REWIND_PUSH_TIME = .35f;
    protected const float PT2_EARLY_RELEASE = 0.98f;
    /// <summary>
    /// At full push, the ready ball sits 2 units below BALL_START_POS, scaled down to zero as
    /// pushiness falls.
    /// </summary>
    public Vector3 REWIND_PUSH_OFFSET = new Vector3(0, -2, 0);

    public Animator m_animator;
    public BasketBehavior m_basket;
    [HideInInspector] public float m_fire_scale;
    public BallState m_state;
    public bool m_rewind_ball = false;
    public Vector3 m_release_location;
    [HideInInspector] public bool m_entering_scene = false;
    public ParticleSystem[] m_fire_particles;
    protected float[] m_fire_speeds;
    public Collider2D m_collider;
    public Rigidbody2D m_rigidbody;
    public bool m_shot_recorded;
    protected GameManager m_manager;
    protected bool m_in_basket;
    protected bool m_is_burning;
    protected bool m_is_flammable;
    protected float m_wind_effectiveness;
    protected bool m_has_been_tossed;
    public BallProperties m_properties;
    private InputManager m_input_manager;

    protected float m_original_restitution;
    protected float m_current_restitution;

    public Transform m_collision_animation_spawnpoint;

    /// <summary>
    /// Subscribing to input is skipped for rewind balls, so m_input_manager stays unset on them.
    /// The unsubscribing methods below dereference it.
    /// </summary>
    public void sharedStart() {
        m_state = BallState.Ready;
        if (!m_rewind_ball) {
            m_input_manager = FindObjectOfType<InputManager>();
            m_input_manager.m_drag_delegate += toss;
        }
        m_manager = FindObjectOfType<GameManager>();
        setDetailsFromProperties();
    }

    /// <summary>
    /// Unsubscribes toss before destroying the object, so the drag delegate keeps no reference to a
    /// destroyed ball.
    /// </summary>
    public void removeFromTossPosition() {
        m_input_manager.m_drag_delegate -= toss;
        m_manager.returnPhysicsMaterialToPool(gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Unsubscribes input before handing the outcome to GameManager, so a later drag cannot re-toss
    /// this ball.
    /// </summary>
    public void sharedCleanupBall(bool destroy_immediately = false) {
        m_input_manager.m_drag_delegate -= toss;
        m_manager.tossComplete(m_in_basket, this, destroy_immediately);
    }

    private void setDetailsFromProperties() {
        if (m_properties.burning) {
            // Flammability must be set before lightMyFire, which returns early for non-flammable
            // balls.
            m_is_flammable = true;
            lightMyFire();
        } else {
            m_is_flammable = m_properties.flammable;
        }

        m_wind_effectiveness = m_properties.wind_effectiveness;

        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        rb.angularDrag = m_properties.angular_damping;
        rb.drag = m_properties.linear_damping;
        m_current_restitution = m_properties.restitution;
        m_original_restitution = m_properties.restitution;

        setRestitution();
    }

    /// <summary>
    /// Rewind balls return before touching the collider's material.
    /// </summary>
    public void setRestitution() {
        if (m_rewind_ball)
            return;

        // Values below 0.1 are snapped to 0, so 0.05 bounces not at all.
        if (m_current_restitution < 0.1f)
            m_current_restitution = 0.0f;
        Collider2D collider = GetComponent<Collider2D>();
        // Writes into the collider's shared physics material, so every collider referencing that
        // same material instance sees the new bounciness.
        collider.sharedMaterial.bounciness = m_current_restitution;

    }

    public void lightMyFire() {
        if (!m_is_flammable)
            return;
        m_is_burning = true;
        // Stores each particle system's start speed at the same index as m_fire_particles, so the
        // two arrays stay paired.
        m_fire_speeds = new float[m_fire_particles.Length];
        for (int i = 0; i < m_fire_particles.Length; ++i) {
            m_fire_particles[i].gameObject.SetActive(true);
            m_fire_speeds[i] = m_fire_particles[i].startSpeed;
        }
    }

    public virtual void toss(Vector2 swipe_direction) { }
    public virtual void recordAsHit(BasketBehavior basket) { }
    public virtual void recordAsMiss() { }
    public virtual void cleanupBall() { }
    public virtual void enterWater() { }
    public virtual void exitWater() { }
    /// <summary>
    /// The base version ignores ball_z and returns 0, so the rewind code's setScale calls only have
    /// an effect when a subclass overrides it.
    /// </summary>
    public virtual float setScale(float ball_z) {
        return 0;
    }

    //	Updates the rewind state with this ball's current location as the final position
    public void updateRewindBallStartPos() {
        // Stores the landing point, which showRewind later uses as the rewind ball's starting
        // position.
        m_manager.m_rewind_state.final_position = transform.position;
    }

    //	Set the 'release_position' of the rewind data to the current ball location
    public void recordReleaseLocation() {
        // Captures release point, wind and the ball object in GameManager's shared rewind state.
        // The arc offsets mid_x and end_x are read by showRewind but set elsewhere.
        m_manager.m_rewind_state.release_position = transform.position;
        m_manager.m_rewind_state.wind = m_manager.Wind;
        m_manager.m_rewind_state.original_ball = gameObject;
    }

    /// <summary>
    /// Marks the ball as a rewind ball and places it at the recorded landing point. It fetches
    /// GameManager itself and always uses the first basket.
    /// </summary>
    public void showRewind(GameManager.RewindBallState rewind_state, GameManager.VoidCallback callback) {
        m_rewind_ball = true;
        transform.position = rewind_state.final_position;
        m_manager = FindObjectOfType<GameManager>();
        m_basket = m_manager.m_baskets[0];
        setScale(transform.position.z);
        m_release_location = rewind_state.release_position;
        StartCoroutine(runRewindAnimation(rewind_state.mid_x, rewind_state.end_x, callback));
    }

    public IEnumerator runRewindAnimation(float mid, float end, GameManager.VoidCallback callback) {
        m_state = BallState.Rewinding;

        // The step vector is computed once, so each tick moves a tenth of the original gap: about
        // ten steps of 0.016 seconds, ending when the gap drops to 0.1 or less.
        Vector3 to_release_point = (m_release_location - transform.position);
        float distance_to_release = to_release_point.magnitude;

        m_animator.SetTrigger("Rewind");

        //	Slide the ball from the final position to the initial release point
        while (distance_to_release > .1f) {
            transform.position += to_release_point * .1f;
            distance_to_release = (m_release_location - transform.position).magnitude;
            yield return new WaitForSeconds(.016f);
        }
        // Snaps exactly onto the release point to remove the leftover gap of up to 0.1.
        transform.position = m_release_location;
        yield return new WaitForSeconds(.016f);

        // Counting down from 1.47 in steps of 0.016 gives about 92 ticks. The arc progress runs
        // from 0.98 of FLIGHT_TIME down to 0, moving the ball from basket back to start.
        float rewind_time = 1.47f;
        m_animator.SetTrigger("Launch");

        while (rewind_time > 0.0f) {
            rewindArc(rewind_time, mid, end);
            setScale(transform.position.z);

            if (rewind_time < REWIND_PUSH_TIME) {
                // Rises from 0 to 1 over the last 0.35 seconds. At rewind_time 0.175, pushiness is
                // 0.5, so the ready ball sits 1 unit below its start.
                float pushiness = (REWIND_PUSH_TIME - rewind_time) / REWIND_PUSH_TIME;
                pushReadyBall(pushiness);
            }

            rewind_time -= .016f;
            yield return new WaitForSeconds(.016f);
        }
        // Unity defers Destroy to the end of the frame, so the ready ball reset and the callback
        // still run.
        Destroy(gameObject);
        m_manager.ReadyBall.transform.position = m_manager.BALL_START_POS;
        callback();
    }

    private void pushReadyBall(float pushiness) {
        m_manager.ReadyBall.transform.position = m_manager.BALL_START_POS + pushiness * REWIND_PUSH_OFFSET;
    }

    /// <summary>
    /// Places the ball at arc progress rewind_time / FLIGHT_TIME, where 0 is the start position and
    /// 1 is the basket.
    /// </summary>
    private void rewindArc(float rewind_time, float ball_mid, float ball_end) {
        float percentage = rewind_time / FLIGHT_TIME;
        float x = 0;
        // When mid and end offsets share a sign, x grows linearly to mid + end. Otherwise two
        // half-parabolas are joined, reaching mid at progress 0.5 and mid + end at 1.
        bool same_side = (ball_mid > 0 && ball_end > 0) || (ball_mid < 0 && ball_end < 0);
        if (same_side) {
            x = percentage * (ball_mid + ball_end);
        } else if (percentage < .5f) {
            // At progress 0, relative is -1 and x is 0. At 0.5, relative is 0 and x equals
            // ball_mid.
            float relative = (percentage * 2 - 1);

            x = ((1 - relative * relative) * ball_mid);
        } else {
            float relative = ((percentage - .5f) * 2);
            x = ball_mid + ball_end - (1 - relative * relative) * ball_end;
        }

        // The top of the basket is used as the landing height, and depth grows linearly from 0.5
        // toward the basket's z.
        float basket_z = m_basket.transform.position.y + m_basket.center_to_top;
        float z = percentage * m_basket.transform.position.z + .5f;
        float y = 0;

        if (percentage < .5f) {
            percentage = (percentage - .5f) * 2;
            // The first half rises from the start height at progress 0 to DEFAULT_TOSS_HEIGHT
            // above the basket top at 0.5. At progress 0.25, the factor is 0.75 of that span.
            y = (1 - Mathf.Pow(percentage, 2f)) *
                (basket_z - m_manager.BALL_START_POS.y + DEFAULT_TOSS_HEIGHT) + m_manager.BALL_START_POS.y;
        } else {
            // The second half falls from 3 units above the basket top at progress 0.5 to the
            // basket top at 1.
            percentage = (percentage - .5f) * 2;
            y = (1 - Mathf.Pow(percentage, 2f)) * DEFAULT_TOSS_HEIGHT + basket_z;
        }

        transform.position = new Vector3(x, y, z);
    }
}
