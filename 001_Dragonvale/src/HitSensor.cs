using UnityEngine;

public class HitSensor : MonoBehaviour
{
    //  the gameobject that reacts when the sensor is passed through
    public AquariumBehavior m_aquarium_target;

    //  the parent of this collider
    public BasketBehavior m_basket;

    void Start()
    {
        // Start overwrites any basket assigned in the Inspector with the nearest BasketBehavior up
        // the hierarchy, or null if none exists.
        m_basket = GetComponentInParent<BasketBehavior>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        BallBehavior ball = other.GetComponent<BallBehavior>();
        if (ball != null)
        {
            // The hit is recorded before the aquarium is told, and only colliders carrying a
            // BallBehavior count.
            ball.recordAsHit(m_basket);
            if (m_aquarium_target != null)
            {
                m_aquarium_target.forwardCollision(ball);
            }
        }
    }

}
