/*
 * Reacts to 2D collisions by reading the colliding ball's weight and firing a matching animator
 * trigger, plus achievements for some hits. Update accumulates elapsed time, and
 * setAnimatorTrigger fires only once that time reaches minimum_between_triggers, then resets it to
 * zero. Explosive hits also trigger m_sjp_animator without that wait and give every renderer
 * burned_material.
 */
using UnityEngine;

public class JerkSensor : MonoBehaviour
{
    private Animator m_animator;
    public Animator m_sjp_animator;
    public Material burned_material;
    public float minimum_between_triggers;
    /// <summary>
    /// Starts at zero, so with minimum_between_triggers of 0.5 a hit in the first half second plays
    /// no animation.
    /// </summary>
    private float time_since_trigger;

    // Use this for initialization
    void Start()
    {
        m_animator = this.GetComponentInChildren<Animator>();
    }

    void Update()
    {
        time_since_trigger += Time.deltaTime;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        BallBehavior m_ball = coll.collider.gameObject.GetComponent<BallBehavior>();

        if (m_ball.m_properties.weight == BallBehavior.Weight.light)
        {
            setAnimatorTrigger("HitLight");

            if (m_ball.m_properties.ball_type == "tomato")
            {
                AchievementsManager.directTriggerAchievement("tough_crowd");
            }
        } else if (m_ball.m_properties.weight == BallBehavior.Weight.heavy)
        {
            setAnimatorTrigger("HitHeavy");
        } else if (m_ball.m_properties.weight == BallBehavior.Weight.explosive)
        {
            // if exploding, light everything on fire
            setAnimatorTrigger("HitExplosive");
            m_sjp_animator.SetTrigger("HitExplosive");

            AchievementsManager.directTriggerAchievement("destroy_chair");

            // Includes renderers on this object itself as well as on its children.
            Renderer[] children = this.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in children)
                r.material = burned_material;
        }
    }

    // sets the animator trigger if the minimum wait time has passed
    void setAnimatorTrigger(string trigger)
    {
        if (time_since_trigger >= minimum_between_triggers)
        {
            m_animator.SetTrigger(trigger);
            time_since_trigger = 0f;
        }
    }
}
