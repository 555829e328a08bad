/*
 * Drives the HUD multiplier meter: a level from 1 to 6 shown as text and colour, plus a fill bar
 * for progress within that level. Callers pass a GameManager.MultiplierState to transitionState
 * for normal hits or to forceState to snap. The meter keeps the previous and current state, and a
 * coroutine animates between them, playing sounds, pulse effects and level-up explosions. A static
 * reference to the last started instance lets getFillColor serve colours to other scripts such as
 * BasketHitEffect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DarkTonic.MasterAudio;

public class BoostMeterBehavior : MonoBehaviour
{
	private static BoostMeterBehavior s_meter = null;

	public HUDRelay m_hud_relay;
	public LocalizedText m_multiplier_text;
	public Image m_circle;
	public Image m_fill_bar;

	public GameObject m_2x_multiplier_effect;
	public GameObject m_3x_multiplier_effect;
	public GameObject m_4x_multiplier_effect;
	public GameObject m_5x_multiplier_effect;
	public GameObject m_6x_multiplier_effect;

	public GameObject m_2x_pulse_effect;
	public GameObject m_3x_pulse_effect;
	public GameObject m_4x_pulse_effect;
	public GameObject m_5x_pulse_effect;
	public GameObject m_6x_pulse_effect;

	public GameManager.MultiplierState m_previous_state;
	public GameManager.MultiplierState m_state;
	public Color[] FILL_COLOR;

	private MultiplierRelaySpawner m_spawner_relay;

	private float transition_time = 0.5f;


	/// <summary>
	/// Valid only after Start has set s_meter. Tier indexes FILL_COLOR directly, so level n uses
	/// tier n-1.
	/// </summary>
	public static Color getFillColor(int tier)
	{
		return s_meter.FILL_COLOR[tier];
	}


	private void Start()
	{
		s_meter = this;
	}


	public void forceState(GameManager.MultiplierState state, bool trigger_sound)
	{
		// Only m_state changes and m_previous_state keeps its old value; passing true takes the
		// snap branch of the display.
		copyState(state, m_state);
		StartCoroutine(smoothTransitionDisplay(true));
		if(trigger_sound)
		{
			MasterAudio.PlaySoundAndForget("MultiMax2");
		}
	}


	public void transitionState(GameManager.MultiplierState state, bool rewinding)
	{
		// The current state becomes the previous one before the new state is applied, so the
		// display can animate from one to the other.
		copyState(m_state, m_previous_state);
		// A full level rolls over. At level 2 the step count is 3, so progress 3 becomes level 3
		// with progress 0. Level 6 never rolls over, and the passed-in state object itself is
		// changed.
		if(state.level < 6 && state.progress == getTotalStepsInMultiplierLevel(state.level))
		{
			state.progress = 0;
			state.level++;
		}
		copyState(state, m_state);
		StartCoroutine(smoothTransitionDisplay(rewinding));
	}


	private IEnumerator smoothTransitionDisplay(bool rewinding_a_hit)
	{
		// && binds tighter than ||, so this snaps when the previous state was the initial 0/0 or
		// when rewinding.
		if(m_previous_state.level == 0 && m_previous_state.progress == 0 || rewinding_a_hit)
		{
			if(m_spawner_relay == null)
			{
				// The spawner is looked up only here, so the level-up explosion further down
				// relies on this branch having run before.
				m_spawner_relay = FindObjectOfType<MultiplierRelaySpawner>();
			}
			float resolved_bar = (float)m_state.progress / (float)getTotalStepsInMultiplierLevel(m_state.level);
			setProgressBar(resolved_bar);
			setMultiplier(m_state.level);
			AchievementsManager.checkAchievementsOnMultiplier(m_state.level, GameManager.getInstance());
			activatePulseEffect(m_state.level);
		}
		else if(m_state.level == 1 && m_state.progress == 0)
		{
			// "lost" sound plays here
			if(m_previous_state.progress != 0 || m_previous_state.level > 1)
			{
				MasterAudio.PlaySoundAndForget("MultiplierLost");
			}
			setMultiplier(m_state.level);
			activatePulseEffect(m_state.level);
			// Drains the bar from the previous fraction to empty over transition_time in 0.016 s
			// steps, about 32 steps for 0.5 s.
			float bar_after = (float)(m_previous_state.progress) / (float)getTotalStepsInMultiplierLevel(m_previous_state.level);
			float time = transition_time;
			while(time > 0f)
			{
				time -= 0.016f;
				float resolved_bar = Mathf.Lerp(0f, bar_after, time / transition_time);
				setProgressBar(resolved_bar);
				yield return new WaitForSeconds(0.016f);
			}
			// progress is 0 in this branch, so this leaves the bar empty.
			setProgressBar(m_state.progress);
		}
		else if(m_previous_state.level < 6)
		{
			MasterAudio.PlaySoundAndForget("MultiplierFill");
			// Both fractions use the previous level's step count, so level 1 with progress 1
			// animates from 1/2 to exactly 2/2 before the new level shows.
			float bar_before = (float)m_previous_state.progress / (float)getTotalStepsInMultiplierLevel(m_previous_state.level);
			float bar_after = (float)(m_previous_state.progress + 1) / (float)getTotalStepsInMultiplierLevel(m_previous_state.level);
			float time = 0f;
			while(time < transition_time)
			{
				time += 0.016f;
				float resolved_bar = Mathf.Lerp(bar_before, bar_after, time / transition_time);
				setProgressBar(resolved_bar);
				yield return new WaitForSeconds(0.016f);
			}
			setProgressBar(bar_after);
			setMultiplier(m_state.level);
			if(m_state.level != m_previous_state.level)
			{
				m_hud_relay.m_multiplier_text_animator.SetTrigger("attention");
			}
			AchievementsManager.checkAchievementsOnMultiplier(m_state.level, GameManager.getInstance());
			activatePulseEffect(m_state.level);

			// Only a level-completing step reaches 1, and level 0, with a single step, is
			// excluded. The explosion prefab matches m_state.level, the level just reached. The
			// bar then drains back to 0 using the time left over from the fill loop.
			if(bar_after == 1f && getTotalStepsInMultiplierLevel(m_previous_state.level) > 1)
			{
				MasterAudio.PlaySoundAndForget("MultiMax2");
				GameObject prefab = getExplosionPrefab(m_state.level);
				if(prefab != null)
				{
					m_spawner_relay.createExplosion(prefab);
				}
				while(time > 0f)
				{
					time -= 0.016f;
					float resolved_bar = Mathf.Lerp(0f, 1f, time / transition_time);
					setProgressBar(resolved_bar);
					yield return new WaitForSeconds(0.016f);
				}
				setProgressBar(0f);
			}
		}
	}


	private void activatePulseEffect(int level)
	{
		// Only the 2x effect is checked, and when it is missing nothing changes. Otherwise all
		// effects are hidden and the one for levels 2 to 6 is shown, so level 1 shows none.
		if(m_2x_pulse_effect == null)
		{
			UnityEngine.Debug.LogError("No 2x pulse effect!");
			return;
		}
		m_2x_pulse_effect.SetActive(false);
		m_3x_pulse_effect.SetActive(false);
		m_4x_pulse_effect.SetActive(false);
		m_5x_pulse_effect.SetActive(false);
		m_6x_pulse_effect.SetActive(false);
		if(level == 2)
		{
			m_2x_pulse_effect.SetActive(true);
		}
		else if(level == 3)
		{
			m_3x_pulse_effect.SetActive(true);
		}
		else if(level == 4)
		{
			m_4x_pulse_effect.SetActive(true);
		}
		else if(level == 5)
		{
			m_5x_pulse_effect.SetActive(true);
		}
		else if(level == 6)
		{
			m_6x_pulse_effect.SetActive(true);
		}
	}


	private GameObject getExplosionPrefab(int level)
	{
		if(m_state.level == 2)
		{
			return m_2x_multiplier_effect;
		}
		else if(m_state.level == 3)
		{
			return m_3x_multiplier_effect;
		}
		else if(m_state.level == 4)
		{
			return m_4x_multiplier_effect;
		}
		else if(m_state.level == 5)
		{
			return m_5x_multiplier_effect;
		}
		else if(m_state.level == 6)
		{
			return m_6x_multiplier_effect;
		}
		return null;
	}


	private void setMultiplier(int multiplier)
	{
		m_multiplier_text.setLocalizedString(new LocalizationManager.LocalizedString("multiplier_number", multiplier.ToString()));

		// Out-of-range levels log an error and keep the previous colours.
		if(multiplier >= 1 && multiplier <= FILL_COLOR.Length)
		{
			m_fill_bar.color = FILL_COLOR[multiplier -1];
			m_circle.color = FILL_COLOR[multiplier - 1];
		}
		else
		{
		    Debug.LogError("Attempting to set FILL_COLOR to a nonexistent value: " + (multiplier - 1));
		}


	}


	private void setProgressBar(float bar_fraction)
	{
		// Level 6 is the cap and always shows a full bar.
		if(m_state.level == 6)
		{
			m_fill_bar.fillAmount = 1f;
		}
		else
		{
			m_fill_bar.fillAmount = bar_fraction;
		}
	}


	// level 1 has 2 steps, level 2 has 3 steps, etc
	private int getTotalStepsInMultiplierLevel(int multiplier_level)
	{
		return multiplier_level + 1;
	}


	private void copyState(GameManager.MultiplierState source, GameManager.MultiplierState target)
	{
		if(target == null)
		{
			target = new GameManager.MultiplierState();
		}
		if(source == null)
		{
			source = new GameManager.MultiplierState();
		}
		target.level = source.level;
		target.progress = source.progress;
	}
}
