/*
 * Turns ball contacts, by trigger or collision, into configured scene changes. Each
 * InteractionTrigger names the ball type it needs and lists objects to hide or show, a material
 * swap, a sound and an animator trigger. doTriggerEvents fires the first matching trigger and
 * stops, after an optional cooldown. With no triggers configured, a contact only awards the
 * achievement.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class InteractiveElement : MonoBehaviour
{
	[System.Serializable]
	public class InteractionTrigger
	{
		public string required_ball;
		public GameObject[] hide_objects;
		public GameObject[] show_objects;
		public GameObject texture_switch_root;
		public Material new_material;
		public string sound_effect;
		public Animator animator_to_trigger;
		public string animator_trigger_key;
		public bool can_be_triggered_multiple_times;
		/// <summary>
		/// Set at runtime once the trigger fires; if can_be_triggered_multiple_times is false, the
		/// trigger never fires again.
		/// </summary>
		[HideInInspector]
		public bool trigger_complete;
	}

	public float retrigger_seconds; 
	public bool destroy_triggering_ball = false;
	public string direct_trigger_achievement;

	public InteractionTrigger[] m_interaction_triggers;

	/// <summary>
	/// Starts at zero, so with a cooldown, contacts in the first retrigger_seconds after start are
	/// ignored too.
	/// </summary>
	private float time_since_trigger = 0f;


	private void Update()
	{
		time_since_trigger += Time.deltaTime;
	}


	public void OnTriggerEnter2D(Collider2D other)
	{
		doTriggerEvents(other.GetComponent<PT2Ball>());
	}


	public void OnCollisionEnter2D(Collision2D col)
	{
		doTriggerEvents(col.gameObject.GetComponent<PT2Ball>());
	}


	private void doTriggerEvents(PT2Ball ball)
	{
		string registered_ball_type = ball.m_properties.ball_type;
		// The timer restarts on any accepted contact, even one that then matches no trigger. With
		// 2 seconds and contacts at 1 and 2.5 seconds, the first is ignored and the second
		// accepted.
		if(retrigger_seconds > 0)
		{
			if(time_since_trigger < retrigger_seconds)
			{
				return;
			}
			time_since_trigger = 0;
		}

		if(m_interaction_triggers.Length > 0)
		{
			for (int j = 0; j < m_interaction_triggers.Length; j++)
			{
				string required_ball = m_interaction_triggers[j].required_ball;
				// An empty required_ball matches every ball type.
				if(required_ball == string.Empty || required_ball == registered_ball_type)
				{
					if(!m_interaction_triggers[j].trigger_complete || m_interaction_triggers[j].can_be_triggered_multiple_times)
					{
						// Balls with a recorded shot fire no trigger.
						if(!ball.m_shot_recorded)
						{
							Debug.Log("doTriggerEvents");
							m_interaction_triggers[j].trigger_complete = true;
							
							GameObject[] hide_objects = m_interaction_triggers[j].hide_objects;
							for(int i = 0; i < hide_objects.Length; i++)
							{
								hide_objects[i].SetActive(false);
								// Hidden objects that are burning get their fire put out too.
								FlammableObject fo = hide_objects[i].GetComponent<FlammableObject>();
								if(fo != null)
								{
									fo.extinguishFire();
								}
							}
							GameObject[] show_objects = m_interaction_triggers[j].show_objects;
							for(int i = 0; i < show_objects.Length; i++)
							{
								show_objects[i].SetActive(true);
							}
							if(m_interaction_triggers[j].texture_switch_root != null)
							{
								Renderer[] renderers = m_interaction_triggers[j].texture_switch_root.GetComponentsInChildren<Renderer>();
								for(int i = 0; i < renderers.Length; i++)
								{
									renderers[i].material = m_interaction_triggers[j].new_material;
								}
							}
							if(!string.IsNullOrEmpty(direct_trigger_achievement))
							{
								AchievementsManager.directTriggerAchievement(direct_trigger_achievement);
							}
							if(!string.IsNullOrEmpty(m_interaction_triggers[j].sound_effect))
							{
								DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(m_interaction_triggers[j].sound_effect);
							}
							if(m_interaction_triggers[j].animator_to_trigger != null)
							{
								m_interaction_triggers[j].animator_to_trigger.SetTrigger(m_interaction_triggers[j].animator_trigger_key);
							}
							if(destroy_triggering_ball)
							{
								destroyTriggerBall(ball);
							}
							// Only the first eligible trigger fires per contact.
							return;
						}
					}
				}
			}
		}
		else if(!string.IsNullOrEmpty(direct_trigger_achievement))
		{
			AchievementsManager.directTriggerAchievement(direct_trigger_achievement);
		}
	}


	private void destroyTriggerBall(PT2Ball ball)
	{
		ball.explosiveDestruction();
	}
}
