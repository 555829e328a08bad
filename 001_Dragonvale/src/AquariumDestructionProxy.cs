using UnityEngine;

public class AquariumDestructionProxy : MonoBehaviour
{
	public AquariumBehavior m_aquarium;

	/// <summary>
	/// Calls destroyAquarium directly without checking whether the aquarium is already destroyed.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D col)
	{
		BallBehavior ball = col.gameObject.GetComponent<BallBehavior>();
		if(ball && ball.m_properties.weight == BallBehavior.Weight.explosive)
		{
			m_aquarium.destroyAquarium();
		}
	}
}
