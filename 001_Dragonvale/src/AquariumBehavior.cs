/*
 * Swaps an aquarium from its intact pieces to its destroyed pieces the first time an explosive
 * ball hits it, either directly or through AquariumDestructionProxy calling forwardCollision.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AquariumBehavior : MonoBehaviour
{
	public GameObject[] m_intact_pieces;
	public GameObject[] m_destroyed_pieces;

	private bool destroyed = false;

	public void forwardCollision(BallBehavior ball)
	{
		if(ball && ball.m_properties.weight == BallBehavior.Weight.explosive && !destroyed)
		{
			destroyAquarium();
		}
	}


	private void OnCollisionEnter2D(Collision2D col)
	{
		BallBehavior ball = col.gameObject.GetComponent<BallBehavior>();
		if(ball && ball.m_properties.weight == BallBehavior.Weight.explosive && !destroyed)
		{
			destroyAquarium();
		}
	}


	public void destroyAquarium()
	{
		// Set first, so any later explosive hit, direct or forwarded, is ignored.
		destroyed = true;
		MasterAudio.PlaySoundAndForget("boss_BoomtankBang");
		for(int i=0; i<m_intact_pieces.Length; i++)
		{
			m_intact_pieces[i].SetActive(false);
		}
		for(int i=0; i<m_destroyed_pieces.Length; i++)
		{
			m_destroyed_pieces[i].SetActive(true);
		}
	}
}
