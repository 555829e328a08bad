/*
 * Plays animator triggers on a child Animator when the GameManager raises its new-high-score or
 * streak-lost events.
 */
using UnityEngine;

public class AccountantShotListener : MonoBehaviour {

	Animator m_animator;

	// Use this for initialization
	void Start () {
		m_animator = GetComponentInChildren<Animator>();
		GameManager g = FindObjectOfType<GameManager>();
		g.onNewHighScore += respondToNewHighScore;
		g.onStreakLost += respondToStreakLost;
	}

	void respondToNewHighScore() {
		m_animator.SetTrigger("NewBest");
	}

	void respondToStreakLost() {
		m_animator.SetTrigger("StreakEnd");
	}
}
