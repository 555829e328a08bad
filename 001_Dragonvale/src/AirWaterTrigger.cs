/*
 * Handles a ball entering the water trigger. It tells the ball it entered water, plays a splash
 * sound and spawns a splash prefab at the ball's position.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AirWaterTrigger : MonoBehaviour
{
	public GameObject m_splash_prototype_small;
	public GameObject m_splash_prototype_large;

	private void OnTriggerEnter2D(Collider2D other)
	{
		BallBehavior ball = other.GetComponent<BallBehavior>();
		if(ball != null)
		{
			ball.enterWater();
			MasterAudio.PlaySoundAndForget("boss_Sploosh");
			createSplashEffect(ball);
		}
	}


	private void createSplashEffect(BallBehavior ball)
	{
		Vector3 pos = ball.transform.position;

		BallBehavior.Weight weight = ball.m_properties.weight;
		// Only light balls get the small splash. Heavy, explosive and any other weight use the
		// large one.
		if(weight == BallBehavior.Weight.light)
		{
			GameObject.Instantiate(m_splash_prototype_small, pos, Quaternion.identity);
		}
		else
		{
			GameObject.Instantiate(m_splash_prototype_large, pos, Quaternion.identity);
		}
	}
}
