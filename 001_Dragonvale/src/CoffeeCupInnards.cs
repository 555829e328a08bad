/*
 * Marks the boss as having a ball in its coffee on any trigger entry.
 */
using UnityEngine;

public class CoffeeCupInnards : MonoBehaviour
{
	public BossSensor m_boss;

	private void OnTriggerEnter2D(Collider2D other)
	{
		m_boss.addBallToCoffee();
	}
}
