using UnityEngine;

public class AquariumDestructionProxy : MonoBehaviour
{
	public AquariumBehavior m_aquarium;

	/// <summary>
	/// Hands explosive hits on to the aquarium, which ignores them once it is destroyed.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D col)
	{
		BallBehavior ball = col.gameObject.GetComponent<BallBehavior>();
		if(ball && ball.m_properties.weight == BallBehavior.Weight.explosive)
		{
			m_aquarium.forwardCollision(ball);
		}
	}
}
