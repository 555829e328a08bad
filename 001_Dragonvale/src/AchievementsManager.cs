/*
 * Tracks achievement progress for made shots, misses, multiplier levels, powerup use, paper point
 * totals, thrown objects and named one-off events. importData builds a fixed catalogue of
 * AchievementSpecification entries once and groups them by goal type in a static dictionary, and
 * gameplay code calls the static check and reset methods on each event. Those methods read and
 * write per-achievement progress through UserdataManager, and incrementAchievementProgress decides
 * when a count lands on its threshold. At that point logAchievement reports the achievement to
 * GameServiceManager and may queue a popup. Popups run one at a time: a static queue and an
 * in-progress flag feed a coroutine that shows the HUD popup, awards paper points and then starts
 * the next queued entry. importData must run before any other static method here, because the
 * dictionary and queue stay null until it does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dalrovik.Platform.Coroutines;

/// <summary>
/// Every field and method of this component is static, so all achievement state is shared by the
/// whole program rather than held per instance, and it outlives any one scene.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
	//=================================================================================
	//=================================================================================
	// PUBLIC ENUMERATORS
	//=================================================================================
	//=================================================================================
	public enum AchievementGoalType
	{
		/// <summary>
		/// The goal type picks both the check method that handles an entry and the number that
		/// completes it. ShotsMade and LifetimeShotsMade compare progress with hits, and
		/// ShotsMissed compares it with misses. The other types use progress as an unlocked flag
		/// that becomes 1.
		/// </summary>
		ShotsMade,
		/// <summary>
		/// Made shots are checked by the same method as ShotsMade, but a shot that fails this
		/// entry's extra conditions never resets it, so lifetime progress only grows.
		/// </summary>
		LifetimeShotsMade,
		ShotsMissed,
		Powerups,
		Multiplier,
		PaperPoints,
		/// <summary>
		/// Advanced only when gameplay calls directTriggerAchievement with the matching name; the
		/// first such call completes it.
		/// </summary>
		DirectTrigger,
		/// <summary>
		/// Compared with UserdataManager's running total of thrown objects. The catalogue built in
		/// populateAchievements defines no entry of this type, so its list is empty.
		/// </summary>
		ObjectsThrown,
	}

	//=================================================================================
	//=================================================================================
	// PUBLIC SUB-CLASSES
	//=================================================================================
	//=================================================================================
	public class AchievementSpecification
	{
		/// <summary>
		/// Key for stored progress. directTriggerAchievement matches on this name, so two
		/// DirectTrigger entries sharing a name would both advance on one call.
		/// </summary>
		public string achievement_name;
		public AchievementGoalType goal_type;
		public string icon;
		/// <summary>
		/// Read only by getAchievementIconName, which succeeds only when this names an existing
		/// throwable's throwable_name. Most entries leave it null.
		/// </summary>
		public string throwable_to_unlock;
		/// <summary>
		/// Either a throwable name compared with GameManager.BallName, or the special value
		/// "one_of_each", which instead requires every throwable to have at least hits made shots
		/// recorded.
		/// </summary>
		public string required_object;
		public string required_powerup;
		/// <summary>
		/// Must appear among the names in the ball's m_objects_hit list, gathered before it scored,
		/// for the shot to count.
		/// </summary>
		public string prerequisite_hit_object;
		/// <summary>
		/// Compared with GameManager.LastHitBasket; null or empty means any basket.
		/// </summary>
		public string required_basket;
		/// <summary>
		/// Minimum number of entries in the ball's m_objects_hit list. Zero, the default, disables
		/// this check.
		/// </summary>
		public int prerequisite_hit_count;
		/// <summary>
		/// Null or empty means the entry applies on every level; otherwise it must equal
		/// GameManager.Level exactly.
		/// </summary>
		public string required_level;
		/// <summary>
		/// Threshold whose meaning depends on goal type: consecutive made shots for ShotsMade,
		/// total made shots for LifetimeShotsMade, the paper point total for PaperPoints, thrown
		/// objects for ObjectsThrown, and per-throwable made shots when required_object is
		/// "one_of_each".
		/// </summary>
		public int hits;
		public int misses;
		/// <summary>
		/// Multiplier level that must be reported exactly; checkMultiplierAchievement uses
		/// equality, not at-least.
		/// </summary>
		public int multiplier;
		/// <summary>
		/// Suppresses only the popup; logAchievement still reports the achievement to the game
		/// service.
		/// </summary>
		public bool dont_show_toast;

		//=================================================================================
		// CONSTRUCTOR
		//=================================================================================
		public AchievementSpecification( string ach_name, AchievementGoalType type )
		{
			// Every field not set here keeps its default of null, 0 or false, and each check
			// treats those defaults as "no requirement". An entry therefore only has to set the
			// conditions it needs.
			this.achievement_name = ach_name;
			this.goal_type = type;
		}
	}

	//=================================================================================
	//=================================================================================
	// MEMBER DATA
	//=================================================================================
	//=================================================================================
	private static Dictionary<AchievementGoalType, List<AchievementSpecification>> s_achievements_by_type;
	/// <summary>
	/// Achievements waiting for a popup. Index 0 is the one currently on screen, and it stays in
	/// the list until its display coroutine finishes.
	/// </summary>
	private static List<AchievementSpecification> m_queued_achievements_to_display;
	/// <summary>
	/// Set when a display coroutine is started and cleared as it finishes, so that queueing more
	/// entries meanwhile only appends to the queue instead of starting a second coroutine.
	/// </summary>
	private static bool achievement_display_in_progress = false;
	private static bool showing_achievement = false;

	/// <summary>
	/// Finds the first throwable whose throwable_name equals this entry's throwable_to_unlock and
	/// returns that throwable's icon, not the entry's own icon field. When no throwable matches, it
	/// logs an error and returns string.Empty.
	/// </summary>
	public static string getAchievementIconName( AchievementSpecification achievement )
	{
		var throwableToUnlock = achievement.throwable_to_unlock;

		var throwables = GameInformation.getThrowables();
		for (int i = 0; i < throwables.Count; i++)
		{
			if ( throwables[i].throwable_name == throwableToUnlock )
			{
				string icon = throwables[i].icon;
				return icon;
			}
		}

		Debug.LogError("Icon not found for " + achievement.achievement_name );
		return string.Empty;
	}

	/// <summary>
	/// Returns false while any entry remains in the queue and true otherwise. The entry being shown
	/// is removed only after its popup hides, so true means nothing is pending or on screen.
	/// importData must have run, since the queue is created there.
	/// </summary>
	public static bool achievementQueueIsClear()
	{
		if ( m_queued_achievements_to_display.Count > 0 )
		{
			return false;
		}

		if( achievement_display_in_progress )
		{
			return true;
		}

		return true;
	}

	/// <summary>
	/// Guards importData so the catalogue is built only once per run.
	/// </summary>
	private static bool s_data_imported = false;
	/// <summary>
	/// Later calls do nothing. This also keeps populateAchievements from running twice, which would
	/// replace the dictionary and rebuild every specification object.
	/// </summary>
	public static void importData()
	{
		if( !s_data_imported )
		{		
			populateAchievements();
			m_queued_achievements_to_display = new List<AchievementSpecification>();
			s_data_imported = true;
		}
	}

	//=================================================================================
	//=================================================================================
	// STATIC PUBLIC METHODS
	//=================================================================================
	//=================================================================================
	public static void resetShotAchievementsOnMiss( GameManager game_manager )
	{
		// Breaks consecutive-hit streaks. Each ShotsMade entry that applies to the current level
		// (no required_level, or one equal to game_manager.Level) and is not yet complete goes
		// back to 0. A completed entry has progress >= hits, so a later miss cannot undo it.
		// Example: easy_streak at 30 of 50 on Easy drops to 0, while at 50 it is kept.
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.ShotsMade ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			var required_level = achievement_list[i].required_level;
			if( string.IsNullOrEmpty( required_level ) || required_level == game_manager.Level )
			{
				int progress = UserdataManager.getAchievementProgress( achievement_list[i].achievement_name );
				if( progress < achievement_list[i].hits )
				{
					resetAchievementProgress( achievement_list[i] );
				}
			}
		}
	}

	/// <summary>
	/// Counterpart of resetShotAchievementsOnMiss for miss streaks: a made shot clears unfinished
	/// ShotsMissed progress on the current level. With miss_shots (misses 5, Restroom), four misses
	/// followed by a hit leave 0, so the five misses must come in a row.
	/// </summary>
	public static void resetMissAchievementsOnShot( GameManager game_manager )
	{
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.ShotsMissed ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			var required_level = achievement_list[i].required_level;
			if( string.IsNullOrEmpty( required_level ) || required_level == game_manager.Level )
			{
				int progress = UserdataManager.getAchievementProgress( achievement_list[i].achievement_name );
				if( progress < achievement_list[i].misses )
				{
					resetAchievementProgress( achievement_list[i] );
				}
			}
		}
	}

	/// <summary>
	/// Runs every ObjectsThrown entry through checkObjectsThrownAchievement. The total comes from
	/// UserdataManager, so no count is passed in.
	/// </summary>
	public static void checkAchievementsOnObjectsThrown()
	{
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.ObjectsThrown ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			checkObjectsThrownAchievement( achievement_list[i] );
		}
	}

	/// <summary>
	/// The same paper_points value is checked against every PaperPoints entry, so one call can
	/// unlock several. Example: 12000 meets the 100 and 10000 thresholds but not 1000000.
	/// </summary>
	public static void checkAchievementsOnPaperPoints( int paper_points )
	{
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.PaperPoints ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			checkPaperPointsAchievement( achievement_list[i], paper_points );
		}
	}

	/// <summary>
	/// Advances each DirectTrigger entry whose name matches; an unknown name changes nothing.
	/// Progress has no cap here, so repeated calls keep counting up. Only the call that makes it 1
	/// reports the achievement and queues its popup.
	/// </summary>
	public static void directTriggerAchievement( string achievement_name )
	{
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.DirectTrigger ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			if( achievement_list[i].achievement_name == achievement_name )
			{
				incrementAchievementProgress( achievement_list[i] );
			}
		}
	}

	/// <summary>
	/// Unlike the shot checks, level filtering for multiplier entries happens inside
	/// checkMultiplierAchievement rather than in this loop.
	/// </summary>
	public static void checkAchievementsOnMultiplier( int multiplier_level, GameManager game_manager )
	{
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.Multiplier ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			checkMultiplierAchievement( achievement_list[i], multiplier_level, game_manager );
		}
	}

	/// <summary>
	/// The powerup name is forwarded to every Powerups entry; an entry whose required_powerup is
	/// empty accepts any name.
	/// </summary>
	public static void checkAchievementsOnPowerup( string powerup )
	{
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.Powerups ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			checkPowerupsAchievement( achievement_list[i], powerup );
		}
	}

	/// <summary>
	/// Counts a miss toward each ShotsMissed entry that applies to the current level. Pairing this
	/// with resetShotAchievementsOnMiss on a miss, and the reverse pair on a hit, keeps both kinds
	/// of streak consecutive.
	/// </summary>
	public static void checkAchievementsOnMiss( GameManager game_manager )
	{
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.ShotsMissed ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			var required_level = achievement_list[i].required_level;
			if( string.IsNullOrEmpty( required_level ) || required_level == game_manager.Level )
			{
				checkMissesAchievement( game_manager, achievement_list[i] );
			}
		}
	}

	/// <summary>
	/// Runs ShotsMade entries first, then LifetimeShotsMade entries, through the same
	/// checkShotsMadeAchievement. That method's goal_type branch decides whether a shot that fails
	/// the conditions resets progress (streaks) or is simply ignored (lifetime).
	/// </summary>
	public static void checkAchievementsOnHit( GameManager game_manager, BallBehavior ball )
	{
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.ShotsMade ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			var required_level = achievement_list[i].required_level;
			if( string.IsNullOrEmpty( required_level ) || required_level == game_manager.Level )
			{
				checkShotsMadeAchievement( game_manager, ball, achievement_list[i] );
			}
		}

		List<AchievementSpecification> achievement_list2 = s_achievements_by_type[ AchievementGoalType.LifetimeShotsMade ];
		for( int i = 0; i < achievement_list2.Count; i++ )
		{
			var required_level = achievement_list2[i].required_level;
			if( string.IsNullOrEmpty( required_level ) || required_level == game_manager.Level )
			{
				checkShotsMadeAchievement( game_manager, ball, achievement_list2[i] );
			}
		}
	}

	/// <summary>
	/// Re-reports to GameServiceManager every achievement whose stored progress already meets its
	/// threshold, without queueing any popup. Per type, the threshold is hits for ShotsMade and
	/// LifetimeShotsMade, misses for ShotsMissed, and 1 for the flag-style types. Because it uses
	/// at-least comparisons, entries whose progress has gone past the threshold, such as repeated
	/// direct triggers at 3, are still reported.
	/// </summary>
	public static void checkAllAchievementsForGameServiceSync()
	{
		List<AchievementSpecification> achievement_list = s_achievements_by_type[ AchievementGoalType.ShotsMade ];
		for( int i = 0; i < achievement_list.Count; i++ )
		{
			string achievement_name = achievement_list[i].achievement_name;
			AchievementSpecification val = achievement_list[i];
			int progress = UserdataManager.getAchievementProgress( achievement_name );
			// Example: totalshots_100 with stored progress 140 passes 140 >= 100 and is reported
			// again.
			if( progress >= val.hits )
			{
				GameServiceManager.reportAchievement( achievement_list[i] );
			}
		}

		List<AchievementSpecification> achievement_list2 = s_achievements_by_type[ AchievementGoalType.DirectTrigger ];
		for( int i = 0; i < achievement_list2.Count; i++ )
		{
			string achievement_name = achievement_list2[i].achievement_name;
			int progress = UserdataManager.getAchievementProgress( achievement_name );
			// DirectTrigger progress can exceed 1 after repeated triggers, so at-least is used
			// rather than equality.
			if( progress >= 1 )
			{
				GameServiceManager.reportAchievement( achievement_list2[i] );
			}
		}

		List<AchievementSpecification> achievement_list3 = s_achievements_by_type[ AchievementGoalType.LifetimeShotsMade ];
		for( int i = 0; i < achievement_list3.Count; i++ )
		{
			string achievement_name = achievement_list3[i].achievement_name;
			AchievementSpecification val = achievement_list3[i];
			int progress = UserdataManager.getAchievementProgress( achievement_name );
			if( progress >= val.hits )
			{
				GameServiceManager.reportAchievement( achievement_list3[i] );
			}
		}

		List<AchievementSpecification> achievement_list4 = s_achievements_by_type[ AchievementGoalType.Multiplier ];
		for( int i = 0; i < achievement_list4.Count; i++ )
		{
			string achievement_name = achievement_list4[i].achievement_name;
			int progress = UserdataManager.getAchievementProgress( achievement_name );
			if( progress >= 1 )
			{
				GameServiceManager.reportAchievement( achievement_list4[i] );
			}
		}

		List<AchievementSpecification> achievement_list5 = s_achievements_by_type[ AchievementGoalType.ObjectsThrown ];
		for( int i = 0; i < achievement_list5.Count; i++ )
		{
			string achievement_name = achievement_list5[i].achievement_name;
			int progress = UserdataManager.getAchievementProgress( achievement_name );
			if( progress >= 1 )
			{
				GameServiceManager.reportAchievement( achievement_list5[i] );
			}
		}

		List<AchievementSpecification> achievement_list6 = s_achievements_by_type[ AchievementGoalType.PaperPoints ];
		for( int i = 0; i < achievement_list6.Count; i++ )
		{
			string achievement_name = achievement_list6[i].achievement_name;
			int progress = UserdataManager.getAchievementProgress( achievement_name );
			if( progress >= 1 )
			{
				GameServiceManager.reportAchievement( achievement_list6[i] );
			}
		}

		List<AchievementSpecification> achievement_list7 = s_achievements_by_type[ AchievementGoalType.Powerups ];
		for( int i = 0; i < achievement_list7.Count; i++ )
		{
			string achievement_name = achievement_list7[i].achievement_name;
			int progress = UserdataManager.getAchievementProgress( achievement_name );
			if( progress >= 1 )
			{
				GameServiceManager.reportAchievement( achievement_list7[i] );
			}
		}

		List<AchievementSpecification> achievement_list8 = s_achievements_by_type[ AchievementGoalType.ShotsMissed ];
		for( int i = 0; i < achievement_list8.Count; i++ )
		{
			string achievement_name = achievement_list8[i].achievement_name;
			AchievementSpecification val = achievement_list8[i];
			int progress = UserdataManager.getAchievementProgress( achievement_name );
			// Miss entries compare with misses rather than hits; for miss_shots a stored 5 or more
			// is reported.
			if( progress >= val.misses )
			{
				GameServiceManager.reportAchievement( achievement_list8[i] );
			}
		}
	}

	/// <summary>
	/// Appending before activating matters: the display coroutine reads index 0. If a popup is
	/// already running, the new entry just waits in the list until the chain reaches it.
	/// </summary>
	private static void queueAchievementForDisplay( AchievementSpecification achievement )
	{
		// Add to queue
		m_queued_achievements_to_display.Add( achievement );
		activateAchievementDisplay();
	}

	private static void activateAchievementDisplay()
	{
		// The flag makes this a no-op while a popup is running. The unlock sound therefore plays
		// once at the start of each popup, including chained ones, and not once per queued entry.
		if ( !achievement_display_in_progress )
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget( "AchievementUnlock" );
			// Set before the coroutine is added, so the coroutine's own chaining and any
			// re-entrant queueing see a running display and do not start a second one.
			achievement_display_in_progress = true;
			CoroutineManager.AddCoroutine( executeAchievementDisplay() );
		}
	}

	/// <summary>
	/// Shows the entry at index 0 and waits; after the first wait it awards paper points, then
	/// waits again, hides the popup and waits once more before dequeuing. The three waits add up to
	/// 0.5 + 2.5 + 0.5 = 3.5 per entry. Without a HUD, it logs an error but still dequeues, so the
	/// queue drains rather than stalling.
	/// </summary>
	private static IEnumerator executeAchievementDisplay()
	{
		// Looked up on each run rather than cached, because the HUD object can differ between
		// scenes.
		var hud = GameObject.FindObjectOfType<HUDRelay>();
		if (hud != null)
		{
			hud.showAchievementPopup(m_queued_achievements_to_display[0]);
			yield return new TimeRoutine(0.5f);

			// Reward per achievement comes from a remotely configured integer attribute. Zero or a
			// negative value skips the award entirely.
			var achievement_reward = SwrveManager.getResourceAttributeInt("achievement_info", "pp_per_achievement" );
			
			if( achievement_reward > 0 )
			{
				var game_manager = GameObject.FindObjectOfType<GameManager>();
				// The award is anchored on the HUD's achievements icon object, so the points
				// appear to come from the popup.
				game_manager.awardMissionPaperPoints( hud.m_achievements_icon.gameObject, achievement_reward );
			}

			yield return new TimeRoutine(2.5f);
			hud.hideAchievementPopup();
			yield return new TimeRoutine(0.5f);
		}
		else
		{
			Debug.LogError("No HUD found for achievement display");
		}
		// Cleared before the chaining call below. activateAchievementDisplay checks this flag, so
		// leaving it set would stop the next queued popup from ever starting.
		achievement_display_in_progress = false;
		
		// This achievement has been shown.  Take it out of the queue.
		m_queued_achievements_to_display.RemoveAt(0);

		// See if another achievement is queued.  If so kick it off
		if ( m_queued_achievements_to_display.Count > 0 )
		{
			// Starts the next popup through the same path as a fresh queue, which also replays the
			// unlock sound for it.
			activateAchievementDisplay();
		}
	}

	/// <summary>
	/// ObjectsThrown entries use progress as a 0/1 flag: once set, the check stops early. Otherwise
	/// the lifetime thrown total is compared with hits, so crossing the threshold on any call
	/// unlocks the entry.
	/// </summary>
	private static void checkObjectsThrownAchievement( AchievementSpecification achievement )
	{
		string achievement_name = achievement.achievement_name;

		// If achievement is already unlocked, bail
		int progress = UserdataManager.getAchievementProgress( achievement_name );
		if( progress >= 1 )
		{
			return;
		}

		int total_objects_thrown = UserdataManager.getTotalObjectsThrown();
		if( total_objects_thrown >= achievement.hits )
		{
			incrementAchievementProgress( achievement );
		}
	}

	/// <summary>
	/// Flag-style like the thrown-objects check. Example: hits 10000 with paper_points 9999 does
	/// nothing, and 10000 or more sets progress to 1 and unlocks.
	/// </summary>
	private static void checkPaperPointsAchievement( AchievementSpecification achievement, int paper_points )
	{
		string achievement_name = achievement.achievement_name;

		// If achievement is already unlocked, bail
		int progress = UserdataManager.getAchievementProgress( achievement_name );
		if( progress >= 1 )
		{
			return;
		}

		if( achievement.hits <= paper_points )
		{
			incrementAchievementProgress( achievement );
		}
	}

	/// <summary>
	/// Requires the reported level to equal multiplier exactly, plus a matching required_level.
	/// Example: easy_reach_x6 unlocks when multiplier_level is 6 while game_manager.Level is
	/// "Easy", and not on any other level.
	/// </summary>
	private static void checkMultiplierAchievement( AchievementSpecification achievement, int multiplier_level, GameManager game_manager )
	{
		string achievement_name = achievement.achievement_name;

		// If achievement is already unlocked, bail
		int progress = UserdataManager.getAchievementProgress( achievement_name );
		if( progress >= 1 )
		{
			return;
		}

		if( achievement.multiplier == multiplier_level )
		{
			var required_level = achievement.required_level;
			if( string.IsNullOrEmpty( required_level ) || required_level == game_manager.Level )
			{
				incrementAchievementProgress( achievement );
			}
		}
	}

	/// <summary>
	/// An empty or null required_powerup accepts any powerup name; otherwise the names must match
	/// exactly.
	/// </summary>
	private static void checkPowerupsAchievement( AchievementSpecification achievement, string purchased_powerup )
	{
		string achievement_name = achievement.achievement_name;

		// If achievement is already unlocked, bail
		int progress = UserdataManager.getAchievementProgress( achievement_name );
		if( progress >= 1 )
		{
			return;
		}

		if( string.IsNullOrEmpty( achievement.required_powerup ) || achievement.required_powerup == purchased_powerup )
		{
			incrementAchievementProgress( achievement );
		}
	}

	/// <summary>
	/// Returns once stored progress has reached misses, so a completed entry is never logged again.
	/// Otherwise it adds one miss, and the increment that lands exactly on misses unlocks it.
	/// Example: 4 of 5 becomes 5 and is logged.
	/// </summary>
	private static void checkMissesAchievement( GameManager game_manager, AchievementSpecification achievement )
	{
		string achievement_name = achievement.achievement_name;

		// If achievement is already unlocked, bail
		int progress = UserdataManager.getAchievementProgress( achievement_name );
		if( progress >= achievement.misses )
		{
			return;
		}
		incrementAchievementProgress( achievement );
	}

	/// <summary>
	/// All three conditions are evaluated in full, without stopping at the first failure, and only
	/// then is the completion check made. A met shot adds one. An unmet shot clears an unfinished
	/// ShotsMade streak and leaves a LifetimeShotsMade count untouched. Example: hot_coffee at 3 of
	/// 5 on Cubicle resets to 0 when a burning ball lands in any basket other than mug_basket.
	/// </summary>
	private static void checkShotsMadeAchievement( GameManager game_manager, BallBehavior ball, AchievementSpecification achievement )
	{
		string achievement_name = achievement.achievement_name;

		//----------------------------------------------------------
		// CHECK IF ACHIEVEMENT HAS BEEN MET
		//----------------------------------------------------------
		bool achievement_met = true;

		// Check if the achievement has a required object
		if( !checkRequiredObject( game_manager, achievement ) )
		{
			achievement_met = false;
		}

		// Check if the achievement has a required basket
		if( !checkRequiredBasket( game_manager, achievement ) )
		{
			achievement_met = false;
		}

		// Check if the achievement has a prerequisite hit object
		if( !checkPrerequisiteHits( game_manager, ball, achievement ) )
		{
			achievement_met = false;
		}

		//----------------------------------------------------------
		// PROCESS PROGRESS
		//----------------------------------------------------------

		// If achievement is already unlocked, bail
		int progress = UserdataManager.getAchievementProgress( achievement_name );
		// Completed entries are left alone in both directions: a met shot cannot push them past
		// their threshold here, and an unmet shot cannot reset them.
		if( progress >= achievement.hits )
		{
			return;
		}

		// Take appropriate action
		if ( achievement_met )
		{
			incrementAchievementProgress( achievement );
		}
		else if( achievement.goal_type == AchievementGoalType.ShotsMade )
		{
			// Stored progress is read again by name. At this point it is below hits, since the
			// early return above excludes completed entries, so the streak is cleared.
			int context_progress = UserdataManager.getAchievementProgress( achievement.achievement_name );
			if( context_progress < achievement.hits )
			{
				resetAchievementProgress( achievement );
			}
		}
	}

	/// <summary>
	/// Reads, adds one and stores, then unlocks only when the new value equals the type's
	/// threshold. Logging therefore happens once, on the exact step that reaches it. Example:
	/// paperball_pro goes 499 to 500 and is logged, while a later step to 501 is not.
	/// </summary>
	private static void incrementAchievementProgress( AchievementSpecification achievement )
	{
		int progress = UserdataManager.getAchievementProgress( achievement );

		// Increment it
		progress++;
		UserdataManager.setAchievementProgress( achievement, progress );

		// Streak and lifetime shot entries complete at hits, miss entries at misses, and every
		// other type at 1.
		if( achievement.goal_type == AchievementGoalType.ShotsMade )
		{
			if( progress == achievement.hits )
			{
				logAchievement( achievement );
			}
		}
		else if( achievement.goal_type == AchievementGoalType.LifetimeShotsMade )
		{
			if( progress == achievement.hits )
			{
				logAchievement( achievement );
			}
		}
		else if( achievement.goal_type == AchievementGoalType.ShotsMissed )
		{
			if( progress == achievement.misses )
			{
				logAchievement( achievement );
			}
		}
		else if( achievement.goal_type == AchievementGoalType.Powerups )
		{
			if( progress == 1 )
			{
				logAchievement( achievement );
			}
		}
		else if( achievement.goal_type == AchievementGoalType.Multiplier )
		{
			if( progress == 1 )
			{
				logAchievement( achievement );
			}
		}
		else if( achievement.goal_type == AchievementGoalType.PaperPoints )
		{
			if( progress == 1 )
			{
				logAchievement( achievement );
			}
		}
		else if( achievement.goal_type == AchievementGoalType.DirectTrigger )
		{
			if( progress == 1 )
			{
				logAchievement( achievement );
			}
		}
		else if( achievement.goal_type == AchievementGoalType.ObjectsThrown )
		{
			if( progress == 1 )
			{
				logAchievement( achievement );
			}
		}
	}

	/// <summary>
	/// Only the stored count changes; a completed achievement already reported to the game service
	/// is not withdrawn.
	/// </summary>
	private static void resetAchievementProgress( AchievementSpecification achievement )
	{
		// Clear Progress
		UserdataManager.setAchievementProgress( achievement, 0 );
	}

	/// <summary>
	/// The game service report always happens, and the popup is queued unless dont_show_toast is
	/// set. debugTriggerAllAchievements calls this directly, bypassing stored progress.
	/// </summary>
	private static void logAchievement( AchievementSpecification achievement )
	{
		GameServiceManager.reportAchievement( achievement );

		if( !achievement.dont_show_toast )
		{
			queueAchievementForDisplay( achievement );
		}
	}

	/// <summary>
	/// Passes when no object is required. Otherwise the thrown ball must have exactly the required
	/// name, unless the requirement is "one_of_each".
	/// </summary>
	private static bool checkRequiredObject( GameManager game_manager, AchievementSpecification achievement )
	{
		if( !string.IsNullOrEmpty( achievement.required_object ) )
		{
			string ball_name = game_manager.BallName;

			// Ignores the current ball and checks every throwable's made-shot count against hits;
			// the first one below it fails the check. Example: with hits 1, a single throwable
			// with 0 made shots keeps one_of_each locked. An empty throwable list passes.
			if( achievement.required_object == "one_of_each" )
			{
				var throwables = GameInformation.getThrowables();
				bool achievement_met = true;
				for( int i = 0; i < throwables.Count; i++ )
				{
					int num_objects_thrown = UserdataManager.getShotsMadeByObject( throwables[i].throwable_name );
					if( num_objects_thrown < achievement.hits )
					{
						achievement_met = false;
						break;
					}
				}
				return achievement_met;
			}
			else if( achievement.required_object != ball_name )
			{
				return false;
			}
			
		}
		return true;
	}

	/// <summary>
	/// Passes when no basket is required; otherwise the last basket the game manager recorded must
	/// match by name.
	/// </summary>
	private static bool checkRequiredBasket( GameManager game_manager, AchievementSpecification achievement )
	{
		if( !string.IsNullOrEmpty( achievement.required_basket ) )
		{
			string last_basket = game_manager.LastHitBasket;

			if( achievement.required_basket != last_basket )
			{
				return false;
			}
		}
		return true;
	}

	private static bool checkPrerequisiteHits( GameManager game_manager, BallBehavior ball, AchievementSpecification achievement )
	{
		// The ball must be a PT2Ball at run time; the cast through object compiles for any type,
		// but at run time it throws InvalidCastException for anything else.
		PT2Ball p = (PT2Ball)(object)ball;
		List<string> walls_hit = p.m_objects_hit;

		// If there are prerequisite hits required
		if( achievement.prerequisite_hit_count > 0 )
		{
			if( walls_hit.Count < achievement.prerequisite_hit_count )
			{
				return false;
			}
		}

		// Check if the achievement has a prerequisite object hit
		if( !string.IsNullOrEmpty( achievement.prerequisite_hit_object ) )
		{
			for( int i = 0; i < walls_hit.Count; i++ )
			{
				if( walls_hit[i] == achievement.prerequisite_hit_object )
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Builds every specification in one flat list, then groups them by goal type, keeping the
	/// build order within each group. Changing an entry's goal_type moves it to another group's
	/// checks and thresholds.
	/// </summary>
	private static void populateAchievements()
	{
		List<AchievementSpecification> all_achievements = new List<AchievementSpecification>();
		s_achievements_by_type = new Dictionary<AchievementGoalType, List<AchievementSpecification>>();

		//==================================================================
		// FIRST SHOT ACHIEVMENT
		//==================================================================
		AchievementSpecification ach_firstshot = new AchievementSpecification( "firstshot", AchievementGoalType.LifetimeShotsMade );
		// A LifetimeShotsMade entry at 1, so the very first made shot unlocks it. dont_show_toast
		// makes it report silently.
		ach_firstshot.hits = 1;
		ach_firstshot.icon = "Chips_PaperBall_Green";
		ach_firstshot.dont_show_toast = true;
		all_achievements.Add( ach_firstshot );

		//==================================================================
		// USE POWERUP ACHIEVMENT
		//==================================================================
		AchievementSpecification ach_use_powerup = new AchievementSpecification( "use_powerup", AchievementGoalType.Powerups );
		// Empty means any powerup qualifies, so the first use of any powerup unlocks it.
		ach_use_powerup.required_powerup = string.Empty;
		ach_use_powerup.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_use_powerup );

		//==================================================================
		// ONE OF EACH ACHIEVMENT
		//==================================================================
		AchievementSpecification ach_one_of_each = new AchievementSpecification( "one_of_each", AchievementGoalType.LifetimeShotsMade );
		// The special required_object makes checkRequiredObject demand one made shot with every
		// throwable, checked on each made shot until it is complete.
		ach_one_of_each.required_object = "one_of_each";
		ach_one_of_each.hits = 1;
		ach_one_of_each.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_one_of_each );

		//==================================================================
		// MISS SHOTS ACHIEVMENT
		//==================================================================
		AchievementSpecification ach_miss_shots = new AchievementSpecification( "miss_shots", AchievementGoalType.ShotsMissed );
		// Needs 5 misses in a row on Restroom. Any made shot on that level clears the count
		// through resetMissAchievementsOnShot.
		ach_miss_shots.misses = 5;
		ach_miss_shots.required_level = "Restroom";
		ach_miss_shots.icon = "Deodorant";
		// Used only by getAchievementIconName to find the icon of the throwable named here.
		ach_miss_shots.throwable_to_unlock = "tomato";
		all_achievements.Add( ach_miss_shots );

		//==================================================================
		// TOTAL SHOTS ACHEIVMENTS
		//==================================================================
		AchievementSpecification ach_totalshots_100 = new AchievementSpecification( "totalshots_100", AchievementGoalType.LifetimeShotsMade );
		ach_totalshots_100.hits = 100;
		ach_totalshots_100.icon = "Skittles_Blue";
		all_achievements.Add( ach_totalshots_100 );

		AchievementSpecification ach_totalshots_10000 = new AchievementSpecification( "totalshots_10000", AchievementGoalType.LifetimeShotsMade );
		// 1000 * 10 = 10000 lifetime made shots.
		ach_totalshots_10000.hits = 1000 * 10;
		ach_totalshots_10000.icon = "Chips_PaperBall_Green";
		all_achievements.Add( ach_totalshots_10000 );

		AchievementSpecification ach_totalshots_1000000 = new AchievementSpecification( "totalshots_1000000", AchievementGoalType.LifetimeShotsMade );
		// 1000 * 1000 = 1000000 lifetime made shots.
		ach_totalshots_1000000.hits = 1000 * 1000;
		ach_totalshots_1000000.icon = "Skittles_Blue";
		all_achievements.Add( ach_totalshots_1000000 );

		//==================================================================
		// PAPER POINT ACHEIVMENTS
		//==================================================================
		AchievementSpecification ach_paperpoints_100 = new AchievementSpecification( "paperpoints_100", AchievementGoalType.PaperPoints );
		// For PaperPoints entries, hits is the paper point total the caller must report, not a
		// number of shots.
		ach_paperpoints_100.hits = 100;
		ach_paperpoints_100.icon = "Chips_PaperBall_Green";
		all_achievements.Add( ach_paperpoints_100 );

		AchievementSpecification ach_paperpoints_10000 = new AchievementSpecification( "paperpoints_10000", AchievementGoalType.PaperPoints );
		ach_paperpoints_10000.hits = 1000 * 10;
		ach_paperpoints_10000.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_paperpoints_10000 );

		AchievementSpecification ach_paperpoints_1000000 = new AchievementSpecification( "paperpoints_1000000", AchievementGoalType.PaperPoints );
		ach_paperpoints_1000000.hits = 1000 * 1000;
		ach_paperpoints_1000000.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_paperpoints_1000000 );

		//==================================================================
		// THROWN ITEM ACHEIVMENTS
		//==================================================================
		AchievementSpecification ach_paperball_pro = new AchievementSpecification( "paperball_pro", AchievementGoalType.LifetimeShotsMade );
		// Lifetime made shots with paper_ball only. Shots with other throwables are skipped rather
		// than resetting the count.
		ach_paperball_pro.hits = 500;
		ach_paperball_pro.required_object = "paper_ball";
		ach_paperball_pro.icon = "Chips_PaperBall_Green";
		all_achievements.Add( ach_paperball_pro );

		AchievementSpecification ach_crushedcan_pro = new AchievementSpecification( "crushedcan_pro", AchievementGoalType.LifetimeShotsMade );
		ach_crushedcan_pro.hits = 250;
		ach_crushedcan_pro.required_object = "crushedcola";
		ach_crushedcan_pro.icon = "Soda_Crushed_Green";
		all_achievements.Add( ach_crushedcan_pro );

		AchievementSpecification ach_banana_pro = new AchievementSpecification( "banana_pro", AchievementGoalType.LifetimeShotsMade );
		ach_banana_pro.hits = 250;
		ach_banana_pro.required_object = "banana";
		ach_banana_pro.icon = "BananaJuice_Blue";
		all_achievements.Add( ach_banana_pro );

		AchievementSpecification ach_football_pro = new AchievementSpecification( "football_pro", AchievementGoalType.LifetimeShotsMade );
		ach_football_pro.hits = 250;
		ach_football_pro.required_object = "football";
		ach_football_pro.icon = "Football_Red";
		all_achievements.Add( ach_football_pro );

		AchievementSpecification ach_tomato_pro = new AchievementSpecification( "tomato_pro", AchievementGoalType.LifetimeShotsMade );
		ach_tomato_pro.hits = 100;
		ach_tomato_pro.required_object = "tomato";
		ach_tomato_pro.icon = "TomatoJuice_Red";
		all_achievements.Add( ach_tomato_pro );

		AchievementSpecification ach_stapler_pro = new AchievementSpecification( "stapler_pro", AchievementGoalType.LifetimeShotsMade );
		ach_stapler_pro.hits = 250;
		ach_stapler_pro.required_object = "stapler";
		ach_stapler_pro.icon = "Staples_Red";
		all_achievements.Add( ach_stapler_pro );

		AchievementSpecification ach_watermelon_pro = new AchievementSpecification( "watermelon_pro", AchievementGoalType.LifetimeShotsMade );
		ach_watermelon_pro.hits = 100;
		ach_watermelon_pro.required_object = "watermelon";
		ach_watermelon_pro.icon = "WatermelonGum_Red";
		all_achievements.Add( ach_watermelon_pro );

		AchievementSpecification ach_frisbee_pro = new AchievementSpecification( "frisbee_pro", AchievementGoalType.LifetimeShotsMade );
		ach_frisbee_pro.hits = 100;
		ach_frisbee_pro.required_object = "frisbee";
		ach_frisbee_pro.icon = "Frisbee_Red";
		all_achievements.Add( ach_frisbee_pro );

		AchievementSpecification ach_cola_pro = new AchievementSpecification( "cola_pro", AchievementGoalType.LifetimeShotsMade );
		ach_cola_pro.hits = 250;
		ach_cola_pro.required_object = "cola";
		ach_cola_pro.icon = "Soda_Red";
		all_achievements.Add( ach_cola_pro );

		AchievementSpecification ach_bouncy_ball_pro = new AchievementSpecification( "bouncy_ball_pro", AchievementGoalType.LifetimeShotsMade );
		ach_bouncy_ball_pro.hits = 100;
		ach_bouncy_ball_pro.required_object = "bouncy_ball";
		ach_bouncy_ball_pro.icon = "BouncyBalls_Green";
		all_achievements.Add( ach_bouncy_ball_pro );

		AchievementSpecification ach_ragdoll_pro = new AchievementSpecification( "ragdoll_pro", AchievementGoalType.LifetimeShotsMade );
		ach_ragdoll_pro.hits = 250;
		ach_ragdoll_pro.required_object = "ragdoll";
		ach_ragdoll_pro.icon = "FattyRagdoll_Red";
		all_achievements.Add( ach_ragdoll_pro );

		AchievementSpecification ach_burning_ball_pro = new AchievementSpecification( "burning_ball_pro", AchievementGoalType.LifetimeShotsMade );
		ach_burning_ball_pro.hits = 500;
		ach_burning_ball_pro.required_object = "burning_ball";
		ach_burning_ball_pro.icon = "Chips_FlamingPaperBall_Blue";
		all_achievements.Add( ach_burning_ball_pro );

		AchievementSpecification ach_grenade_pro = new AchievementSpecification( "grenade_pro", AchievementGoalType.LifetimeShotsMade );
		ach_grenade_pro.hits = 250;
		ach_grenade_pro.required_object = "grenade";
		ach_grenade_pro.icon = "Bandaids_Blue";
		all_achievements.Add( ach_grenade_pro );

		AchievementSpecification ach_eight_ball_pro = new AchievementSpecification( "eight_ball_pro", AchievementGoalType.LifetimeShotsMade );
		ach_eight_ball_pro.hits = 800;
		ach_eight_ball_pro.required_object = "eight_ball";
		ach_eight_ball_pro.icon = "8BallCandy_Red";
		all_achievements.Add( ach_eight_ball_pro );

		//==================================================================
		// EASY LEVEL ACHIEVMENTS
		//==================================================================
		AchievementSpecification ach_easy_reach_x6 = new AchievementSpecification( "easy_reach_x6", AchievementGoalType.Multiplier );
		// Multiplier entries need both the exact multiplier and the named level.
		ach_easy_reach_x6.multiplier = 6;
		ach_easy_reach_x6.required_level = "Easy";
		ach_easy_reach_x6.icon = "Multiplier_X6";
		all_achievements.Add( ach_easy_reach_x6 );

		AchievementSpecification ach_easy_streak = new AchievementSpecification( "easy_streak", AchievementGoalType.ShotsMade );
		// A ShotsMade streak: 50 made shots on Easy, with any Easy miss or failed condition
		// resetting it.
		ach_easy_streak.hits = 50;
		ach_easy_streak.required_level = "Easy";
		ach_easy_streak.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_easy_streak );

		// No threshold fields are set; directTriggerAchievement("destroyed_chair") alone completes
		// it.
		AchievementSpecification ach_destroyed_chair = new AchievementSpecification( "destroyed_chair", AchievementGoalType.DirectTrigger );
		ach_destroyed_chair.icon = "Bandaids_Blue";
		all_achievements.Add( ach_destroyed_chair );

		AchievementSpecification ach_bounce = new AchievementSpecification( "bounce", AchievementGoalType.ShotsMade );
		// hits 1 with a prerequisite object: one made shot on Easy whose hit list includes "Floor"
		// unlocks it. Any other Easy shot, which fails the condition, resets its 0 progress to 0.
		ach_bounce.hits = 1;
		ach_bounce.prerequisite_hit_object = "Floor";
		ach_bounce.required_level = "Easy";
		ach_bounce.icon = "BouncyBalls_Green";
		ach_bounce.throwable_to_unlock = "rubberband_ball";
		all_achievements.Add( ach_bounce );

		//==================================================================
		// MEDIUM LEVEL ACHIEVMENTS
		//==================================================================
		AchievementSpecification ach_medium_reach_x6 = new AchievementSpecification( "medium_reach_x6", AchievementGoalType.Multiplier );
		ach_medium_reach_x6.multiplier = 6;
		ach_medium_reach_x6.required_level = "Medium";
		ach_medium_reach_x6.icon = "Multiplier_X6";
		all_achievements.Add( ach_medium_reach_x6 );

		AchievementSpecification ach_medium_streak = new AchievementSpecification( "medium_streak", AchievementGoalType.ShotsMade );
		ach_medium_streak.hits = 40;
		ach_medium_streak.required_level = "Medium";
		ach_medium_streak.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_medium_streak );

		AchievementSpecification ach_overclocked_cpu = new AchievementSpecification( "overclocked_cpu", AchievementGoalType.DirectTrigger );
		ach_overclocked_cpu.icon = "Chips_FlamingPaperBall_Blue";
		all_achievements.Add( ach_overclocked_cpu );

		AchievementSpecification ach_file_this = new AchievementSpecification( "file_this", AchievementGoalType.DirectTrigger );
		ach_file_this.icon = "Bandaids_Blue";
		all_achievements.Add( ach_file_this );

		//==================================================================
		// HARD LEVEL ACHIEVMENTS
		//==================================================================
		AchievementSpecification ach_hard_reach_x6 = new AchievementSpecification( "hard_reach_x6", AchievementGoalType.Multiplier );
		ach_hard_reach_x6.multiplier = 6;
		ach_hard_reach_x6.required_level = "Hard";
		ach_hard_reach_x6.icon = "Multiplier_X6";
		all_achievements.Add( ach_hard_reach_x6 );

		AchievementSpecification ach_hard_streak = new AchievementSpecification( "hard_streak", AchievementGoalType.ShotsMade );
		ach_hard_streak.hits = 30;
		ach_hard_streak.required_level = "Hard";
		ach_hard_streak.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_hard_streak );

		AchievementSpecification ach_watercooler = new AchievementSpecification( "watercooler", AchievementGoalType.DirectTrigger );
		ach_watercooler.icon = "Bandaids_Blue";
		all_achievements.Add( ach_watercooler );

		AchievementSpecification ach_desk_bounce = new AchievementSpecification( "desk_bounce", AchievementGoalType.ShotsMade );
		ach_desk_bounce.hits = 1;
		ach_desk_bounce.prerequisite_hit_object = "left_rear_desk";
		ach_desk_bounce.required_level = "Hard";
		ach_desk_bounce.icon = "BouncyBalls_Green";
		all_achievements.Add( ach_desk_bounce );

		AchievementSpecification ach_multibounce = new AchievementSpecification( "multibounce", AchievementGoalType.ShotsMade );
		// Needs at least 3 entries in the ball's hit list, a bouncy_ball and the Hard level, all
		// on one shot.
		ach_multibounce.prerequisite_hit_count = 3;
		ach_multibounce.hits = 1;
		ach_multibounce.required_object = "bouncy_ball";
		ach_multibounce.required_level = "Hard";
		ach_multibounce.icon = "BouncyBalls_Green";
		all_achievements.Add( ach_multibounce );

		//==================================================================
		// CUBICLE ACHEIVMENTS
		//==================================================================
		AchievementSpecification ach_cubicle_reach_x6 = new AchievementSpecification( "cubicle_reach_x6", AchievementGoalType.Multiplier );
		ach_cubicle_reach_x6.multiplier = 6;
		ach_cubicle_reach_x6.required_level = "Cubicle";
		ach_cubicle_reach_x6.icon = "Multiplier_X6";
		all_achievements.Add( ach_cubicle_reach_x6 );

		AchievementSpecification ach_cubicle_streak = new AchievementSpecification( "cubicle_streak", AchievementGoalType.ShotsMade );
		ach_cubicle_streak.hits = 50;
		ach_cubicle_streak.required_level = "Cubicle";
		ach_cubicle_streak.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_cubicle_streak );

		AchievementSpecification ach_hot_coffee = new AchievementSpecification( "hot_coffee", AchievementGoalType.ShotsMade );
		ach_hot_coffee.hits = 5;
		ach_hot_coffee.required_object = "burning_ball";
		ach_hot_coffee.required_level = "Cubicle";
		// Combines object, level and basket: five consecutive Cubicle burning-ball shots into
		// mug_basket.
		ach_hot_coffee.required_basket = "mug_basket";
		ach_hot_coffee.icon = "Coffee_Flaming_Red";
		all_achievements.Add( ach_hot_coffee );

		AchievementSpecification ach_destroy_chair = new AchievementSpecification( "destroy_chair", AchievementGoalType.DirectTrigger );
		ach_destroy_chair.icon = "Bandaids_Blue";
		all_achievements.Add( ach_destroy_chair );

		AchievementSpecification ach_coffee_ricochet = new AchievementSpecification( "coffee_ricochet", AchievementGoalType.ShotsMade );
		// Has no required_level, so it is checked on every level. It needs a shot into main_basket
		// whose hit list includes mug_basket.
		ach_coffee_ricochet.hits = 1;
		ach_coffee_ricochet.prerequisite_hit_object = "mug_basket";
		ach_coffee_ricochet.required_basket = "main_basket";
		ach_coffee_ricochet.icon = "Coffee_Blue";
		all_achievements.Add( ach_coffee_ricochet );

		AchievementSpecification ach_tough_crowd = new AchievementSpecification( "tough_crowd", AchievementGoalType.DirectTrigger );
		ach_tough_crowd.icon = "TomatoJuice_Red";
		ach_tough_crowd.throwable_to_unlock = "eight_ball";
		all_achievements.Add( ach_tough_crowd );

		//==================================================================
		// INTERN ACHEIVMENTS
		//==================================================================
		AchievementSpecification ach_rollychair_reach_x6 = new AchievementSpecification( "rollychair_reach_x6", AchievementGoalType.Multiplier );
		ach_rollychair_reach_x6.multiplier = 6;
		ach_rollychair_reach_x6.required_level = "Intern";
		ach_rollychair_reach_x6.icon = "Multiplier_X6";
		all_achievements.Add( ach_rollychair_reach_x6 );

		AchievementSpecification ach_rollychair_streak = new AchievementSpecification( "rollychair_streak", AchievementGoalType.ShotsMade );
		ach_rollychair_streak.hits = 25;
		ach_rollychair_streak.required_level = "Intern";
		ach_rollychair_streak.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_rollychair_streak );

		AchievementSpecification ach_upandin = new AchievementSpecification( "up_and_in", AchievementGoalType.ShotsMade );
		ach_upandin.hits = 1;
		ach_upandin.prerequisite_hit_object = "Floor";
		ach_upandin.required_level = "Intern";
		ach_upandin.icon = "BouncyBalls_Green";
		all_achievements.Add( ach_upandin );

		AchievementSpecification ach_frisbee_master = new AchievementSpecification( "frisbee_master", AchievementGoalType.ShotsMade );
		ach_frisbee_master.hits = 3;
		ach_frisbee_master.required_object = "frisbee";
		ach_frisbee_master.required_level = "Intern";
		ach_frisbee_master.icon = "Frisbee_Red";
		all_achievements.Add( ach_frisbee_master );

		//==================================================================
		// WAREHOUSE ACHEIVMENTS
		//==================================================================
		AchievementSpecification ach_warehouse_reach_x6 = new AchievementSpecification( "warehouse_reach_x6", AchievementGoalType.Multiplier );
		ach_warehouse_reach_x6.multiplier = 6;
		ach_warehouse_reach_x6.required_level = "Warehouse";
		ach_warehouse_reach_x6.icon = "Multiplier_X6";
		all_achievements.Add( ach_warehouse_reach_x6 );

		AchievementSpecification ach_warehouse_streak = new AchievementSpecification( "warehouse_streak", AchievementGoalType.ShotsMade );
		ach_warehouse_streak.hits = 30;
		ach_warehouse_streak.required_level = "Warehouse";
		ach_warehouse_streak.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_warehouse_streak );

		AchievementSpecification ach_hidden_basket = new AchievementSpecification( "hidden_basket", AchievementGoalType.ShotsMade );
		ach_hidden_basket.hits = 1;
		ach_hidden_basket.required_basket = "hidden_basket";
		ach_hidden_basket.required_level = "Warehouse";
		ach_hidden_basket.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_hidden_basket );

		AchievementSpecification ach_bank_shot = new AchievementSpecification( "bank_shot", AchievementGoalType.ShotsMade );
		ach_bank_shot.hits = 1;
		// Also has no required_level. Any made shot elsewhere that fails these conditions resets
		// its unfinished progress.
		ach_bank_shot.required_object = "burning_ball";
		ach_bank_shot.prerequisite_hit_object = "left_back_boxes_collider";
		ach_bank_shot.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_bank_shot );

		AchievementSpecification ach_exterminator = new AchievementSpecification( "exterminator", AchievementGoalType.DirectTrigger );
		ach_exterminator.icon = "Bandaids_Blue";
		all_achievements.Add( ach_exterminator );

		//==================================================================
		// BOSS LEVEL ACHIEVMENTS
		//==================================================================
		AchievementSpecification ach_secret_to_6ess = new AchievementSpecification( "secret_to_6ess", AchievementGoalType.Multiplier );
		ach_secret_to_6ess.multiplier = 6;
		ach_secret_to_6ess.required_level = "Boss";
		ach_secret_to_6ess.icon = "Multiplier_X6";
		all_achievements.Add( ach_secret_to_6ess );

		AchievementSpecification ach_lead_by_example = new AchievementSpecification( "lead_by_example", AchievementGoalType.ShotsMade );
		ach_lead_by_example.hits = 40;
		ach_lead_by_example.required_level = "Boss";
		ach_lead_by_example.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_lead_by_example );

		AchievementSpecification ach_hes_good_for_something = new AchievementSpecification( "hes_good_for_something", AchievementGoalType.ShotsMade );
		ach_hes_good_for_something.hits = 1;
		// Needs a shot into main_basket on Boss whose hit list includes the name "character_boss".
		ach_hes_good_for_something.prerequisite_hit_object = "character_boss";
		ach_hes_good_for_something.required_basket = "main_basket";
		ach_hes_good_for_something.required_level = "Boss";
		ach_hes_good_for_something.icon = "BouncyBalls_Green";
		all_achievements.Add( ach_hes_good_for_something );

		AchievementSpecification ach_fishing_for_gold = new AchievementSpecification( "fishing_for_gold", AchievementGoalType.ShotsMade );
		ach_fishing_for_gold.hits = 1;
		ach_fishing_for_gold.required_level = "Boss";
		ach_fishing_for_gold.required_basket = "aquarium_chest";
		ach_fishing_for_gold.icon = "Skittles_Blue";
		all_achievements.Add( ach_fishing_for_gold );

		AchievementSpecification ach_making_it_personal = new AchievementSpecification( "making_it_personal", AchievementGoalType.ShotsMade );
		ach_making_it_personal.hits = 1;
		ach_making_it_personal.prerequisite_hit_object = "character_boss";
		ach_making_it_personal.required_basket = "coffee_cup";
		ach_making_it_personal.required_level = "Boss";
		ach_making_it_personal.icon = "Coffee_Blue";
		all_achievements.Add( ach_making_it_personal );

		AchievementSpecification ach_stapling_it_to_the_man = new AchievementSpecification( "stapling_it_to_the_man", AchievementGoalType.DirectTrigger );
		ach_stapling_it_to_the_man.icon = "Staples_Red";
		all_achievements.Add( ach_stapling_it_to_the_man );

		AchievementSpecification ach_no_youre_fired = new AchievementSpecification( "no_youre_fired", AchievementGoalType.DirectTrigger );
		ach_no_youre_fired.icon = "Chips_FlamingPaperBall_Blue";
		all_achievements.Add( ach_no_youre_fired );

		AchievementSpecification ach_no_you_come_in = new AchievementSpecification( "no_you_come_in", AchievementGoalType.DirectTrigger );
		ach_no_you_come_in.icon = "Bandaids_Blue";
		all_achievements.Add( ach_no_you_come_in );

		AchievementSpecification ach_here_fishy = new AchievementSpecification( "here_fishy", AchievementGoalType.DirectTrigger );
		ach_here_fishy.icon = "Skittles_Blue";
		all_achievements.Add( ach_here_fishy );

		//==================================================================
		// BASEMENT ACHEIVMENTS
		//==================================================================
		AchievementSpecification ach_basement_reach_x6 = new AchievementSpecification( "basement_reach_x6", AchievementGoalType.Multiplier );
		ach_basement_reach_x6.multiplier = 6;
		ach_basement_reach_x6.required_level = "Basement";
		ach_basement_reach_x6.icon = "Multiplier_X6";
		all_achievements.Add( ach_basement_reach_x6 );

		AchievementSpecification ach_basement_streak = new AchievementSpecification( "basement_streak", AchievementGoalType.ShotsMade );
		ach_basement_streak.hits = 35;
		ach_basement_streak.required_level = "Basement";
		ach_basement_streak.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_basement_streak );

		AchievementSpecification ach_basement_douse = new AchievementSpecification( "basement_douse", AchievementGoalType.ShotsMade );
		ach_basement_douse.hits = 1;
		ach_basement_douse.required_basket = "mop_bucket";
		ach_basement_douse.required_object = "burning_ball";
		ach_basement_douse.required_level = "Basement";
		ach_basement_douse.icon = "Chips_FlamingPaperBall_Blue";
		all_achievements.Add( ach_basement_douse );

		//==================================================================
		// AIRPORT ACHEIVMENTS
		//==================================================================
		AchievementSpecification ach_airport_reach_x6 = new AchievementSpecification( "airport_reach_x6", AchievementGoalType.Multiplier );
		ach_airport_reach_x6.multiplier = 6;
		ach_airport_reach_x6.required_level = "Airport";
		ach_airport_reach_x6.icon = "Multiplier_X6";
		// This throwable name is what getAchievementIconName matches when asked for this entry's
		// icon.
		ach_airport_reach_x6.throwable_to_unlock = "airplane";
		all_achievements.Add( ach_airport_reach_x6 );

		AchievementSpecification ach_airport_streak = new AchievementSpecification( "airport_streak", AchievementGoalType.ShotsMade );
		ach_airport_streak.hits = 40;
		ach_airport_streak.required_level = "Airport";
		ach_airport_streak.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_airport_streak );

		AchievementSpecification ach_airplane_10_airport = new AchievementSpecification( "airplane_10_airport", AchievementGoalType.ShotsMade );
		ach_airplane_10_airport.hits = 10;
		ach_airplane_10_airport.required_object = "airplane";
		ach_airplane_10_airport.required_level = "Airport";
		ach_airplane_10_airport.icon = "airplane";
		all_achievements.Add( ach_airplane_10_airport );

		//==================================================================
		// RESTROOM ACHEIVMENTS
		//==================================================================
		AchievementSpecification ach_bathroom_reach_x6 = new AchievementSpecification( "bathroom_reach_x6", AchievementGoalType.Multiplier );
		ach_bathroom_reach_x6.multiplier = 6;
		ach_bathroom_reach_x6.required_level = "Restroom";
		ach_bathroom_reach_x6.icon = "Multiplier_X6";
		all_achievements.Add( ach_bathroom_reach_x6 );

		AchievementSpecification ach_bathroom_streak = new AchievementSpecification( "bathroom_streak", AchievementGoalType.ShotsMade );
		ach_bathroom_streak.hits = 30;
		ach_bathroom_streak.required_level = "Restroom";
		ach_bathroom_streak.icon = "ChocolateBar_Red";
		all_achievements.Add( ach_bathroom_streak );

		AchievementSpecification ach_bathroom_grenade = new AchievementSpecification( "bathroom_grenade", AchievementGoalType.DirectTrigger );
		ach_bathroom_grenade.icon = "Bandaids_Blue";
		all_achievements.Add( ach_bathroom_grenade );

		//==================================================================
		// NEW THROWABLE ACHIEVEMENTS
		//==================================================================
		AchievementSpecification ach_rb_ball_pro = new AchievementSpecification( "rb_ball_pro", AchievementGoalType.LifetimeShotsMade );
		ach_rb_ball_pro.hits = 250;
		ach_rb_ball_pro.required_object = "rubberband_ball";
		ach_rb_ball_pro.icon = "rubberband_ball";
		all_achievements.Add( ach_rb_ball_pro );

		AchievementSpecification ach_rb_ball_bounce = new AchievementSpecification( "rb_ball_bounce", AchievementGoalType.ShotsMade );
		ach_rb_ball_bounce.hits = 1;
		// A count of 1 means the rubberband ball must have touched at least one object before
		// scoring. No level is set, so it applies everywhere.
		ach_rb_ball_bounce.prerequisite_hit_count = 1;
		ach_rb_ball_bounce.required_object = "rubberband_ball";
		ach_rb_ball_bounce.icon = "rubberband_ball";
		all_achievements.Add( ach_rb_ball_bounce );

		AchievementSpecification ach_airplane_pro = new AchievementSpecification( "airplane_pro", AchievementGoalType.LifetimeShotsMade );
		ach_airplane_pro.hits = 100;
		ach_airplane_pro.required_object = "airplane";
		ach_airplane_pro.icon = "airplane";
		all_achievements.Add( ach_airplane_pro );

		AchievementSpecification ach_airplane_3_hard = new AchievementSpecification( "airplane_3_hard", AchievementGoalType.ShotsMade );
		ach_airplane_3_hard.hits = 3;
		ach_airplane_3_hard.required_level = "Hard";
		ach_airplane_3_hard.required_object = "airplane";
		ach_airplane_3_hard.icon = "airplane";
		// Shares throwable_to_unlock lookup with the other entries that set it; the value names a
		// throwable, not this entry's icon.
		ach_airplane_3_hard.throwable_to_unlock = "ragdoll";
		all_achievements.Add( ach_airplane_3_hard );

		// Populate Dictionary
		List<AchievementSpecification> shots_made_achievements = new List<AchievementSpecification>();
		List<AchievementSpecification> lifetime_shots_made_achievements = new List<AchievementSpecification>();
		List<AchievementSpecification> shots_missed_achievements = new List<AchievementSpecification>();
		List<AchievementSpecification> powerups_achievements = new List<AchievementSpecification>();
		List<AchievementSpecification> multiplier_achievements = new List<AchievementSpecification>();
		List<AchievementSpecification> paper_points_achievements = new List<AchievementSpecification>();
		List<AchievementSpecification> direct_trigger_achievements = new List<AchievementSpecification>();
		List<AchievementSpecification> objects_thrown_achievements = new List<AchievementSpecification>();
		// Each entry goes into exactly one group by its goal_type; an enum value without a branch
		// here would be dropped silently.
		for( int i = 0; i < all_achievements.Count; i++ )
		{
			if( all_achievements[i].goal_type == AchievementGoalType.ShotsMade )
			{
				shots_made_achievements.Add( all_achievements[i] );
			}
			else if( all_achievements[i].goal_type == AchievementGoalType.LifetimeShotsMade )
			{
				lifetime_shots_made_achievements.Add( all_achievements[i] );
			}
			else if( all_achievements[i].goal_type == AchievementGoalType.ShotsMissed )
			{
				shots_missed_achievements.Add( all_achievements[i] );
			}
			else if( all_achievements[i].goal_type == AchievementGoalType.Powerups )
			{
				powerups_achievements.Add( all_achievements[i] );
			}
			else if( all_achievements[i].goal_type == AchievementGoalType.Multiplier )
			{
				multiplier_achievements.Add( all_achievements[i] );
			}
			else if( all_achievements[i].goal_type == AchievementGoalType.PaperPoints )
			{
				paper_points_achievements.Add( all_achievements[i] );
			}
			else if( all_achievements[i].goal_type == AchievementGoalType.DirectTrigger )
			{
				direct_trigger_achievements.Add( all_achievements[i] );
			}
			else if( all_achievements[i].goal_type == AchievementGoalType.ObjectsThrown )
			{
				objects_thrown_achievements.Add( all_achievements[i] );
			}
		}
		// A key is added for every goal type even when its list is empty, as for ObjectsThrown, so
		// the dictionary lookups in the check methods always find a list.
		s_achievements_by_type.Add( AchievementGoalType.ShotsMade, shots_made_achievements );
		s_achievements_by_type.Add( AchievementGoalType.LifetimeShotsMade, lifetime_shots_made_achievements );
		s_achievements_by_type.Add( AchievementGoalType.ShotsMissed, shots_missed_achievements );
		s_achievements_by_type.Add( AchievementGoalType.Powerups, powerups_achievements );
		s_achievements_by_type.Add( AchievementGoalType.Multiplier, multiplier_achievements );
		s_achievements_by_type.Add( AchievementGoalType.PaperPoints, paper_points_achievements );
		s_achievements_by_type.Add( AchievementGoalType.DirectTrigger, direct_trigger_achievements );
		s_achievements_by_type.Add( AchievementGoalType.ObjectsThrown, objects_thrown_achievements );
	}

	// Debug method to trigger all achievements
	public static void debugTriggerAllAchievements()
	{
		// Calls importData first, so this works before normal start-up has built the catalogue.
		// Each entry is logged directly, without touching stored progress, and all non-suppressed
		// popups play one after another through the queue. ObjectsThrown is not looped here; its
		// list is empty anyway.
		importData();
		List<AchievementSpecification> shots_made_achievements = s_achievements_by_type[AchievementGoalType.ShotsMade];
		for( int i = 0; i < shots_made_achievements.Count; i++ )
		{
			logAchievement( shots_made_achievements[i] );
		}

		List<AchievementSpecification> lifetime_shots_made_achievements = s_achievements_by_type[AchievementGoalType.LifetimeShotsMade];
		for( int i = 0; i < lifetime_shots_made_achievements.Count; i++ )
		{
			logAchievement( lifetime_shots_made_achievements[i] );
		}

		List<AchievementSpecification> shots_missed_achievements = s_achievements_by_type[AchievementGoalType.ShotsMissed];
		for( int i = 0; i < shots_missed_achievements.Count; i++ )
		{
			logAchievement( shots_missed_achievements[i] );
		}

		List<AchievementSpecification> multiplier_achievements = s_achievements_by_type[AchievementGoalType.Multiplier];
		for( int i = 0; i < multiplier_achievements.Count; i++ )
		{
			logAchievement( multiplier_achievements[i] );
		}

		List<AchievementSpecification> paper_points_achievements = s_achievements_by_type[AchievementGoalType.PaperPoints];
		for( int i = 0; i < paper_points_achievements.Count; i++ )
		{
			logAchievement( paper_points_achievements[i] );
		}

		List<AchievementSpecification> powerups_achievements = s_achievements_by_type[AchievementGoalType.Powerups];
		for( int i = 0; i < powerups_achievements.Count; i++ )
		{
			logAchievement( powerups_achievements[i] );
		}

		List<AchievementSpecification> direct_trigger_achievements = s_achievements_by_type[AchievementGoalType.DirectTrigger];
		for( int i = 0; i < direct_trigger_achievements.Count; i++ )
		{
			logAchievement( direct_trigger_achievements[i] );
		}
	}
}
