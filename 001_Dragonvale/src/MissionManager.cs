/*
 * Runs the game's mission (objective) system from static state and three coroutines.
 * startMissionSystem must run first: it finds the HUD and game manager, builds the registry of
 * mission specifications keyed by title, and restores the persisted mission through SessionStarted
 * and loadMission. EcontinueMissions is the main loop. It shows the mission, waits for its
 * completion criteria, a forced completion or a floating diversion, then runs completion actions
 * and waits out achievements, loading and the reward modal. After that it resets the progress
 * flags and persists the next mission. EmonitorMissionTime replaces an expired mission, and
 * EmonitorFloatingMissions diverts to floating missions. Gameplay code feeds progress in through
 * the public report methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;
using Dalrovik.Platform.Coroutines;

public class MissionManager : MonoBehaviour
{
	//member variables

	private const string FIRST_MISSION_NAME = "toss_your_first_paper_ball";
	private const int TUTORIAL_MISSIONS = 2;
	/// <summary>
	/// Found by startMissionSystem; every method that uses it assumes that call has already
	/// happened.
	/// </summary>
	private static GameManager s_game_manager;
	private static HUDRelay s_hud = null;
	/// <summary>
	/// Spec last loaded by loadMission; during a floating diversion it still holds the interrupted
	/// mission until the main loop reloads.
	/// </summary>
	private static MissionSpecification s_current_mission;
	/// <summary>
	/// Column selector 1 to 3 for the shot and reward tables, rolled per fresh mission and
	/// persisted so a restart keeps it.
	/// </summary>
	private static int s_current_mission_multiplier;

	/// <summary>
	/// Compared with DateTime.Now every 5 seconds by EmonitorMissionTime; set to 2 hours ahead for
	/// rotating and floating missions and 1 year ahead for fixed ones.
	/// </summary>
	private static DateTime s_mission_expiration_time;
	/// <summary>
	/// Consumed by the main loop, which clears it right after the completion wait, so one call ends
	/// one mission.
	/// </summary>
	private static bool s_force_mission_completion;
	/// <summary>
	/// Keyed by MissionSpecification.title; built once by setupMissionDictionaries.
	/// </summary>
	private static Dictionary<string, MissionSpecification> m_missions;
	/// <summary>
	/// Pool that generateRandomMission picks from; holds only the basket_master and object_master
	/// missions.
	/// </summary>
	private static List<string>	m_generated_mission_names;
	/// <summary>
	/// Floating missions in registration order, which is also the order of priority in
	/// checkFloatingMissionPrerequisites.
	/// </summary>
	private static List<string>	m_floating_mission_names;
	/// <summary>
	/// Guards one-time setup in startMissionSystem.
	/// </summary>
	private static bool s_missions_started;
	/// <summary>
	/// Handle to the running EcontinueMissions so EmonitorMissionTime can kill and restart it.
	/// </summary>
	private static IRoutine s_missions_coroutine;
	/// <summary>
	/// Name the main loop is working on; checkFloatingMissionPrerequisites overwrites it with a
	/// floating mission's name to divert the loop.
	/// </summary>
	private static string s_current_mission_name;
	/// <summary>
	/// Set by the floating check, ends the main loop's completion wait, and is cleared only after
	/// the achievement and loading waits, which keeps the floating monitor paused meanwhile.
	/// </summary>
	private static bool s_switch_to_floating_mission;
	/// <summary>
	/// True from the moment a mission's wait ends until the post-reward reset; the floating monitor
	/// skips its checks while it is set.
	/// </summary>
	private static bool s_current_mission_awaiting_completion;

	/// <summary>
	/// Progress flags set by the report methods and read by completion criteria;
	/// resetAllCompletionFlags clears them between missions.
	/// </summary>
	private static int current_streak;
	private static bool throwable_chosen;
	private static bool powerup_used;
	private static bool level_changed;
	private static bool mission_confirmation_button_pressed;

	/// <summary>
	/// Floating prerequisites require a shot since the last mission or since
	/// reportIncentAdViewOrOffer cleared it.
	/// </summary>
	private static bool shot_taken_since_completing_mission;
	/// <summary>
	/// Incremented by reportShotTaken and not cleared by resetAllCompletionFlags; the streak
	/// floating mission requires at least one.
	/// </summary>
	private static int shots_taken_this_session;
	/// <summary>
	/// Shots made per level and per throwable since the last completion, loaded lazily from
	/// UserdataManager and zeroed on each reset.
	/// </summary>
	private static Dictionary<string, int> non_consecutive_shots_by_level;
	private static Dictionary<string, int> non_consecutive_shots_by_throwable;

	/// <summary>
	/// Created lazily on first lookup; rows are base_difficulty 1 to 5, columns multiplier 1 to 3.
	/// </summary>
	private static int[,] shot_count_lookup_table;
	private static int[,] reward_lookup_table;

	//enumerations

	public class MissionSpecification
	{
		/// <summary>
		/// Doubles as the registry key and as the prefix of the locale keys built in showMission.
		/// </summary>
		public string title;
		public bool minimal_presentation;
		/// <summary>
		/// Filled in by loadMission only for missions with base_difficulty above 0; the generated
		/// completion criteria compare against it.
		/// </summary>
		public int shots_required;
		/// <summary>
		/// Fixed for tutorial and floating missions, recomputed from the reward table for generated
		/// ones.
		/// </summary>
		public int pp_reward;
		/// <summary>
		/// Zero marks a fixed mission; 1 to 5 selects a table row and makes loadMission roll a
		/// multiplier.
		/// </summary>
		public int base_difficulty;
		/// <summary>
		/// Empty or left null makes the main loop pick a random generated mission next.
		/// </summary>
		public string next_mission;
		public string sprite_icon;
		public bool temporarily_block_swipe_input;
		public int display_structure;
		public string confirmation_text;
		/// <summary>
		/// Polled every frame by the main loop's WaitUntil and checked once by showMission.
		/// </summary>
		public Func<bool> completionCriteria;
		/// <summary>
		/// Runs when the mission completes, and also on the current mission when a floating mission
		/// interrupts it.
		/// </summary>
		public Func<bool> completionMethod;
		/// <summary>
		/// Runs from showMission only while the criteria are still unmet.
		/// </summary>
		public Func<bool> presentationMethod;
		/// <summary>
		/// Invoked by goToMissionDestination when the player asks to go to the mission.
		/// </summary>
		public Func<bool> destinationMethod;
		/// <summary>
		/// A non-null value is what marks a spec as floating in loadMission and SessionStarted;
		/// returning true triggers the diversion.
		/// </summary>
		public Func<bool> floatingMissionPrerequisiteMethod;
	}
	public enum MissionType
	{
		Tutorial,
		RandomMission
	}

	/// <summary>
	/// The first call does the full setup and starts the three coroutines. Later calls only re-find
	/// the scene objects and redisplay the current mission with repopulating true, so it is shown
	/// without the sound.
	/// </summary>
	public static void startMissionSystem()
	{
		if (!s_missions_started) {
			s_missions_started = true;

			s_hud = FindObjectOfType<HUDRelay>();
			s_game_manager = FindObjectOfType<GameManager>();

			// Must precede SessionStarted and loadMission, both of which index m_missions.
			setupMissionDictionaries ();

			// Runs before loadMission so a floating mission saved in an earlier session is swapped
			// for a generated one first; loadMission below then reads back the new mission's
			// persisted multiplier and expiry.
			SessionStarted();
			loadMission();

			// Only the main loop's handle is kept, because it is the only coroutine that gets
			// restarted.
			s_missions_coroutine = CoroutineManager.AddCoroutine (EcontinueMissions());
			CoroutineManager.AddCoroutine (EmonitorMissionTime ());
			CoroutineManager.AddCoroutine (EmonitorFloatingMissions ());
		} else {
			s_hud = FindObjectOfType<HUDRelay>();
			s_game_manager = FindObjectOfType<GameManager>();

			showMission (s_current_mission, true);
		}
	}

	/// <summary>
	/// Resolves the persisted mission name into s_current_mission and sets its expiry. For
	/// generated missions it also sets the multiplier, shot count and reward. Example:
	/// base_difficulty 3 with multiplier 2 gives 15 shots and a reward of 45. With fresh_mission
	/// false, the persisted multiplier and expiry are reused.
	/// </summary>
	static void loadMission(bool fresh_mission = false)
	{
		string mission_name = UserdataManager.getCurrentMission ();
		// An empty saved name means no mission has been stored yet, so the first tutorial mission
		// starts.
		if (mission_name == string.Empty) {
			mission_name = FIRST_MISSION_NAME;
			UserdataManager.setCurrentMission (mission_name);
		}
		// The dictionary indexer throws KeyNotFoundException if the saved name is not a registered
		// title.
		s_current_mission = m_missions [mission_name];

		if( s_current_mission.floatingMissionPrerequisiteMethod != null )
		{
			//lifetime of floating missions
			s_mission_expiration_time = DateTime.Now.AddHours( 2 );
			UserdataManager.setMissionExpirationTime( s_mission_expiration_time );
		}
		else if( s_current_mission.base_difficulty > 0 )
		{
			//standard missions that rotate
			if( fresh_mission )
			{
				//generate a random multiplier for this instance of the mission
				s_current_mission_multiplier = UnityEngine.Random.Range( 1, 4 );
				UserdataManager.setCurrentMissionMultiplier( s_current_mission_multiplier );

				s_mission_expiration_time = DateTime.Now.AddHours( 2 );
				UserdataManager.setMissionExpirationTime( s_mission_expiration_time );
			}
			else
			{
				//get previous multiplier, e.g. - user restarted game to inspect mission
				s_current_mission_multiplier = UserdataManager.getCurrentMissionMultiplier();

				s_mission_expiration_time = UserdataManager.getMissionExpirationTime();
			}

			// Writes onto the shared spec object, which is what the completion criteria closures
			// read when they are polled.
			s_current_mission.shots_required = getMissionShotCount( s_current_mission.base_difficulty, s_current_mission_multiplier );
			s_current_mission.pp_reward = getMissionReward( s_current_mission.base_difficulty, s_current_mission_multiplier );
		}
		else
		{
			//e.g. - first general mission, manual rotation
			s_mission_expiration_time = DateTime.Now.AddYears( 1 );
			UserdataManager.setMissionExpirationTime( s_mission_expiration_time );
		}
	}

	/// <summary>
	/// Checks only the persisted mission. Non-floating missions are left as they are, and a
	/// floating one is reported as expired and replaced before loadMission runs.
	/// </summary>
	public static void SessionStarted()
	{
		string mission_name = UserdataManager.getCurrentMission();

		if( mission_name != string.Empty )
		{
			s_current_mission = m_missions[mission_name];

			//floating missions should not persist beyond the session they were generated
			if( s_current_mission.floatingMissionPrerequisiteMethod != null )
			{
				// Sends the failed-tutorial analytics event for that floating title.
				missionExpired( mission_name );
				// s_current_mission is now the floating spec, so any generated title passes the
				// no-repeat check.
				mission_name = generateRandomMission();
				UserdataManager.setCurrentMission(mission_name);
				// The new mission gets its own multiplier and expiry, which loadMission then reads.
				loadMission( true );
			}
		}
	}

	public static bool MissionAwaitingCompletion()
	{
		return s_current_mission_awaiting_completion;
	}

	static IEnumerator EmonitorFloatingMissions()
	{
		while (true)
		{
			// Floating prerequisites are polled four times a second, but not while a diversion is
			// already pending or a finished mission awaits its reward.
			yield return new TimeRoutine(0.25f);

			// Both conditions keep a second diversion from being chosen while one is in progress
			// or a reward is pending.
			if( s_switch_to_floating_mission == false && !s_current_mission_awaiting_completion )
			{
				int completed_mission_count = UserdataManager.getCompletedMissionCount();
				// A count of 2 or more is required, so nothing floats until both tutorial missions
				// are done.
				if( completed_mission_count > 1 )
				{
					//after the tutorial missions are complete, begin checking floating missions
					checkFloatingMissionPrerequisites();
				}
			}
		}
	}
	/// <summary>
	/// Every 5 seconds it checks whether the mission has expired, acting only while tossing is
	/// permitted so a throw is not interrupted. The main loop is killed first so it cannot finish
	/// the stale mission, and then a generated replacement is persisted, loaded and given a fresh
	/// loop.
	/// </summary>
	static IEnumerator EmonitorMissionTime()
	{
		while (true)
		{
			yield return new TimeRoutine(5.0f);

			// DateTime.Now is local time, and it is compared against the local expiry value set in
			// loadMission.
			if( DateTime.Now > s_mission_expiration_time && s_game_manager.TossingPermitted )
			{
				Debug.Log("MISSION HAS EXPIRED");
				s_missions_coroutine.Kill();

				// Uses the main loop's current name, which may be a floating mission that
				// checkFloatingMissionPrerequisites switched to.
				missionExpired( s_current_mission_name );

				string current_mission = generateRandomMission();
				UserdataManager.setCurrentMission(current_mission);

				dismissExpiredMission();

				// Fresh load rolls a new multiplier and pushes the expiry 2 hours ahead, so the
				// next 5-second check does not fire again.
				loadMission( true );
				// The restarted loop's first pass shows the mission with repopulating true, since
				// generated titles differ from the first mission.
				s_missions_coroutine = CoroutineManager.AddCoroutine (EcontinueMissions());
			}
		}
	}
	/// <summary>
	/// One pass per mission: show it, wait for completion, run completion actions, wait for
	/// achievements, loading and the reward modal, reset progress, then persist and load the next
	/// mission. mission_passes only distinguishes the first pass after a start or restart.
	/// </summary>
	static IEnumerator EcontinueMissions()
	{
		int mission_passes = 0;

		s_current_mission_name = UserdataManager.getCurrentMission ();

		// Wait predicates are built once and reused by every pass.
		Func<bool> rewardAnimationIsComplete = delegate ()
		{
			return !s_hud.isMissionRewardShowing();
		};
		Func<bool> gameIsReady = delegate() 
		{
			return GameManager.getInstance().TossingPermitted && !InputManager.SwipeInProgress;
		};
		Func<bool> gameIsNotLoading = delegate ()
		{
			return !LevelLoader.isLoadingInProgress();
		};
		Func<bool> achievementQueueIsClear = delegate ()
		{
			return AchievementsManager.achievementQueueIsClear ();
		};

		while( true )
		{
			//show the mission, and await its completion

			MissionSpecification mission = m_missions[s_current_mission_name];

			// Shows the mission only when tossing is permitted and no swipe is in progress.
			yield return new WaitUntil(gameIsReady);

			bool repopulating = false;
			// On the first pass, any mission other than the first tutorial is treated as already
			// seen and reshown quietly.
			if( mission_passes == 0 )
			{
				if( UserdataManager.getCurrentMission() != FIRST_MISSION_NAME )
				{
					repopulating = true;
				}
			}

			showMission( mission, repopulating );

			// A new closure each pass captures that pass's spec, so the criteria of an interrupted
			// mission stop being polled once the loop moves on.
			Func<bool> completionCriteriaOrForcedCompletion = delegate()
			{
				return mission.completionCriteria.Invoke() || s_force_mission_completion || s_switch_to_floating_mission;
			};

			yield return new WaitUntil(completionCriteriaOrForcedCompletion);
			// Cleared at once so a single foceMissionCompletion call completes only this mission.
			s_force_mission_completion = false;

			// Pauses the floating monitor until the reset at the end of the pass.
			s_current_mission_awaiting_completion = true;

			// A diverted mission is neither reported complete nor followed to next_mission. The
			// floating check has already run its completionMethod and put the floating name into
			// s_current_mission_name.
			if( s_switch_to_floating_mission )
			{
				//user completed some other action instead of the mission
				dismissExpiredMission();
			}
			else
			{
				//perform completion actions
				if( mission.title == "check_out_different_level_floating" )
				{
					// Side effects keyed on titles run before the spec's own completionMethod.
					markLevelSelectCompleted();
				}

				if(mission.title == "watch_out_for_wind")
				{
					markTutorialCompleted();
				}

				if( mission.completionMethod != null )
				{
					mission.completionMethod();
				}

				UserdataManager.reportMissionCompleted( 0 );
				// Tutorial and fixed missions have an empty next_mission, while generated and
				// floating ones leave it null; the IsNullOrEmpty test below handles both.
				s_current_mission_name = mission.next_mission;
			}

			//give new achievements a chance to be generated
			yield return new TimeRoutine(0.5f);

			//allow any new achievements to present before showing rewards
			yield return new WaitUntil(achievementQueueIsClear);

			//wait for level to fully load and fire analytics events
			yield return new WaitUntil(gameIsNotLoading);

			// On a diversion no reward is shown and the flag is cleared here, after the waits, so
			// floating checks stay paused until now.
			if( s_switch_to_floating_mission )
			{
				//cancual reward, already viewed
				s_switch_to_floating_mission = false;
			}
			else
			{
				// The reward comes from the spec, so for generated missions it is the value
				// loadMission computed for this multiplier.
				showMissionReward( mission.pp_reward );
			}

			//wait until the reward modal is dismissed
			yield return new WaitUntil(rewardAnimationIsComplete);

			//give achievement presentation a chance to initiate its own popup
			yield return new TimeRoutine(0.25f);

			//wait until reward animation has ceased and achievements are clear
			yield return new WaitUntil(achievementQueueIsClear);

			//also wait until menu has been closed and game is ready
			yield return new WaitUntil(gameIsReady);

			//also wait for reward count to finish its animation
			yield return new WaitUntil(gameIsNotLoading);

			// Clearing progress before the next mission keeps a leftover flag from satisfying it
			// at once; for example, a streak still above 0 would otherwise complete a streak
			// mission immediately.
			resetAllCompletionFlags();
			s_current_mission_awaiting_completion = false;

			//update the current mission
			if( string.IsNullOrEmpty( s_current_mission_name ) )
			{
				//setting a completed mission equal to string.empty can return the game to state S1 if
				//there is an achievement displayed after the mission completes
				s_current_mission_name = generateRandomMission();
			}

			//save new mission for restoration next session
			UserdataManager.setCurrentMission(s_current_mission_name);

			// Reads back the name just saved, so a floating mission loaded here gets a 2-hour
			// expiry, and a generated one gets a new multiplier.
			loadMission( true );

			mission_passes++;
		}
	}

	/// <summary>
	/// The main loop consumes the flag at its next criteria poll; it has no effect on the pass that
	/// is already past the wait.
	/// </summary>
	public static void foceMissionCompletion()
	{
		s_force_mission_completion = true;
	}

	/// <summary>
	/// Only the four floating titles send an event here, each the failed counterpart of the success
	/// event sent by that mission's completionMethod; other titles do nothing.
	/// </summary>
	static void missionExpired( string mission )
	{
		if( mission == "use_a_powerup_floating" )
		{
			AnalyticsManager.sendPowerupTutorialEvent( false );
		}
		else if( mission == "try_a_new_throwable_floating" )
		{
			AnalyticsManager.sendItemTutorialEvent( false );
		}
		else if( mission == "check_out_different_level_floating" )
		{
			AnalyticsManager.sendLevelTutorialEvent( false );
		}
		else if( mission == "get_your_first_streak_floating" )
		{
			AnalyticsManager.sendMultiplierTutorialEvent( false );
		}
	}

	/// <summary>
	/// Does nothing if a floating mission is already current. Otherwise it offers, in registration
	/// order, the first floating mission that has not been presented and whose prerequisite passes.
	/// It ends the current mission's presentation and sets the diversion flag for the main loop.
	/// </summary>
	static void checkFloatingMissionPrerequisites()
	{
		//either 1) there is no active floating mission, or
		//		 2) the current floating mission no longer obtains

		//if current mission is a floating mission, no replacements are considered
		for( int i = 0; i < m_floating_mission_names.Count; ++i )
		{
			string mission_name = m_floating_mission_names[i];
			if( s_current_mission_name == mission_name )
			{
				return;
			}
		}

		//no floating mission is active, check if prerequisites are in place for another
		for( int i = 0; i < m_floating_mission_names.Count; ++i )
		{
			string mission_name = m_floating_mission_names[i];
			MissionSpecification mission = m_missions[mission_name];

			// Short-circuit evaluation skips the prerequisite of an already presented mission, so
			// its side effects stop once it is marked.
			if( !UserdataManager.floatingMissionHasBeenPresented( mission_name ) &&
				mission.floatingMissionPrerequisiteMethod() )
			{
				// Ends whatever the interrupted mission's presentation started, for example
				// endPulseBoostMeter for get_your_first_streak; generated missions have no
				// completionMethod.
				if( s_current_mission.completionMethod != null )
				{
					s_current_mission.completionMethod();
				}

				// Marked before the switch, so each floating mission is offered at most once.
				UserdataManager.reportFloatingMissionPresented( mission_name );
				s_current_mission_name = mission_name;

				Debug.Log("Diverting to floating mission " + s_current_mission_name );

				s_switch_to_floating_mission = true;
				return;
			}
		}
	}

	/// <summary>
	/// Picks uniformly from the generated pool, re-rolling while the pick equals the current spec's
	/// title. The loop ends because the pool holds several titles; it compares against
	/// s_current_mission, not s_current_mission_name.
	/// </summary>
	static string generateRandomMission()
	{
		int index = UnityEngine.Random.Range(0,m_generated_mission_names.Count);
		string mission = m_generated_mission_names[index];

		//ensure the same mission is not repeated twice in a row
		while( s_current_mission.title == mission )
		{
			index = UnityEngine.Random.Range(0,m_generated_mission_names.Count);
			mission = m_generated_mission_names[index];
		}

		return mission;
	}

	static int generateMissionMultiplier()
	{
		return 1;
	}

	/// <summary>
	/// Hides the mission tab and notification; used both on expiry and when a floating mission
	/// takes over.
	/// </summary>
	static void dismissExpiredMission()
	{
		s_hud.hideTutorialTab();
		s_hud.dismissMissionNotification( false );
	}
	static void showMissionTab()
	{
		s_hud.showTutorialTab();
	}
	/// <summary>
	/// Shows the mission in the HUD. The sound plays unless repopulating is set, and locale keys
	/// are built from the title, for example basket_master_easy_title and basket_master_easy_body.
	/// Generated missions get counts recomputed from the current multiplier, while fixed ones show
	/// pp_reward with 0 shots.
	/// </summary>
	static void showMission( MissionSpecification mission, bool repopulating = false )
	{
		if( repopulating == false )
		{
			MasterAudio.PlaySoundAndForget( "boss_aww" );
		}

		string title_locale_key = mission.title + "_title";
		string body_locale_key = mission.title + "_body";
		bool minimal = mission.minimal_presentation;

		if( mission.base_difficulty > 0 )
		{
			int shot_required = getMissionShotCount( mission.base_difficulty, s_current_mission_multiplier );
			int pp_reward = getMissionReward( mission.base_difficulty, s_current_mission_multiplier );
			s_hud.showMissionObjective( title_locale_key, body_locale_key, minimal, pp_reward, shot_required, repopulating, mission.sprite_icon,
				mission.confirmation_text, mission.display_structure );
		}
		else
		{
			s_hud.showMissionObjective( title_locale_key, body_locale_key, minimal, mission.pp_reward, 0, repopulating, mission.sprite_icon,
				mission.confirmation_text, mission.display_structure );
		}

		if( mission.temporarily_block_swipe_input )
		{
			// Blocks swipes for 1.5 seconds so the player does not throw while the new prompt
			// appears.
			s_game_manager.temporarilyBlockSwipeInput( 1.5f );
		}

		//automatically perform actions based on initial mission state
		if( mission.completionCriteria() == false )
		{
			if( mission.presentationMethod != null )
			{
				mission.presentationMethod();
			}
		}
	}

	static void showMissionReward( int reward_amount )
	{
		s_hud.showMissionReward( reward_amount );
	}

	/// <summary>
	/// Builds the registry, the generated pool and the floating list from scratch. Dictionary.Add
	/// throws on a duplicate title. Each braced block declares its own mission variable, so each
	/// closure reads its own spec's fields at call time, including shots_required set later by
	/// loadMission.
	/// </summary>
	static void setupMissionDictionaries()
	{
		m_missions = new Dictionary<string, MissionSpecification>();
		m_generated_mission_names = new List<string>();
		m_floating_mission_names = new List<string>();

		// e.g. throw a paper ball

		MissionSpecification mission1 = new MissionSpecification();
		mission1.title = FIRST_MISSION_NAME;
		mission1.pp_reward = 5;
		mission1.minimal_presentation = true;
		mission1.completionCriteria = delegate() {
			// Satisfied by any positive value passed to reportStreak.
			return ( current_streak > 0 );
		};
		mission1.presentationMethod = delegate() {
			showSwipePath();
			// The delegate's result is hideWindForTutorial's, which is always true.
			return hideWindForTutorial();
		};
		mission1.completionMethod = delegate() {
			hideSwipePath();
			return true;
		};
		// The first tutorial chains directly into the wind tutorial.
		mission1.next_mission = "watch_out_for_wind";

		m_missions.Add(mission1.title, mission1);

		MissionSpecification mission2 = new MissionSpecification();
		mission2.title = "watch_out_for_wind";
		mission2.pp_reward = 50;
		mission2.minimal_presentation = true;
		mission2.completionCriteria = delegate() {
			return ( current_streak > 0 );
		};
		mission2.presentationMethod = delegate() {
			showSwipePath();
			// Undoes the zero-wind setup of the first mission and forces wind for this one.
			return pulseWindDisplayAndCeaseZeroWind();
		};
		mission2.completionMethod = delegate() {
			// Completion clears the forced wind and the swipe path set up by the presentation.
			ceaseNonzeroWind();
			hideSwipePath();
			return true;
		};
		// An empty next mission ends the tutorial chain, so the main loop picks a random generated
		// mission.
		mission2.next_mission = string.Empty;

		m_missions.Add(mission2.title, mission2);

		// floating missions - automatically generated and potentially immediate - triggered after gameplay shows user need for them

		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "use_a_powerup_floating";
			mission.pp_reward = 35;
			mission.display_structure = 1;
			mission.sprite_icon = "Tutorial/ui_modal_intern_powerUp";
			mission.confirmation_text = "show_me";
			mission.temporarily_block_swipe_input = true;
			mission.completionCriteria = delegate() {
				bool indicator_required = true;
				// Comparing against a true local is the same as testing powerup_used, which
				// reportPowerupUsed sets.
				return ( powerup_used == indicator_required );
			};
			mission.destinationMethod = delegate() {
				gotoPowerupStoreAndOfferFreePurchase();
				return true;
			};
			mission.completionMethod = delegate() {
				AnalyticsManager.sendPowerupTutorialEvent( true );
				return true;
			};
			// Marks itself presented and declines if points were ever spent on powerups. Otherwise
			// it needs a shot since the last mission, enough minutes played against the
			// floating_missions threshold, and exactly 2 successive misses.
			mission.floatingMissionPrerequisiteMethod = delegate() {
				//here is the test for when the mission is generated
				//e.g. - if never spent points on powerups, played long enough, and missed 2 shots in a row

				//don't show if powerups have already been purchased with points
				int paper_points_spent = UserdataManager.getPaperPointsSpentOnPowerups();
				if( paper_points_spent > 0 )
				{
					UserdataManager.reportFloatingMissionPresented( mission.title );
				}
				else if( shot_taken_since_completing_mission )
				{
					int minutes_playe = UserdataManager.getMinutesPlayed();
					// The threshold is read on every poll, so a changed attribute takes effect on
					// the next check.
					int timeThreshold = SwrveManager.getResourceAttributeInt( "floating_missions", "minutes_till_powerup_mission" );

					if( minutes_playe >= timeThreshold )
					{
						int successive_missed_shots = UserdataManager.getSuccessiveShotsMissed();
						// An exact match, so a run of 3 or more misses does not trigger until the
						// miss count reads 2 again.
						if( successive_missed_shots == 2 )
						{
							return true;
						}
					}
				}
				return false;
			};

			m_missions.Add( mission.title, mission );
			m_floating_mission_names.Add( mission.title );
		}

		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "try_a_new_throwable_floating";
			mission.pp_reward = 35;
			mission.display_structure = 1;
			mission.sprite_icon = "Tutorial/ui_modal_intern_items";
			mission.confirmation_text = "show_me";
			mission.temporarily_block_swipe_input = true;
			mission.completionCriteria = delegate() {
				bool indicator_required = true;
				return ( throwable_chosen == indicator_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStoreAndOfferFreeThrowable();
				return true;
			};
			mission.completionMethod = delegate() {
				AnalyticsManager.sendItemTutorialEvent( true );
				return true;
			};
			// Owning rubberband_ball marks this presented and declines, since the offer is a free
			// rubberband ball. Otherwise it needs the minutes threshold, a shot since the last
			// mission, and exactly 3 successive shots made.
			mission.floatingMissionPrerequisiteMethod = delegate() {
				//never owned a rubberband ball
				int minutes_played = UserdataManager.getMinutesPlayed();
				int timeThreshold = SwrveManager.getResourceAttributeInt( "floating_missions", "minutes_till_item_mission" );

				bool rubberband_owned = UserdataManager.throwableIsOwned( "rubberband_ball" );
				if( rubberband_owned )
				{
					UserdataManager.reportFloatingMissionPresented( mission.title );
				}
				else if( minutes_played >= timeThreshold && shot_taken_since_completing_mission )
				{
					int successive_shots_made = UserdataManager.getSuccessiveShotsMade();
					if( successive_shots_made == 3 )
					{
						return true;
					}
				}

				return false;
			};

			m_missions.Add( mission.title, mission );
			m_floating_mission_names.Add( mission.title );
		}

		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "check_out_different_level_floating";
			mission.pp_reward = 30;
			mission.display_structure = 1;
			mission.sprite_icon = "Tutorial/ui_modal_changeLevel";
			mission.confirmation_text = "lets_go";
			mission.temporarily_block_swipe_input = true;
			mission.completionCriteria = delegate() {
				bool indicator_required = true;
				return ( level_changed == indicator_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelectAndForceBossLevel();
				return true;
			};
			mission.completionMethod = delegate() {
				AnalyticsManager.sendLevelTutorialEvent( true );
				return true;
			};
			// Applies only while on the Cubicle level; on any other level it marks itself
			// presented and completes the level-select tutorial instead. Example: with session 2
			// and 1 minute this session, it returns true even below the minutes threshold.
			mission.floatingMissionPrerequisiteMethod = delegate() {
				//test for generation
				//e.g. - if still on the starting level, played long enough, or a later session with a minute played

				int minutes_played = UserdataManager.getMinutesPlayed();
				int session_count = UserdataManager.getSessionCount();
				int minutes_this_session = TimeTracker.getMinutesThisSession();
				int timeThreshold = SwrveManager.getResourceAttributeInt( "floating_missions", "minutes_till_level_mission" );

				string current_level = s_game_manager.Level;
				if( current_level == "Cubicle" )	//don't bother if user has already left the starting level
				{
					if( shot_taken_since_completing_mission )
					{
						if( minutes_played >= timeThreshold || (session_count >= 2 && minutes_this_session >= 1) )
						{
							return true;
						}
					}
				}
				else
				{
					UserdataManager.reportFloatingMissionPresented( mission.title );
					markLevelSelectCompleted();
				}

				return false;
			};

			m_missions.Add( mission.title, mission );
			m_floating_mission_names.Add( mission.title );
		}

		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "get_your_first_streak_floating";
			mission.pp_reward = 50;
			mission.display_structure = 1;
			mission.sprite_icon = "Tutorial/ui_modal_multiplier";
			mission.temporarily_block_swipe_input = true;
			mission.confirmation_text = "show_me";
			mission.completionCriteria = delegate() {
				bool indicator_required = true;
				// Completes on the confirmation button via reportMissionButtonPressed, not on an
				// actual streak.
				return ( mission_confirmation_button_pressed == indicator_required );
			};
			mission.presentationMethod = delegate() {
				return pulseBoostMeter();
			};
			mission.completionMethod = delegate() {
				AnalyticsManager.sendMultiplierTutorialEvent( true );
				return endPulseBoostMeter();
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};
			// Has no self-marking branch, so it is re-evaluated each poll until it fires. It needs
			// a shot since the last mission, a session count at the threshold, a multiplier level
			// of exactly 3, and a shot this session.
			mission.floatingMissionPrerequisiteMethod = delegate() {
				//test for generation, on the level when perfect shots last get you max multiplier 3x
				if( shot_taken_since_completing_mission )
				{
					int session_count = UserdataManager.getSessionCount();
					int current_multiplier_level = s_game_manager.m_current_state.multiplier_state.level;
					int sessionThreshold = SwrveManager.getResourceAttributeInt( "floating_missions", "sessions_till_multiplier_mission" );

					if( session_count >= sessionThreshold && current_multiplier_level == 3 && shots_taken_this_session >= 1 )
					{
						return true;
					}
				}

				return false;
			};

			m_missions.Add( mission.title, mission );
			m_floating_mission_names.Add( mission.title );
		}

		// nonconsecutive shot count dictionaries track per-level and per-throwable shots

		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_easy";
			mission.base_difficulty = 1;
			mission.completionCriteria = delegate() {
				// The level strings must match the keys passed to reportShotMade exactly, or the
				// count stays 0.
				return ( getShotsMadeByLevel( "Easy" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_medium";
			mission.base_difficulty = 3;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByLevel( "Medium" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_hard";
			mission.base_difficulty = 5;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByLevel( "Hard" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_airport";
			mission.base_difficulty = 2;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByLevel( "Airport" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_restroom";
			mission.base_difficulty = 5;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByLevel( "Restroom" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_boss";
			mission.base_difficulty = 3;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByLevel( "Boss" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_warehouse";
			mission.base_difficulty = 4;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByLevel( "Warehouse" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_basement";
			mission.base_difficulty = 4;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByLevel( "Basement" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_intern";
			mission.base_difficulty = 5;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByLevel( "Intern" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "basket_master_cubicle";
			mission.base_difficulty = 2;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByLevel( "Cubicle" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToLevelSelect();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}

		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_paperball";
			mission.base_difficulty = 1;
			mission.completionCriteria = delegate() {
				// Throwable keys must match reportShotMade's throwable argument, for example
				// paper_ball.
				return ( getShotsMadeByThrowable( "paper_ball" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_crushedcan";
			mission.base_difficulty = 3;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "crushedcola" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_banana";
			mission.base_difficulty = 3;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "banana" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_frisbee";
			mission.base_difficulty = 4;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "frisbee" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_bouncyball";
			mission.base_difficulty = 3;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "bouncy_ball" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_football";
			mission.base_difficulty = 3;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "football" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_cola";
			mission.base_difficulty = 2;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "cola" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_eightball";
			mission.base_difficulty = 2;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "eight_ball" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_stapler";
			mission.base_difficulty = 3;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "stapler" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_rubberbandball";
			mission.base_difficulty = 3;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "rubberband_ball" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_burningball";
			mission.base_difficulty = 2;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "burning_ball" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}
		{
			MissionSpecification mission = new MissionSpecification();
			mission.title = "object_master_airplane";
			mission.base_difficulty = 4;
			mission.completionCriteria = delegate() {
				return ( getShotsMadeByThrowable( "airplane" ) >= mission.shots_required );
			};
			mission.destinationMethod = delegate() {
				goToThrowableStore();
				return true;
			};

			m_missions.Add( mission.title, mission );
			m_generated_mission_names.Add( mission.title );
		}

		MissionSpecification mission3 = new MissionSpecification();
		mission3.title = "try_a_new_throwable";
		mission3.pp_reward = 100;
		// The same throwable_chosen flag as the floating variant, but with a pulsing path instead
		// of a free offer.
		mission3.completionCriteria = delegate() {
			bool indicator_required = true;
			return ( throwable_chosen == indicator_required );
		};
		mission3.destinationMethod = delegate() {
			goToThrowableStore();
			return true;
		};
		mission3.presentationMethod = delegate() {
			pulseThrowablesPath( true );
			return true;
		};
		mission3.completionMethod = delegate() {
			pulseThrowablesPath( false );
			return true;
		};
		mission3.next_mission = string.Empty;

		m_missions.Add( mission3.title, mission3 );

		MissionSpecification mission4 = new MissionSpecification();
		mission4.title = "use_a_powerup";
		mission4.pp_reward = 35;
		mission4.completionCriteria = delegate() {
			bool indicator_required = true;
			return ( powerup_used == indicator_required );
		};
		mission4.destinationMethod = delegate() {
			gotoPowerupStore();
			return true;
		};
		mission4.presentationMethod = delegate() {
			pulsePowerupsPath( true );
			return true;
		};
		mission4.completionMethod = delegate() {
			pulsePowerupsPath( false );
			return true;
		};
		mission4.next_mission = string.Empty;

		m_missions.Add( mission4.title, mission4 );

		MissionSpecification mission5 = new MissionSpecification();
		mission5.title = "check_out_different_level";
		mission5.pp_reward = 30;
		mission5.completionCriteria = delegate() {
			return ( level_changed == true );
		};
		mission5.destinationMethod = delegate() {
			goToLevelSelect();
			return true;
		};
		mission5.presentationMethod = delegate() {
			pulseLevelSelectPath( true );
			return true;
		};
		mission5.completionMethod = delegate() {
			pulseLevelSelectPath( false );
			return true;
		};
		mission5.next_mission = string.Empty;

		m_missions.Add( mission5.title, mission5 );

		MissionSpecification mission6 = new MissionSpecification();
		mission6.title = "get_your_first_streak";
		mission6.pp_reward = 50;
		mission6.completionCriteria = delegate() {
			// Needs a streak above 1, unlike the tutorials, which accept any positive streak.
			return ( current_streak > 1 );
		};
		mission6.presentationMethod = delegate() {
			return pulseBoostMeter();
		};
		mission6.completionMethod = delegate() {
			return endPulseBoostMeter();
		};
		mission6.next_mission = string.Empty;

		m_missions.Add( mission6.title, mission6 );
	}

	/// <summary>
	/// Clears the per-mission progress between missions. The shot dictionaries keep their keys at 0
	/// and are saved whole.
	/// </summary>
	static void resetAllCompletionFlags()
	{
		current_streak = 0;
		throwable_chosen = false;
		powerup_used = false;
		level_changed = false;
		mission_confirmation_button_pressed = false;

		resetShotDictionaries();
		saveShotDictionariesToUserdata();

		shot_taken_since_completing_mission = false;
	}

	//inform the mission system when a non-throw action occurs that would otherwise cancel the floating mission
	public static void reportIncentAdViewOrOffer()
	{
		// A new shot must now be reported before any floating prerequisite that checks this flag
		// can pass.
		shot_taken_since_completing_mission = false;
	}

	/// <summary>
	/// Called per throw, whether or not it scores; shot counts for missions come from
	/// reportShotMade.
	/// </summary>
	public static void reportShotTaken()
	{
		shot_taken_since_completing_mission = true;
		++shots_taken_this_session;
	}

	/// <summary>
	/// Overwrites rather than accumulates, so the caller reports the full current streak.
	/// </summary>
	public static void reportStreak( int val )
	{
		current_streak = val;
	}

	/// <summary>
	/// Also clears the forced button and hidden buttons set up by the free-throwable offer;
	/// requires s_hud from startMissionSystem.
	/// </summary>
	public static void reportThrowableChosen()
	{
		throwable_chosen = true;
		s_hud.hideButtonForcer();
		s_hud.restoreHiddenButtons();
	}

	public static void reportPowerupUsed()
	{
		powerup_used = true;
		s_hud.hideButtonForcer();
		s_hud.restoreHiddenButtons();
	}

	public static void reportLevelSelected()
	{
		level_changed = true;
		// Unlike the throwable and powerup reports, this does not restore hidden buttons.
		s_hud.hideButtonForcer();	//don't wipe out onto null
	}

	/// <summary>
	/// Adds one made shot to both the level and throwable counts, creating a key at 1 when it is
	/// missing, then persists just those two entries.
	/// </summary>
	public static void reportShotMade( string level, string throwable )
	{
		initializeShotDictionaries();

		//update dictionaries

		int shots;
		// TryGetValue is used only to test presence; the out value is ignored.
		if( non_consecutive_shots_by_level.TryGetValue( level, out shots ) )
		{
			non_consecutive_shots_by_level[level]++;
		}
		else
		{
			non_consecutive_shots_by_level.Add( level, 1 );
		}

		if( non_consecutive_shots_by_throwable.TryGetValue( throwable, out shots ) )
		{
			non_consecutive_shots_by_throwable[throwable]++;
		}
		else
		{
			non_consecutive_shots_by_throwable.Add( throwable, 1 );
		}

		saveShotDictionaryToUserdata( level, throwable );
	}

	public static void reportMissionButtonPressed()
	{
		mission_confirmation_button_pressed = true;
	}

	/// <summary>
	/// Loads each dictionary from UserdataManager only while the static is still null, so later
	/// calls reuse the in-memory copies.
	/// </summary>
	static void initializeShotDictionaries()
	{
		if( non_consecutive_shots_by_level == null )
		{
			non_consecutive_shots_by_level = UserdataManager.getMissionShotsByLevel();
		}

		if( non_consecutive_shots_by_throwable == null )
		{
			non_consecutive_shots_by_throwable = UserdataManager.getMissionShotsByThrowable();
		}
	}

	static void resetShotDictionaries()
	{
		initializeShotDictionaries();

		// Keys are copied to a list first, so the dictionary is not changed while its key
		// collection is being enumerated.
		List<string> level_keys = new List<string>( non_consecutive_shots_by_level.Keys );
		foreach( string key in level_keys )
		{
			non_consecutive_shots_by_level[key] = 0;
		}

		List<string> throwable_keys = new List<string>( non_consecutive_shots_by_throwable.Keys );
		foreach( string key in throwable_keys )
		{
			non_consecutive_shots_by_throwable[key] = 0;
		}
	}

	static int getShotsMadeByThrowable( string throwable )
	{
		initializeShotDictionaries();

		int shots;
		// A throwable with no recorded shots counts as 0.
		if( non_consecutive_shots_by_throwable.TryGetValue( throwable, out shots ) )
		{
			return shots;
		}
		else
		{
			return 0;
		}
	}

	static int getShotsMadeByLevel( string level )
	{
		initializeShotDictionaries();

		int shots;
		if( non_consecutive_shots_by_level.TryGetValue( level, out shots ) )
		{
			return shots;
		}
		else
		{
			return 0;
		}
	}

	static void saveShotDictionariesToUserdata()
	{
		// Writes the full dictionaries, used after a reset zeroes every entry.
		UserdataManager.setMissionShotsByLevel( non_consecutive_shots_by_level );
		UserdataManager.setMissionShotsByThrowable( non_consecutive_shots_by_throwable );
	}

	/// <summary>
	/// Writes single entries; for example, after a shot on Airport with banana, only those two
	/// counts are saved.
	/// </summary>
	static void saveShotDictionaryToUserdata( string level, string throwable )
	{
		int shots;
		if (!non_consecutive_shots_by_level.TryGetValue (level, out shots)) {
			shots = 0;
		}
		UserdataManager.setMissionShotsByLevel( level, shots );

		if (!non_consecutive_shots_by_throwable.TryGetValue (throwable, out shots)) {
			shots = 0;
		}
		UserdataManager.setMissionShotsByThrowable( throwable, shots );
	}

	/// <summary>
	/// Table lookup with 1-based inputs; every row is the same, so shots depend only on the
	/// multiplier: 1 gives 10, 2 gives 15, 3 gives 20. A difficulty or multiplier outside its range
	/// throws IndexOutOfRangeException.
	/// </summary>
	static int getMissionShotCount( int base_difficulty, int multiplier )
	{

		if( shot_count_lookup_table == null )
		{
			shot_count_lookup_table = new int[5, 3]{
				{ 10, 15, 20 },	//difficulty 1
				{ 10, 15, 20 },	//difficulty 2
				{ 10, 15, 20 },	//difficulty 3
				{ 10, 15, 20 },	//difficulty 4
				{ 10, 15, 20 }	//difficulty 5
			};
		}

		return shot_count_lookup_table[ base_difficulty - 1, multiplier - 1 ];
	}

	/// <summary>
	/// The reward is 10 times the difficulty, scaled by 1, 1.5 or 2 for multipliers 1 to 3.
	/// Example: difficulty 4 with multiplier 3 gives 80.
	/// </summary>
	static int getMissionReward( int base_difficulty, int multiplier )
	{

		if( reward_lookup_table == null )
		{
			reward_lookup_table = new int[5, 3]{
				{ 10, 15, 20 },	//difficulty 1
				{ 20, 30, 40 },	//difficulty 2
				{ 30, 45, 60 },	//difficulty 3
				{ 40, 60, 80 },	//difficulty 4
				{ 50, 75, 100 }	//difficulty 5
			};
		}

		return reward_lookup_table[ base_difficulty - 1, multiplier - 1 ];
	}

	// action methods

	public static void ceaseNonzeroWind()
	{
		// Called from the wind tutorial's completion to undo the forced wind set by its
		// presentation.
		GameManager.getInstance().ceaseNonzeroWind();
	}

	//animations

	public static void pulseThrowablesPath( bool active )
	{
		// Looks the HUD up again instead of using s_hud. It sets the attention bool along the
		// menu, stuff and throwables tabs, and passing false clears the pulsing.
		HUDRelay hud = FindObjectOfType<HUDRelay>();
		hud.m_menu_tab_animator.SetBool( "attention", active );
		hud.m_stuff_tab_animator.SetBool( "attention", active );
		hud.m_throwables_tab_animator.SetBool( "attention", active );
	}

	/// <summary>
	/// Same route as the throwables path, ending at the powerup tab.
	/// </summary>
	public static void pulsePowerupsPath( bool active )
	{
		HUDRelay hud = FindObjectOfType<HUDRelay>();
		hud.m_menu_tab_animator.SetBool( "attention", active );
		hud.m_stuff_tab_animator.SetBool( "attention", active );
		hud.m_powerup_tab_animator.SetBool( "attention", active );
	}

	/// <summary>
	/// The level-select route is only two steps, the menu tab and the levels tab.
	/// </summary>
	public static void pulseLevelSelectPath( bool active )
	{
		HUDRelay hud = FindObjectOfType<HUDRelay>();
		hud.m_menu_tab_animator.SetBool( "attention", active );
		hud.m_levels_tab_animator.SetBool( "attention", active );
	}

	public static void markLevelSelectCompleted()
	{
		// Called on completion of the floating level mission, and by its prerequisite once the
		// player has left Cubicle.
		UserdataManager.reportLevelSelectTutorialComplete();
	}

	/// <summary>
	/// Records tutorial completion and the seconds played so far as analytics custom dimensions.
	/// </summary>
	public static void markTutorialCompleted()
	{
		AnalyticsManager.setCustomDimension("tutorial_complete", "TRUE", true);
		int secondsPlayed = UserdataManager.getSecondsPlayed();
		AnalyticsManager.setCustomDimension("time_to_complete_tutorial", secondsPlayed.ToString(), true);
	}

	// callback method

	public static void goToMissionDestination()
	{
		// Hides the rewind tab before navigating. Missions without a destinationMethod, such as
		// the two tutorials, only log.
		HUDRelay hud = FindObjectOfType<HUDRelay>();
		hud.hideRewindTab();

		if( s_current_mission.destinationMethod != null )
		{
			s_current_mission.destinationMethod ();
		}
		else
		{
			Debug.Log("Mission does not have a destination method");
		}
	}
	private static void showSwipePath()
	{
		GameManager.getInstance().showSwipePath();
	}
	private static void hideSwipePath()
	{
		GameManager.getInstance().hideSwipePath();
	}
	/// <summary>
	/// Returns true so it can serve directly as a presentation delegate's result.
	/// </summary>
	private static bool hideWindForTutorial()
	{
		GameManager.getInstance().setZeroWindForFirstShot();
		return true;
	}
	private static bool pulseBoostMeter()
	{
		HUDRelay hud = FindObjectOfType<HUDRelay>();
		hud.pulseBoostMeter();
		return true;
	}
	private static bool endPulseBoostMeter()
	{
		HUDRelay hud = FindObjectOfType<HUDRelay>();
		hud.endPulseBoostMeter();
		return true;
	}
	/// <summary>
	/// Switches from the first mission's zero wind to forced wind, pulses the wind display, and
	/// starts the swipe path animation early.
	/// </summary>
	private static bool pulseWindDisplayAndCeaseZeroWind()
	{
		GameManager.getInstance().ceaseZeroWind();
		GameManager.getInstance().forceNonzeroWind();

		HUDRelay hud = FindObjectOfType<HUDRelay>();
		hud.pulseWindDisplay();

		//start the animation for the next step early
		GameManager.getInstance().executeSwipePath();
		return true;
	}
	/// <summary>
	/// Opens the menu on tab 3 with the items store and only the powerup mask on, and offers
	/// bigger_basket_name free at the top with a forced button. It switches to the power ups tab
	/// after a delay and unhides the menu after the HUD's wait.
	/// </summary>
	private static void gotoPowerupStoreAndOfferFreePurchase()
	{
		//allow the user to see the entire store, in imitation of the "ease-in" idea
		s_hud.m_top_hud.SetBoolFalse( "on" );

		s_hud.onMenuOpened();
		s_hud.m_main_menu.SetBoolFalse( "tab 1" );
		s_hud.m_main_menu.SetBoolFalse( "tab 2" );
		s_hud.m_main_menu.SetBoolTrue( "tab 3" );
		s_hud.m_main_menu.SetBoolFalse( "tab 4" );
		s_hud.m_main_menu.SetBoolFalse( "tab 5" );

		s_hud.m_store_tabs.SetBoolTrue( "items" );
		s_hud.m_iap_tab_mask.SetBoolFalse( "on" );
		s_hud.m_throwables_tab_mask.SetBoolFalse( "on" );
		s_hud.m_powerup_tab_mask.SetBoolTrue( "on" );
		s_hud.offerFreeAtTopOfList( "bigger_basket_name" );
		s_hud.showButtonForcer( "bigger_basket_name", false );

		CoroutineManager.AddCoroutine (EsetPowerupsTabAfterDelay());

		s_hud.m_main_menu.SetBoolFalseAfterWait( "hidden" );
	}

	/// <summary>
	/// Same navigation as the free-purchase variant, without the free offer or forced button.
	/// </summary>
	private static void gotoPowerupStore()
	{
		//allow the user to see the entire store, in imitation of the "ease-in" idea
		s_hud.m_top_hud.SetBoolFalse( "on" );

		s_hud.onMenuOpened();
		s_hud.m_main_menu.SetBoolFalse( "tab 1" );
		s_hud.m_main_menu.SetBoolFalse( "tab 2" );
		s_hud.m_main_menu.SetBoolTrue( "tab 3" );
		s_hud.m_main_menu.SetBoolFalse( "tab 4" );
		s_hud.m_main_menu.SetBoolFalse( "tab 5" );

		s_hud.m_store_tabs.SetBoolTrue( "items" );
		s_hud.m_iap_tab_mask.SetBoolFalse( "on" );
		s_hud.m_throwables_tab_mask.SetBoolFalse( "on" );
		s_hud.m_powerup_tab_mask.SetBoolTrue( "on" );

		CoroutineManager.AddCoroutine (EsetPowerupsTabAfterDelay());

		s_hud.m_main_menu.SetBoolFalseAfterWait( "hidden" );
	}

	/// <summary>
	/// Sends the power ups trigger 0.5 seconds after the store opens.
	/// </summary>
	private static IEnumerator EsetPowerupsTabAfterDelay()
	{
		yield return new TimeRoutine(0.5f);

		s_hud.m_store_tabs.SendTrigger( "power ups" );
	}

	/// <summary>
	/// Throwables mask on and the other masks off; unlike the powerup routes, it sends no delayed
	/// tab trigger.
	/// </summary>
	private static void goToThrowableStore()
	{
		//allow the user to see the entire store, in imitation of the "ease-in" idea
		s_hud.m_top_hud.SetBoolFalse( "on" );

		s_hud.onMenuOpened();
		s_hud.m_main_menu.SetBoolFalse( "tab 1" );
		s_hud.m_main_menu.SetBoolFalse( "tab 2" );
		s_hud.m_main_menu.SetBoolTrue( "tab 3" );
		s_hud.m_main_menu.SetBoolFalse( "tab 4" );
		s_hud.m_main_menu.SetBoolFalse( "tab 5" );

		s_hud.m_store_tabs.SetBoolTrue( "items" );
		s_hud.m_iap_tab_mask.SetBoolFalse( "on" );
		s_hud.m_powerup_tab_mask.SetBoolFalse( "on" );
		s_hud.m_throwables_tab_mask.SetBoolTrue( "on" );

		s_hud.m_main_menu.SetBoolFalseAfterWait( "hidden" );
	}

	/// <summary>
	/// Adds a free rubberband_ball_name offer and a forced button, which reportThrowableChosen
	/// later hides.
	/// </summary>
	private static void goToThrowableStoreAndOfferFreeThrowable()
	{
		//allow the user to see the entire store, in imitation of the "ease-in" idea
		s_hud.m_top_hud.SetBoolFalse( "on" );

		s_hud.onMenuOpened();
		s_hud.m_main_menu.SetBoolFalse( "tab 1" );
		s_hud.m_main_menu.SetBoolFalse( "tab 2" );
		s_hud.m_main_menu.SetBoolTrue( "tab 3" );
		s_hud.m_main_menu.SetBoolFalse( "tab 4" );
		s_hud.m_main_menu.SetBoolFalse( "tab 5" );

		s_hud.m_store_tabs.SetBoolTrue( "items" );
		s_hud.m_iap_tab_mask.SetBoolFalse( "on" );
		s_hud.m_powerup_tab_mask.SetBoolFalse( "on" );
		s_hud.m_throwables_tab_mask.SetBoolTrue( "on" );
		s_hud.offerFreeAtTopOfList( "rubberband_ball_name" );
		s_hud.showButtonForcer( "rubberband_ball_name", false );

		s_hud.m_main_menu.SetBoolFalseAfterWait( "hidden" );
	}

	/// <summary>
	/// Opens the menu on tab 1, where level selection happens, with the other tabs off.
	/// </summary>
	private static void goToLevelSelect()
	{
		s_hud.m_top_hud.SetBoolFalse( "on" );

		s_hud.onMenuOpened();
		s_hud.m_main_menu.SetBoolTrue( "tab 1" );
		s_hud.m_main_menu.SetBoolFalse( "tab 2" );
		s_hud.m_main_menu.SetBoolFalse( "tab 3" );
		s_hud.m_main_menu.SetBoolFalse( "tab 4" );
		s_hud.m_main_menu.SetBoolFalse( "tab 5" );

		s_hud.m_main_menu.SetBoolFalseAfterWait( "hidden" );
	}

	/// <summary>
	/// Same as goToLevelSelect, then offers boss_level_name at the top with a forced button;
	/// reportLevelSelected hides that button.
	/// </summary>
	private static void goToLevelSelectAndForceBossLevel()
	{
		//implemented in a different function, because not all mission presentations should do this

		s_hud.m_top_hud.SetBoolFalse( "on" );

		s_hud.onMenuOpened();
		s_hud.m_main_menu.SetBoolTrue( "tab 1" );
		s_hud.m_main_menu.SetBoolFalse( "tab 2" );
		s_hud.m_main_menu.SetBoolFalse( "tab 3" );
		s_hud.m_main_menu.SetBoolFalse( "tab 4" );
		s_hud.m_main_menu.SetBoolFalse( "tab 5" );

		s_hud.m_main_menu.SetBoolFalseAfterWait( "hidden" );

		s_hud.offerFreeAtTopOfList( "boss_level_name" );
		s_hud.showButtonForcer( "boss_level_name", true );
	}
}
