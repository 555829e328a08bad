using UnityEngine;

using System;
using System.Collections.Generic;
using System.Text;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class UserdataManager : MonoBehaviour {
	
	public static class CustomDimensionFields {
		public const string ads_removed = "ads_removed";
		public const string iap_count = "iap_count";
		public const string iap_amount = "iap_amount";
		public const string ab_test_group = "ab_test_group";
		public const string first_level = "first_level";
		public const string aim_assist = "aim_assist";
		public const string tutorial_complete = "tutorial_complete";
		public const string time_to_complete_tutorial = "time_to_complete_tutorial";
		public const string report_toss_events = "report_toss_events";
		public const string swipe_arrow_visible = "swipe_arrow_visible";
		public const string missions_completed = "missions_completed";
	}
	
	private static class StorageFields {
		
		public const string initialized = "initialized";	
		
		public const string volume = "volume";	
		
		public const string store_visits = "store_visits";
		
		public const string iap_store_visits = "iap_store_visits";
		
		public const string shots_made_with_ = "shots_made_with_";
		
		public const string total_shots_made = "total_shots_made";
		
		public const string objects_thrown = "objects_thrown";
		
		public const string achievement_progress_ = "achievement_progress_";

        public const string swipe_arrow = "swipe_arrow";
		
		public const string paper_points = "paper_points";
		public const string _owned = "_owned"; 
		
		public const string pp_purchases = "pp_purchases";
		
		public const string current_throwable = "current_throwable";
		
		public const string starting_level = "starting_level";
		
		public const string current_level = "current_level";
		
		public const string last_wind_ = "last_wind_";
		
		public const string paper_points_earned = "paper_points_earned";
		
		public const string paper_points_spent_on_throwables = "paper_points_spent_on_throwables";
		
		public const string paper_points_spent_in_total = "paper_points_spent_in_total";
		
		public const string paper_points_spent_on_powerups = "paper_points_spent_on_powerups";
		
		public const string hi_score_ = "hi_score_";
		
		public const string multiplier_ = "multiplier_";
		public const string multiplier_progress_ = "multiplier_progress_";
		
		public const string current_score_ = "current_score_";

		public const string best_streak_among_all_levels = "best_streak_among_all_levels";
		
		public const string ab_test_group = "ab_test_group";
		
		public const string aim_assist = "aim_assist";
		
		public const string iap_purchases = "iap_purchases";
		public const string iap_dollars_spent = "iap_dollars_spent";
		
		public const string incent_ads_offered = "incent_ads_offered";
		public const string incent_ads_viewed = "incent_ads_viewed";
		
		public const string seconds_played = "seconds_played";
		public const string minutes_played = "minutes_played";
		public const string minutes_since_last_hiscore = "minutes_since_last_hiscore";
		public const string minutes_since_last_throwable_purchased = "minutes_since_last_throwable_purchased";
		
		public const string session_count = "session_count";
		public const string interstitial_ads_served = "interstitial_ads_served";
		
		public const string successive_shots_missed = "successive_shots_missed";
		public const string successive_shots_made = "successive_shots_made";
		public const string throws_since_last_hiscore = "throws_since_last_hiscore";
		public const string throws_since_last_throwable_purchased = "throws_since_last_throwable_purchased";
		
		public const string report_toss_events = "report_toss_events";
		
		public const string custom_dimension_ = "custom_dimension_";
		
		public const string current_mission = "current_mission";
		public const string current_mission_multiplier = "current_mission_multiplier";
		
		public const string mission_shots_by_level_ = "mission_shots_by_level_";
		public const string mission_shots_by_throwable_ = "mission_shots_by_throwable_";
		
		public const string mission_expiration_time = "mission_expiration_time";
		
		public const string streaks_lost_since_rating = "streaks_lost_since_rating";
		
		public const string pp_boost_expiration_time = "pp_boost_expiration_time";
		public const string pp_boost_multiplier = "pp_boost_multiplier";
		
		public const string pp_boost_previous_use_times = "pp_boost_previous_use_times";
		
		public const string rewind_offer_count = "rewind_offer_count";
		
		public const string aim_assist_multiplier = "aim_assist_multiplier";
			
		public const string ls_tutorial_completed = "ls_tutorial_completed";
		
		public const string completed_mission_count = "completed_mission_count";
		
		public const string multiplier_offer_count = "multiplier_offer_count";
		public const string multiplier_incent_views = "multiplier_incent_views";
		
		public const string floating_missions_presented = "floating_missions_presented";
		public const string all_floating_missions_completed = "all_floating_missions_completed";
		
		public const string most_recent_version = "most_recent_version";
		
	}
	
	private const float TOSS_EVENT_ANALYTICS_PERCENTILE = 0.05f;
	
	private const string STARTING_LEVEL = "Cubicle";
	
	#region LOAD SETTINGS
		// set the initial values of playerprefs to handle the 'very first run' case
		public static bool hasBeenInitialized() {
			int init = PlayerPrefs.GetInt(StorageFields.initialized);
			bool initBool = Convert.ToBoolean(init);
			
			return initBool;
		}
		
		public static void initializeUserdata() {
			//first, let's up the session count:
			incrementSessionCount();
			
			int init = PlayerPrefs.GetInt(StorageFields.initialized);
			bool initBool = Convert.ToBoolean(init);
			
			if (!initBool) { //if this is the first time the game is being booted up:
				//the game has now been officially initialized
				PlayerPrefs.SetInt(StorageFields.initialized, 1);
				
				//AUDIO SETTING
				PlayerPrefs.SetInt(StorageFields.volume, 1);
				
				//AnalyticsSetting
				assignHardcodedAnalyticsCohort();
				
				//update the userdata of the local device with that saved from the paper_toss_2 version of Paper Toss
				UserdataMigrationManager.importUserdataFromPapertoss2();
			}
		}
		
		//MARK: STORE VISITATION INFORMATION
		public static bool hasOpenedStore() {
			int visits = getGenericIntField(StorageFields.store_visits);
			return Convert.ToBoolean(visits);
		}
		
		public static void reportStoreVisit() {
			incrementGenericIntField(StorageFields.store_visits);
		}
		
		public static bool hasOpenedIAPStore() {
			int visits = getGenericIntField(StorageFields.iap_store_visits);
			return Convert.ToBoolean(visits);
		}
		
		public static void reportIAPStoreVisit() {
			incrementGenericIntField(StorageFields.iap_store_visits);
		}
		
		//MARK: PAPERTOSS2 I/O METHODS
		public static void setCurrentScoreForLevelFromMigration(string level, int score) {
			setCurrentScoreForLevel(level, score);
		}
		
		public static void setHighScoreForLevelFromMigration(string level, int score) {
			setHighScoreForLevel(level, score);	
		}
		
		public static void setThrowableOwnedFromMigration(string throwable) {
			PlayerPrefs.SetString(throwable + StorageFields._owned, "true");
		}
		
		// ACHIEVEMENT GRANTING
		public static void incrementShotsMadeByObject(string throwable) {
			int score = PlayerPrefs.GetInt(StorageFields.shots_made_with_ + throwable);
			score++;
			PlayerPrefs.SetInt(StorageFields.shots_made_with_ + throwable, score);
			
			int totalScore = PlayerPrefs.GetInt(StorageFields.total_shots_made);
			totalScore++;
			PlayerPrefs.SetInt(StorageFields.total_shots_made, totalScore);
			
		}
		
		public static int getTotalObjectsThrown() {
			int total = PlayerPrefs.GetInt(StorageFields.objects_thrown);
			return total;
		}
		
		public static int getShotsMadeByObject(string throwable) {
			int total = PlayerPrefs.GetInt(StorageFields.shots_made_with_ + throwable);
			return total;	
		}
		
		public static int getAchievementProgress(AchievementsManager.AchievementSpecification achievement) {
			return getAchievementProgress(achievement.achievement_name);
		}
		
		public static int getAchievementProgress(string achievement) {
			int progress = PlayerPrefs.GetInt(StorageFields.achievement_progress_ + achievement);
			return progress;
		}
		
		public static void setAchievementProgress(AchievementsManager.AchievementSpecification achievement, int progress) {
			setAchievementProgress(achievement.achievement_name, progress);	
		}
		
		public static void setAchievementProgress(string achievement, int progress) {
			PlayerPrefs.SetInt(StorageFields.achievement_progress_ + achievement, progress);	
		}

        public static void setLastVersion(string version)
        {
            PlayerPrefs.SetString(StorageFields.most_recent_version, version);
        }
		
		public static string getLastVersion()
        {
            return PlayerPrefs.GetString(StorageFields.most_recent_version); 
        }
		
		// PREFERENCES
		public static bool getSwipeArrowVisible() {
			int temp = PlayerPrefs.GetInt(StorageFields.swipe_arrow);
            bool visible = Convert.ToBoolean(temp);
			return visible;	
		}
		
		public static bool getAudioOn() {
			int temp = PlayerPrefs.GetInt(StorageFields.volume);
			return Convert.ToBoolean(temp);
		}
		
		public static void setAudioOn(bool on) {
			int val = Convert.ToInt32(on);
			PlayerPrefs.SetInt(StorageFields.volume, val);
			setAudio();	
		}

        public static void setSwipeArrowVisible(bool on )
        {
            int val = Convert.ToInt32(on);
            PlayerPrefs.SetInt(StorageFields.swipe_arrow, val);
			
			AnalyticsManager.setCustomDimension(CustomDimensionFields.swipe_arrow_visible, on.ToString(), true);
        }
		
		public static void setAudio () {
			bool sound = getAudioOn();
			int newVol = Convert.ToInt32(sound);
			DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel = newVol;
			DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = newVol;
		}
		
		// STORE MANAGEMENT
		public static bool canAfford(int cost) {
			if (getPaperPoints() >= cost ) return true;
			else return false;
		}
		
		public static string getObjectCodeString() {
			List<GameInformation.ThrowableEntry> throwables = GameInformation.getThrowables();
			
			string code = string.Empty;
			for (int i= 0; i < throwables.Count; i++) {
				string name = throwables[i].throwable_name.Substring(0,3);
				code += name;
				
				if (throwableIsOwned(throwables[i].throwable_name)) {
					code += "1 ";
				} else {
					code += "0 ";
				}
			}
			
			return code;
		}
		
		public static bool throwableIsOwned(string throwable) {
			
			string owned = PlayerPrefs.GetString(throwable+StorageFields._owned);
			if (owned == "true") {
				return true;
			} else {
				return false;	
			}
		}
		
		public static void recordPPPurchase() {
			incrementGenericIntField(StorageFields.pp_purchases);
		}
		
		public static int getPPPurchases() {
			return PlayerPrefs.GetInt(StorageFields.pp_purchases);
		}
		
		public static void purchaseThrowable(string throwable) {
			PlayerPrefs.SetString(throwable + StorageFields._owned, "true");	
			reportThrowablePurchased();
		}
		
		// MANAGE THE THROWABLE
		public static void setCurrentThrowable(string throwable) {
			PlayerPrefs.SetString(StorageFields.current_throwable, throwable);	
		}
		
		public static string getCurrentThrowable() {
			string throwable = PlayerPrefs.GetString(StorageFields.current_throwable);
			if (throwable == string.Empty) {
				throwable = "paper_ball";
			}
			return throwable;	
		}
		
		// MANAGE THE MAP
		public static string getStartingLevel() {
			return PlayerPrefs.GetString(StorageFields.starting_level);	
		}
		
		public static void setCurrentLevel(string level) {
			PlayerPrefs.SetString(StorageFields.current_level, level);	
		}
	
		public static string getCurrentLevel() {
			string level = PlayerPrefs.GetString(StorageFields.current_level);
			if (level == string.Empty) {
				level = STARTING_LEVEL;
                PlayerPrefs.SetString(StorageFields.starting_level, level);
				AnalyticsManager.setCustomDimension(CustomDimensionFields.first_level, level, true);
				setCurrentLevel( level );	
			}
			return level;	
		}
		
		public static void setCurrentWindForLevel(string level, float wind) {
			PlayerPrefs.SetFloat(StorageFields.last_wind_ + level, wind);	
		}
		
		public static float getCurrentWindForLevel(string level) {
			return PlayerPrefs.GetFloat(StorageFields.last_wind_ + level);	
		}

        public static void incrementTotalObjectsThrown()
        {
            int score = PlayerPrefs.GetInt(StorageFields.objects_thrown);
            score++;
            PlayerPrefs.SetInt(StorageFields.objects_thrown, score);

            AchievementsManager.checkAchievementsOnObjectsThrown();
        }
		
		//MARK: PAPER POINTS
			public static int incrementPaperPoints( int delta ) {
				int pp = PlayerPrefs.GetInt( StorageFields.paper_points );
				int new_pp = pp + (int)delta;
				
				if (delta > 0) { //if we're actually incrementing it...
					incrementPaperPointsEarned(delta);
					AchievementsManager.checkAchievementsOnPaperPoints(getPaperPointsEarned());
				}
				
				PlayerPrefs.SetInt( StorageFields.paper_points, new_pp );
				
				return new_pp;
			}
			
			public static void incrementPaperPointsEarned(int earned) {
				int total_earned_pp = PlayerPrefs.GetInt( StorageFields.paper_points_earned );
				total_earned_pp += earned;
				PlayerPrefs.SetInt( StorageFields.paper_points_earned, total_earned_pp );
			}
			
			public static void incrementPaperPointsSpentOnThrowables(int earned) {
				int total_spent_pp = PlayerPrefs.GetInt( StorageFields.paper_points_spent_on_throwables );
				total_spent_pp += earned;
				PlayerPrefs.SetInt( StorageFields.paper_points_spent_on_throwables, total_spent_pp );
				
				int a_total_spent_pp = PlayerPrefs.GetInt( StorageFields.paper_points_spent_in_total );
				a_total_spent_pp += earned;
				PlayerPrefs.SetInt( StorageFields.paper_points_spent_in_total, a_total_spent_pp );
			}
			
			public static void incrementPaperPointsSpentOnPowerups(int earned) {
				int total_spent_pp = PlayerPrefs.GetInt( StorageFields.paper_points_spent_on_powerups );
				total_spent_pp += earned;
				PlayerPrefs.SetInt( StorageFields.paper_points_spent_on_powerups, total_spent_pp );
				
				int a_total_spent_pp = PlayerPrefs.GetInt( StorageFields.paper_points_spent_in_total );
				a_total_spent_pp += earned;
				PlayerPrefs.SetInt( StorageFields.paper_points_spent_in_total, a_total_spent_pp );
			}
			
			public static int getPaperPoints() {
				int pp = PlayerPrefs.GetInt( StorageFields.paper_points );
				return pp;	
			}
		
		//MARK: GAME STATES
		
		public static void saveGameState(string level, GameManager.GameState state) {
			setCurrentScoreForLevel(level, state.score);
			setHighScoreForLevel(level, state.hi_score);
			setMultiplierForLevel(level, state.multiplier_state);
		}

		public static GameManager.GameState loadGameState (string level) {
			return new GameManager.GameState { score = getCurrentScoreForLevel(level), hi_score = getHighScoreForLevel(level), multiplier_state = getMultiplierStateForLevel(level) };
		}
		
		public static int getHighScoreForLevel(string level) {
			return PlayerPrefs.GetInt(StorageFields.hi_score_ + level);	
		}
		
		#region GENERIC INTEGER SETTING FIELDS
			private static int incrementGenericIntField(string parameter) {
				int newValue = PlayerPrefs.GetInt( parameter );
				newValue = newValue + 1;
				PlayerPrefs.SetInt( parameter , newValue);
                return newValue;
			}
			
			private static int getGenericIntField(string parameter) {
				return PlayerPrefs.GetInt( parameter );
			}
			
			private static void setGenericIntField(string parameter, int value) {
				PlayerPrefs.SetInt( parameter , value);	
			}
		#endregion
		#region MULTIPLIER STATES
			private static void setMultiplierForLevel ( string level, GameManager.MultiplierState state ) {
				PlayerPrefs.SetInt (StorageFields.multiplier_ + level, state.level);
				PlayerPrefs.SetInt (StorageFields.multiplier_progress_ + level, state.progress);
			}
			
			private static GameManager.MultiplierState getMultiplierStateForLevel(string level) {
				return new GameManager.MultiplierState { level = PlayerPrefs.GetInt(StorageFields.multiplier_ + level), progress = PlayerPrefs.GetInt(StorageFields.multiplier_progress_ + level) };
			}
		#endregion
		#region CURRENT SCORE
			private static void setCurrentScoreForLevel(string level, int score) {
				PlayerPrefs.SetInt(StorageFields.current_score_ + level, score);	
			}
			
			private static int getCurrentScoreForLevel(string level) {
				return PlayerPrefs.GetInt(StorageFields.current_score_ + level);	
			}
		#endregion
		#region HIGH SCORE
			private static void setHighScoreForLevel(string level, int score) {
				int highScore = PlayerPrefs.GetInt(StorageFields.hi_score_ + level);
				if (score > highScore) {
					reportNewHighScore();
				}
				PlayerPrefs.SetInt(StorageFields.hi_score_ + level, score);
				
				int bestAll = getGenericIntField(StorageFields.best_streak_among_all_levels);
				if (score > bestAll) {
					setGenericIntField(StorageFields.best_streak_among_all_levels, score);	
				}
			}
		#endregion
		
		public static void recordABTestGroup(string ab_group) {
			string oldABGroup = PlayerPrefs.GetString(StorageFields.ab_test_group);
			if (oldABGroup != ab_group) {
				PlayerPrefs.SetString(StorageFields.ab_test_group, ab_group);
			}
			AnalyticsManager.setCustomDimension(CustomDimensionFields.ab_test_group, ab_group, true);
		}
		
		public static void recordAimAssist(float aa) {
			float oldAimAssist = PlayerPrefs.GetFloat(StorageFields.aim_assist);
			if (aa != oldAimAssist) {
				PlayerPrefs.SetFloat(StorageFields.aim_assist, aa);
				AnalyticsManager.setCustomDimension(CustomDimensionFields.aim_assist, aa.ToString(), true);
			}
		}
		
		public static void incrementIAPRecords(float dollar_value) {
			int iap_count = PlayerPrefs.GetInt(StorageFields.iap_purchases);
			iap_count++;
			PlayerPrefs.SetInt(StorageFields.iap_purchases, iap_count);
			AnalyticsManager.setCustomDimension(CustomDimensionFields.iap_count, iap_count.ToString(), false);
			float iap_dollar_amount = PlayerPrefs.GetFloat(StorageFields.iap_dollars_spent);
			iap_dollar_amount += dollar_value;
			PlayerPrefs.SetFloat(StorageFields.iap_dollars_spent, iap_dollar_amount);
			int icc_dollar_amount = Mathf.RoundToInt(iap_dollar_amount);
			AnalyticsManager.setCustomDimension(CustomDimensionFields.iap_amount, icc_dollar_amount.ToString(), true);
		}
		public static void incentAdOffered() {
			incrementGenericIntField(StorageFields.incent_ads_offered);
		}
		
		public static void incentAdViewed() {
			incrementGenericIntField(StorageFields.incent_ads_viewed);
		}
		
		public static void incrementSecondsPlayed( int seconds ) {
			int seconds_played = PlayerPrefs.GetInt(StorageFields.seconds_played);
			seconds_played += seconds;
			PlayerPrefs.SetInt(StorageFields.seconds_played, seconds_played);
		}
		
		public static void incrementMinutesPlayed() {
			incrementGenericIntField(StorageFields.minutes_played);
			incrementGenericIntField(StorageFields.minutes_since_last_hiscore);
			incrementGenericIntField(StorageFields.minutes_since_last_throwable_purchased);
		}
		
		public static void incrementSessionCount() {
			incrementGenericIntField(StorageFields.session_count);
		}
		
		public static void incrementInterstitialAdsServed() {
			incrementGenericIntField(StorageFields.interstitial_ads_served);
		}
		
		private static List<int> s_hit_miss_record;
		public static void reportShotMade() {
			setGenericIntField(StorageFields.successive_shots_missed, 0);
			incrementGenericIntField(StorageFields.successive_shots_made);
			
			incrementGenericIntField(StorageFields.throws_since_last_hiscore);
			incrementGenericIntField(StorageFields.throws_since_last_throwable_purchased);
			
			if (s_hit_miss_record == null ) s_hit_miss_record = new List<int>();
			s_hit_miss_record.Insert(0, 1);
		}
		
		public static void reportShotMissed() {
			setGenericIntField(StorageFields.successive_shots_made, 0);
			incrementGenericIntField(StorageFields.successive_shots_missed);
			
			incrementGenericIntField(StorageFields.throws_since_last_hiscore);
			incrementGenericIntField(StorageFields.throws_since_last_throwable_purchased);
			
			if (s_hit_miss_record == null ) s_hit_miss_record = new List<int>();
			s_hit_miss_record.Insert(0, 0);
		}
		
		public static void reportNewHighScore() {
			setGenericIntField(StorageFields.throws_since_last_hiscore, 0);
			setGenericIntField(StorageFields.minutes_since_last_hiscore, 0);
		}
		
		private static void reportThrowablePurchased() {
			setGenericIntField(StorageFields.throws_since_last_throwable_purchased, 0);
			setGenericIntField(StorageFields.minutes_since_last_throwable_purchased, 0);
		}
		
		#region ID queries
			public static int getIAPCount() {
				return PlayerPrefs.GetInt(StorageFields.iap_purchases);
			}
			
			public static float getIAPDollarsSpent() {
				return PlayerPrefs.GetFloat(StorageFields.iap_dollars_spent);
			}
			
			public static int getIncentAdOffers() {
				return (getGenericIntField(StorageFields.incent_ads_offered));
			}
			
			public static int getIncentAdViews() {
				return (getGenericIntField(StorageFields.incent_ads_viewed));
			}
			
			public static int getTotalShotsMade() {
				return (getGenericIntField(StorageFields.total_shots_made));
			}
			
			public static int getBestStreakAmongAllLevels() {
				return (getGenericIntField(StorageFields.best_streak_among_all_levels));
			}
			
			public static int getSecondsPlayed() {
				return (getGenericIntField(StorageFields.seconds_played));
			}

            public static int getMinutesPlayed()
            {
                return (getGenericIntField(StorageFields.minutes_played));
            }

            public static int getPaperPointsEarned()
            {
                return (getGenericIntField(StorageFields.paper_points_earned));
            }
			
			public static int getPaperPointsSpentOnThrowables() {
				return (getGenericIntField(StorageFields.paper_points_spent_on_throwables));
			}
			
			public static int getPaperPointsSpentOnPowerups() {
				return (getGenericIntField(StorageFields.paper_points_spent_on_powerups));
			}
			
			public static int getPaperPointsSpentInTotal() {
				return (getGenericIntField(StorageFields.paper_points_spent_in_total));
			}
			
			public static int getSessionCount() {
				return (getGenericIntField(StorageFields.session_count));
			}
			
			public static int getInterstitialsServed() {
				return (getGenericIntField(StorageFields.interstitial_ads_served));
			}
			
			public static int getSuccessiveShotsMade() {
				return (getGenericIntField(StorageFields.successive_shots_made));
			}
			
			public static int getSuccessiveShotsMissed() {
				return (getGenericIntField(StorageFields.successive_shots_missed));
			}
			
			public static float getRollingHitPercentage(int max_shots) {
				if (s_hit_miss_record == null) return 0f;
				
				int max = 0;
				int sum = 0;
				bool done = false;
				
				while (!done) {
					if (max >= s_hit_miss_record.Count) {
						done = true;
					} else if (max >= max_shots) {
						done = true;	
					} else {
						sum += s_hit_miss_record[max];
						max++;
					}
				}
				
				float avg = (float)sum / (float)max;
				return avg;
			}
			
			public static int getShotsSinceHiScore() {
				return (getGenericIntField(StorageFields.throws_since_last_hiscore));
			}
			
			public static int getShotsSinceThrowablePurchased() {
				return (getGenericIntField(StorageFields.throws_since_last_throwable_purchased));
			}
			
			public static int getMinutesSinceHiScore() {
				return (getGenericIntField(StorageFields.minutes_since_last_hiscore));
			}

            public static int getMinutesSinceThrowablePurchased()
            {
                return (getGenericIntField(StorageFields.minutes_since_last_throwable_purchased));
            }
		#endregion
		
		private static void assignHardcodedAnalyticsCohort() {
			float percentile = UnityEngine.Random.Range(0f, 1f);
			float acceptedPerc = TOSS_EVENT_ANALYTICS_PERCENTILE;
			if (percentile < acceptedPerc) {
				PlayerPrefs.SetInt(StorageFields.report_toss_events, 1);
				AnalyticsManager.setCustomDimension(CustomDimensionFields.report_toss_events, "TRUE", true);
			} else {
				PlayerPrefs.SetInt(StorageFields.report_toss_events, 0);	
				AnalyticsManager.setCustomDimension(CustomDimensionFields.report_toss_events, "FALSE", true);
			}
		}
		
		#region custom dimensions cache
		
			private static string[] custom_dimension_names = { 
			    CustomDimensionFields.ads_removed,
				CustomDimensionFields.iap_count, 
				CustomDimensionFields.iap_amount, 
				CustomDimensionFields.ab_test_group, 
				CustomDimensionFields.first_level, 
				CustomDimensionFields.aim_assist, 
				CustomDimensionFields.tutorial_complete, 
				CustomDimensionFields.time_to_complete_tutorial, 
				CustomDimensionFields.report_toss_events, 
				CustomDimensionFields.swipe_arrow_visible,
				CustomDimensionFields.missions_completed
			};
			
			private static string[] custom_dimension_default_values = {	
				"False", 
				"0", 
				"0", 
				"NO_TEST_GROUP", 
				"UNKNOWN",
				"0",
				"False",
				"0",
				"False",
				"False",
				"0"
				};
			
			public static void setCustomDimension(string key, string value) {
			
				PlayerPrefs.SetString(StorageFields.custom_dimension_ + key, value);
			}
			
			public static string[] getCustomDimensions() {
				
				string[] custom_dimensions = new string[custom_dimension_names.Length];
				
				for (int i = 0; i < custom_dimension_names.Length; i++ ) {
					string val = PlayerPrefs.GetString(StorageFields.custom_dimension_ + custom_dimension_names[i]);
					custom_dimensions[i] = val;
					
					if (string.IsNullOrEmpty(custom_dimensions[i]) || custom_dimensions[i] == "null") {
						custom_dimensions[i] = custom_dimension_default_values[i];
					}
				}
				
				return custom_dimensions;
			}
		#endregion
		
		#region missions
			public static void reportFloatingMissionPresented(string mission) {
				if (floatingMissionHasBeenPresented(mission)) return;
				string missionsSeen = PlayerPrefs.GetString(StorageFields.floating_missions_presented);
				if (! string.IsNullOrEmpty(missionsSeen) ) {
					missionsSeen += ",";
				}
				missionsSeen += mission;
				PlayerPrefs.SetString(StorageFields.floating_missions_presented, missionsSeen);
				
				if (allFloatingMissionsCompleted()) {
					AnalyticsManager.sendTutorialCompleteEvent();
				}
			}
			
			public static bool floatingMissionHasBeenPresented(string mission) {
				string missionsSeen = PlayerPrefs.GetString(StorageFields.floating_missions_presented);
				string[] seen_split = missionsSeen.Split(',');
				for (int i = 0; i < seen_split.Length; i++) {
					if (seen_split[i] == mission) return true;
				}
				return false;
			}
			
			public static bool allFloatingMissionsCompleted() {
				bool completed = Convert.ToBoolean(PlayerPrefs.GetInt(StorageFields.all_floating_missions_completed));
				if (completed) return false;
				
				string missionsSeen = PlayerPrefs.GetString(StorageFields.floating_missions_presented);
				string[] seen_split = missionsSeen.Split(',');
				int seen = seen_split.Length;
				if (seen == 4) { //magic number! :(
				 	PlayerPrefs.SetInt(StorageFields.all_floating_missions_completed, Convert.ToInt32(true));
					return true;
				} else {
					return false;
				}
			}
			
			public static void reportMissionCompleted(int force_value = 0) {
				if (force_value == 0) {
					int missions = incrementGenericIntField(StorageFields.completed_mission_count);
					
					AnalyticsManager.setCustomDimension(CustomDimensionFields.missions_completed, missions.ToString(), true);
				} else {
					setGenericIntField(StorageFields.completed_mission_count, force_value);
					AnalyticsManager.setCustomDimension(CustomDimensionFields.missions_completed, force_value.ToString(), true);
				}
			}
			
			public static int getCompletedMissionCount() {
				int count = getGenericIntField(StorageFields.completed_mission_count);
				return count;	
			}
			
			public static bool levelSelectTutorialBeenCompleted() {
				int time = PlayerPrefs.GetInt(StorageFields.ls_tutorial_completed);
				bool time_completed = Convert.ToBoolean(time);
				return time_completed;
			}
			
			public static void reportLevelSelectTutorialComplete() {
				PlayerPrefs.SetInt(StorageFields.ls_tutorial_completed, 1);
			}
			
			public static string getCurrentMission() {
				string mission = PlayerPrefs.GetString(StorageFields.current_mission);
				return mission;	
			}
		
			public static void setCurrentMission(string mission) {
				PlayerPrefs.SetString(StorageFields.current_mission, mission);	
			}
			
			public static int getCurrentMissionMultiplier() {
				int multiplier = PlayerPrefs.GetInt(StorageFields.current_mission_multiplier);
				return multiplier;
			}
			
			public static void setCurrentMissionMultiplier(int multiplier) {
				PlayerPrefs.SetInt(StorageFields.current_mission_multiplier, multiplier);	
			}
			
			public static void setMissionShotsByLevel(Dictionary<string, int> shots_by_level) {
				foreach(KeyValuePair<string, int> kvp in shots_by_level) {
					string level = kvp.Key;
					int score = kvp.Value;
					PlayerPrefs.SetInt(StorageFields.mission_shots_by_level_ + level, score);
				}
			}
			
			public static void setMissionShotsByLevel(string level, int score) {
				PlayerPrefs.SetInt(StorageFields.mission_shots_by_level_ + level, score);	
			}
			
			public static Dictionary<string, int> getMissionShotsByLevel() {
				List<GameInformation.LevelEntry> levels = GameInformation.getLevels();
				
				Dictionary<string, int> shots_by_level = new Dictionary<string, int>();
				for (int i = 0; i < levels.Count; i++) {
					string level = levels[i].scene_name;
					int val = PlayerPrefs.GetInt(StorageFields.mission_shots_by_level_ + level);
					shots_by_level.Add(level, val);
				}
				
				return shots_by_level;
			}
			
			public static void setMissionShotsByThrowable(Dictionary<string, int> shots_by_throwable) {
				List<string> keys = new List<string>(shots_by_throwable.Keys);
				List<int> scores = new List<int>(shots_by_throwable.Values);
				for (int i = 0; i < keys.Count; i++) {
					string throwable = keys[i];
					int score = scores[i];
					PlayerPrefs.SetInt(StorageFields.mission_shots_by_throwable_ + throwable, score);
				}
			}
			
			public static void setMissionShotsByThrowable(string throwable, int score) {
				PlayerPrefs.SetInt(StorageFields.mission_shots_by_throwable_ + throwable, score);	
			}
			
			public static Dictionary<string, int> getMissionShotsByThrowable() {
				List<GameInformation.ThrowableEntry> throwables = GameInformation.getThrowables();
				
				Dictionary<string, int> shots_by_throwable = new Dictionary<string, int>();
				for (int i = 0; i < throwables.Count; i++) {
					string throwable = throwables[i].throwable_name;
					int val = PlayerPrefs.GetInt(StorageFields.mission_shots_by_throwable_ + throwable);
					shots_by_throwable.Add(throwable, val);
				}
				
				return shots_by_throwable;
			}
			
			public static void setMissionExpirationTime(DateTime exp_time) {
				string d = exp_time.ToString();
				PlayerPrefs.SetString(StorageFields.mission_expiration_time, d);
			}
			
			public static DateTime getMissionExpirationTime() {
				string date = PlayerPrefs.GetString(StorageFields.mission_expiration_time);
				if (String.IsNullOrEmpty(date))
					return DateTime.MinValue;
				DateTime dateTime = DateTime.Parse(date);
				return dateTime;
			}
		#endregion
		
		#region aimassist
			public static void injectAimAssistMultiplier(float aam ) {
				PlayerPrefs.SetFloat(StorageFields.aim_assist_multiplier, aam);
			}
			
			public static float retrieveAndDiminishAAMultiplier() {
				
				float aam = PlayerPrefs.GetFloat(StorageFields.aim_assist_multiplier);
				if (aam > 1f) {
					float returnAAM = aam;
					
					aam = aam * 0.85f;
					aam = Mathf.Clamp(aam, 1f, 2f);
					PlayerPrefs.SetFloat(StorageFields.aim_assist_multiplier, aam);
					return returnAAM;	
				} else {
					return 1f;
				}
			}
		#endregion
		
		#region offers
			public static int getRewindOffersMade() {
				return getGenericIntField(StorageFields.rewind_offer_count);
				
			}
			
			// Returns true if a offer can be made
			public static bool reportRewindOffer() {
				incrementGenericIntField(StorageFields.rewind_offer_count);
				if (getGenericIntField(StorageFields.rewind_offer_count) < 2) {
					return true;
				} else {
					return false;
				}
			}
			
			public static bool reportMultiplerIncentView() {
				incrementGenericIntField(StorageFields.multiplier_incent_views);
				if (getGenericIntField(StorageFields.multiplier_incent_views) < 2) {
					return true;
				} else {
					return false;
				}
			}
			
			public static bool reportMultiplierOffer() {
				incrementGenericIntField(StorageFields.multiplier_offer_count);
				if (getGenericIntField(StorageFields.multiplier_offer_count) < 2) {
					return true;
				} else {
					return false;
				}
			}
		#endregion
		
		#region multiplierstuff
			public static DateTime getTimeOfOldestPPBoost() {
				string multiplier = PlayerPrefs.GetString(StorageFields.pp_boost_previous_use_times);
                if (System.String.IsNullOrEmpty(multiplier)) {
                    return System.DateTime.MinValue;
                }

                char[] split_arr = new char[1] { '&' };
                string[] split = multiplier.Split(split_arr);
                if (split.Length == 0)
                {
                    return System.DateTime.MinValue;
                }

                List<System.DateTime> dates = new List<System.DateTime>();
                for (int i = 0; i < split.Length; i++)
                {
                    dates.Add(System.DateTime.Parse(split[i]));
                }

                dates.Sort();
                return (dates[0]);   
			}
			
			public static void recordPPBoostAtTime(DateTime date_time) {
				string multiplier = PlayerPrefs.GetString(StorageFields.pp_boost_previous_use_times);
                if (System.String.IsNullOrEmpty(multiplier)) {
                    multiplier = System.DateTime.MinValue.ToString();
                    for (int i = 0; i < 4; i++)
                    {
                        multiplier += "&" + System.DateTime.MinValue.ToString();
                    }
                }

                char[] split_arr = new char[1] {'&'};
                string[] split = multiplier.Split(split_arr);

                List<System.DateTime> dates = new List<System.DateTime>();
                for (int i = 0; i < split.Length; i++)
                {
                    dates.Add(System.DateTime.Parse(split[i]));
                }

                dates.Sort();
                dates[0] = date_time;

                string recompile = string.Empty;
                for (int i = 0; i < dates.Count; i++)
                {
                    if (i > 0) recompile += "&";
                    recompile += dates[i].ToString();
                }

                PlayerPrefs.SetString(StorageFields.pp_boost_previous_use_times, recompile);
			}
			
			public static void setPPBoostExpirationTime(DateTime exp_time) {
				string d = exp_time.ToString();
				PlayerPrefs.SetString(StorageFields.pp_boost_expiration_time, d);
			}
			
			public static DateTime getPPBoostExpirationTime() {
				string date = PlayerPrefs.GetString(StorageFields.pp_boost_expiration_time);
                if (!String.IsNullOrEmpty(date))
                {
                    DateTime dateTime = DateTime.Parse(date);
                    return dateTime;
                }
                else
                {
                    return DateTime.MinValue;
                }
			}
			
			public static void setPPBoostMultiplier( int multiplier ) {
				setGenericIntField(StorageFields.pp_boost_multiplier, multiplier);	
			}
			
			public static int getPPBoostMultiplier() {
				return getGenericIntField(StorageFields.pp_boost_multiplier);		
			}
		#endregion
		
		#region nagging
        
		public static bool shouldReportTossEvents() {
			int tossEvents = PlayerPrefs.GetInt(StorageFields.report_toss_events);
			if (tossEvents == 1) {
				return true;
			} else {
				return false;
			}
		}
		
		public static void resetRecordBreakingStreaksLost() {
			PlayerPrefs.SetInt(StorageFields.streaks_lost_since_rating, 0);
		}
		
		public static void reportRecordBreakingStreakLoss() {
			incrementGenericIntField(StorageFields.streaks_lost_since_rating);
		}
		
		public static int getRecordBreakingStreaksLost() {
			return getGenericIntField(StorageFields.streaks_lost_since_rating);
		}
		#endregion
	#endregion
	
}
