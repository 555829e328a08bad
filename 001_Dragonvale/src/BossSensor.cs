/*
 * Reacts to balls hitting the boss and runs the boss's idle routines. A hit from a ball whose shot
 * isn't recorded sets an animator trigger by ball weight and blocks further hits for 1.5 seconds;
 * explosive hits also swap every child mesh to a burned material, once. Public methods set
 * animator triggers and bools for the coffee cup and sleep cycle, choosing randomly where needed,
 * and manage snore and dream sounds so that a new sound stops the current snore.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BossSensor : MonoBehaviour
{
	public Animator m_boss_controller;
	public GameObject m_cup_basket_root;
	public Material m_burned_boss_material;

	private bool ready_for_hit = true;
	private bool masteraudio_exists = false;
	private bool burned_boss = false;

	private PlaySoundResult snore_sound_result;
	private PlaySoundResult dream_sound_result;


	private void OnCollisionEnter2D(Collision2D coll)
	{
		if(!ready_for_hit)
		{
			return;
		}
		BallBehavior ball = coll.collider.gameObject.GetComponent<BallBehavior>();
		if(ball.m_shot_recorded)
		{
			return;
		}
		if(ball.m_properties.weight == BallBehavior.Weight.light)
		{
			m_boss_controller.SetTrigger("HitLight");
			ready_for_hit = false;
			// Invoke finds prepareForHit by name, so renaming that method stops hits from ever
			// re-enabling.
			Invoke("prepareForHit", 1.5f);
		}
		else if(ball.m_properties.weight == BallBehavior.Weight.heavy)
		{
			Debug.Log("Hit Heavy");
			m_boss_controller.SetTrigger("HitHeavy");
			ready_for_hit = false;
			Invoke("prepareForHit", 1.5f);
		}
		else if(ball.m_properties.weight == BallBehavior.Weight.explosive)
		{
			m_boss_controller.SetTrigger("HitExplosive");
			ready_for_hit = false;
			sickBurn();
			Invoke("prepareForHit", 1.5f);
		}

		// Checked for any weight once the hit passes the guards above; a burning stapler counts as
		// burning.
		if(ball.m_properties.burning)
		{
			AchievementsManager.directTriggerAchievement("no_youre_fired");
		}
		else if(ball.m_properties.ball_type == "stapler")
		{
			AchievementsManager.directTriggerAchievement("stapling_it_to_the_man");
		}
	}


	private void sickBurn()
	{
		// Materials and the achievement are applied only on the first explosive hit.
		if(burned_boss)
		{
			return;
		}
		burned_boss = true;
		MeshRenderer[] renderers = transform.GetComponentsInChildren<MeshRenderer>();
		for(int i = 0; i < renderers.Length; i++)
		{
			renderers[i].material = m_burned_boss_material;
		}
		AchievementsManager.directTriggerAchievement("no_you_come_in");
	}


	private void prepareForHit()
	{
		ready_for_hit = true;
	}


	public void removeCup()
	{
		m_cup_basket_root.SetActive(false);
	}


	public void replaceCup()
	{
		m_cup_basket_root.SetActive(true);
		MasterAudio.PlaySoundAndForget("boss_Cupdown");
	}


	public void addBallToCoffee()
	{
		m_boss_controller.SetBool("FloaterInTheBowl", true);
	}


	public void removeBallFromCoffee()
	{
		m_boss_controller.SetBool("FloaterInTheBowl", false);
	}


	public void decideOnCoffee()
	{
		float probability_bias = 0.5f;
		// Equal odds between coffee and falling asleep.
		float rand = UnityEngine.Random.Range(0f, 1f);
		if(rand < probability_bias)
		{
			m_boss_controller.SetTrigger("CoffeeTime");
		}
		else
		{
			m_boss_controller.SetTrigger("FallAsleep");
		}
	}


	public void keepDrinkingCoffee()
	{
		float probability_bias = 0.25f;
		float rand = UnityEngine.Random.Range(0f, 1f);
		// One in four leaves the boss drinking; otherwise EnoughCoffee fires.
		if(rand < probability_bias)
		{
			
		}
		else
		{
			m_boss_controller.SetTrigger("EnoughCoffee");
			
		}
	}


	public void snoreCycle()
	{
		string sfx = "boss_Snoring";

		// Snoring starts only when no dream sound was ever played or the last one has stopped.
		if(dream_sound_result == null)
		{
			snore_sound_result = playSound(sfx);
		}
		else if(dream_sound_result.ActingVariation.IsPlaying == false)
		{
			snore_sound_result = playSound(sfx);
		}
	}


	public PlaySoundResult playSound(string sfx)
	{
		if(snore_sound_result != null && snore_sound_result.ActingVariation.IsPlaying)
		{
			snore_sound_result.ActingVariation.Stop();
		}
		// The MasterAudio lookup repeats until one is found and is then cached; without it the
		// method returns null.
		if(!masteraudio_exists)
		{
			MasterAudio maudio = GameObject.FindObjectOfType<MasterAudio>();
			if(maudio)
			{
				masteraudio_exists = true;
			}
		}
		if(masteraudio_exists)
		{
			return MasterAudio.PlaySound(sfx);
		}
		return null;
	}


	public void playRandomFunnyDreamSound()
	{
		if(snore_sound_result != null && snore_sound_result.ActingVariation.IsPlaying)
		{
			snore_sound_result.ActingVariation.Stop();
		}
		dream_sound_result = MasterAudio.PlaySound("boss_grunts_asleep");
	}


	public void playRandomHitReactionSound()
	{
		if(snore_sound_result != null && snore_sound_result.ActingVariation.IsPlaying)
		{
			snore_sound_result.ActingVariation.Stop();
		}
		MasterAudio.PlaySoundAndForget("boss_fuss");
	}
}
