/*
 * Builds named analytics events for ad, tutorial, toss, store, purchase and session activity, and
 * sends them through the analytics service looked up in ServiceRegistry. Each public send method
 * fills an AnalyticsEvent with its own fields and passes it to reportAnalyticsEvent. That method
 * appends a shared block of player-wide statistics before sending. Many counts are coarsened by
 * the PlaceInBucket overloads first. The powerup event is split over two calls kept in static
 * fields, and custom dimensions are stored through UserdataManager, then pushed as a whole set to
 * the localytics service.
 */
using UnityEngine;
using System;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Analytics;
using Dalrovik.Platform.Localytics;

public class AnalyticsManager : MonoBehaviour {
	/// <summary>
	/// Together with queued_powerup_event, this holds at most one pending BONUS_USED event between
	/// queuePowerupUsedEvent and sendQueuedPowerupUsedEvent. This flag, not a null check on the
	/// event, decides whether a send happens.
	/// </summary>
	private static Boolean powerup_event_is_queued = false;
	private static AnalyticsEvent queued_powerup_event;

	/// <summary>
	/// Does nothing when no analytics service is registered. Otherwise it pushes the stored custom
	/// dimensions first, so the localytics service already holds them when StartSession runs.
	/// </summary>
	public static void startSession () {
		IAnalyticsService analytics_service = ServiceRegistry.GetService <IAnalyticsService> ();
		if (analytics_service != null) {
			pushCustomDimensionsToLocalytics ();
			analytics_service.StartSession ();
		}
	}

	/// <summary>
	/// The five INCENT_VIDEO_* methods share one layout: the incentivised ad view count read at
	/// send time, the ad id from IncentAdManager, and the caller's placement string.
	/// </summary>
	public static void sendIncentVideoAvailableEvent (string placement) {
		AnalyticsEvent incent_video_available_event = new AnalyticsEvent ("INCENT_VIDEO_AVAILABLE");		
		int ads_viewed = UserdataManager.getIncentAdViews ();
		incent_video_available_event.Add ("ADS_VIEWED", ads_viewed);

		string giva_ad_id = IncentAdManager.getGIVAadID();
		incent_video_available_event.Add ("AD_ID", giva_ad_id);

		incent_video_available_event.Add ("PLACEMENT_ID", placement);
		reportAnalyticsEvent (incent_video_available_event);
	}

	public static void sendIncentVideoEngagedEvent (string placement) {
		AnalyticsEvent incent_video_engaged_event = new AnalyticsEvent ("INCENT_VIDEO_ENGAGED");				
		int ads_viewed = UserdataManager.getIncentAdViews ();
		incent_video_engaged_event.Add ("ADS_VIEWED", ads_viewed);

		string giva_ad_id = IncentAdManager.getGIVAadID();
		incent_video_engaged_event.Add ("AD_ID", giva_ad_id);

		incent_video_engaged_event.Add ("PLACEMENT_ID", placement);
		reportAnalyticsEvent (incent_video_engaged_event);
	}
	
	public static void sendIncentVideoOfferedEvent (string placement, bool response_bool) {
		// Sent when user is presented with option to watch a rewarded video
		AnalyticsEvent incent_video_offered_event = new AnalyticsEvent ("INCENT_VIDEO_OFFERED");				
		// Defaults to "Declined", so only a true response_bool reports "Accepted".
		string rewardedVid_response = "Declined";
		if (response_bool) { rewardedVid_response = "Accepted"; }
		incent_video_offered_event.Add ("RESPONSE", rewardedVid_response);

		int ads_viewed = UserdataManager.getIncentAdViews ();
		incent_video_offered_event.Add ("ADS_VIEWED", ads_viewed);

		string giva_ad_id = IncentAdManager.getGIVAadID();
		incent_video_offered_event.Add ("AD_ID", giva_ad_id);

		incent_video_offered_event.Add ("PLACEMENT_ID", placement);

		reportAnalyticsEvent (incent_video_offered_event);
	}
	
	public static void sendIncentVideoServedEvent (string placement, bool delivered_bool) {
		AnalyticsEvent incent_video_served_event = new AnalyticsEvent ("INCENT_VIDEO_SERVED");		
		incent_video_served_event.Add ("PRESENTED", delivered_bool);	// true if the video was properly presented				
		int ads_viewed = UserdataManager.getIncentAdViews ();
		incent_video_served_event.Add ("ADS_VIEWED", ads_viewed);
		string giva_ad_id = IncentAdManager.getGIVAadID();
		incent_video_served_event.Add ("AD_ID", giva_ad_id);

		incent_video_served_event.Add ("PLACEMENT_ID", placement);
		reportAnalyticsEvent (incent_video_served_event);
	}

	public static void sendIncentVideoClickedEvent (string placement) {
		AnalyticsEvent incent_video_clicked_event = new AnalyticsEvent ("INCENT_VIDEO_CLICKED");		
		int ads_viewed = UserdataManager.getIncentAdViews ();
		incent_video_clicked_event.Add ("ADS_VIEWED", ads_viewed);
		string giva_ad_id = IncentAdManager.getGIVAadID();
		incent_video_clicked_event.Add ("AD_ID", giva_ad_id);

		incent_video_clicked_event.Add ("PLACEMENT_ID", placement);
		reportAnalyticsEvent (incent_video_clicked_event);
	}

	/// <summary>
	/// The four tutorial methods differ only in event name. Each sends the single ACTION_TAKEN flag
	/// plus the core parameters.
	/// </summary>
	public static void sendItemTutorialEvent (Boolean action_taken) {
		AnalyticsEvent item_tutorial_event = new AnalyticsEvent ("ITEM_TUTORIAL_SHOWN");
		item_tutorial_event.Add ("ACTION_TAKEN", action_taken);
		reportAnalyticsEvent (item_tutorial_event);
	}

	public static void sendPowerupTutorialEvent (Boolean action_taken) {
		AnalyticsEvent powerup_tutorial_event = new AnalyticsEvent ("POWERUP_TUTORIAL_SHOWN");
		powerup_tutorial_event.Add ("ACTION_TAKEN", action_taken);
		reportAnalyticsEvent (powerup_tutorial_event);
	}

	public static void sendLevelTutorialEvent (Boolean action_taken) {
		AnalyticsEvent level_tutorial_event = new AnalyticsEvent ("LEVEL_TUTORIAL_SHOWN");
		level_tutorial_event.Add ("ACTION_TAKEN", action_taken);
		reportAnalyticsEvent (level_tutorial_event);
	}

	public static void sendMultiplierTutorialEvent (Boolean action_taken) {
		AnalyticsEvent multiplier_tutorial_event = new AnalyticsEvent ("MULTIPLIER_TUTORIAL_SHOWN");
		multiplier_tutorial_event.Add ("ACTION_TAKEN", action_taken);
		reportAnalyticsEvent (multiplier_tutorial_event);
	}

	/// <summary>
	/// A call without a preceding queuePowerupUsedEvent returns at once and sends nothing.
	/// </summary>
	public static void sendQueuedPowerupUsedEvent (Boolean next_shot_made) {
		if (!powerup_event_is_queued) { return; }
		// Adds the shot result to the event built earlier, so the event carries both the powerup
		// chosen and whether the next shot hit.
		queued_powerup_event.Add ("HIT_AFTER_USED", next_shot_made);
		reportAnalyticsEvent (queued_powerup_event);
		Debug.Log ("sendQueuedPowerupUsedEvent");
		// Clearing the flag after reporting means a second call for the same powerup is a no-op.
		// The stale event object stays in the field until the next queue call replaces it.
		powerup_event_is_queued = false;
	}

	/// <summary>
	/// Replaces any event still pending, so if this is called twice before a send, only the later
	/// powerup is reported.
	/// </summary>
	public static void queuePowerupUsedEvent (string powerup) {
		queued_powerup_event = new AnalyticsEvent ("BONUS_USED");
		// LEVEL is captured when the powerup is queued. The core parameters are added only at send
		// time, so they reflect the state after the following shot.
		string incomingLevel = LevelLoader.incomingLevel ();
		queued_powerup_event.Add ("LEVEL", incomingLevel);
		queued_powerup_event.Add ("ITEM_BOUGHT", powerup);

		powerup_event_is_queued = true;
	}

	/// <summary>
	/// The caller's previous_version string goes out unchanged as USER_UPDATE_VERSION.
	/// </summary>
	public static void sendSessionStartEvent (string previous_version) {
		AnalyticsEvent session_start_event = new AnalyticsEvent ("SESSION_START");
		session_start_event.Add ("USER_UPDATE_VERSION", previous_version);
		reportAnalyticsEvent (session_start_event);
	}

	/// <summary>
	/// Sends one PAPER_TOSSED event per throw, mixing the throw's own values with streak and
	/// time-since counters read from UserdataManager at call time.
	/// </summary>
	public static void sendObjectTossedEvent (float fan_speed, bool hit, int pp_awarded, string ball_type, float seconds_spent) {
		AnalyticsEvent object_tossed_event = new AnalyticsEvent ("PAPER_TOSSED");

		// fan speed to 2 decimal places
		object_tossed_event.Add ("FAN_SPEED", fan_speed, 2);	
		object_tossed_event.Add ("SCORED", hit);
		object_tossed_event.Add ("PAPER_POINT_AWARD", pp_awarded);
		string incomingLevel = LevelLoader.incomingLevel();
		object_tossed_event.Add("LEVEL", incomingLevel);
		object_tossed_event.Add ("BALL_TYPE", ball_type);

		// bucket time spent to the nearest quarter second
		float time_spent_seconds = PlaceInBucket (seconds_spent, 0.25f, 0, 20);
		// TIME_SPENT is sent as the text of the bucketed float. For example, 3.4 seconds becomes
		// 3.5 and 27 seconds is clamped to 20.
		object_tossed_event.Add ("TIME_SPENT", time_spent_seconds.ToString());

		int successive_shots_made = UserdataManager.getSuccessiveShotsMade();
		object_tossed_event.Add ("HIT_STREAK", successive_shots_made);
		int successive_shots_missed = UserdataManager.getSuccessiveShotsMissed();
		object_tossed_event.Add ("MISS_STREAK", successive_shots_missed);

		// The argument 10 is passed straight to getRollingHitPercentage. The result is added with
		// 2 decimal places, like FAN_SPEED.
		float rolling_hit_percentage = UserdataManager.getRollingHitPercentage(10);
		object_tossed_event.Add ("ROLLING_HIT_PERCENT", rolling_hit_percentage, 2);

		// The value reported as THROWS_SINCE_LAST_HIGH_SCORE comes from getShotsSinceHiScore and
		// is floored to a multiple of 5, so 12 becomes 10.
		Int32 shots_since_last_purchase = UserdataManager.getShotsSinceHiScore();
		int shots_since_last_purchase_bucketed = PlaceInBucket (shots_since_last_purchase, 5);
		object_tossed_event.Add ("THROWS_SINCE_LAST_HIGH_SCORE", shots_since_last_purchase_bucketed);
		
		// Floored to a multiple of 5 minutes, so 14 minutes becomes 10.
		Int32 minutes_since_last_hi_score = UserdataManager.getMinutesSinceHiScore();
		int minutes_since_last_hi_score_bucketed = PlaceInBucket (minutes_since_last_hi_score, 5);
		object_tossed_event.Add ("TIME_SINCE_LAST_HIGH_SCORE", minutes_since_last_hi_score_bucketed);

		// Reads the shots since the last throwable purchase and buckets them by 10,
		// so 13 becomes 10 here.
		Int32 shots_since_last_upgrade_equipped = UserdataManager.getShotsSinceThrowablePurchased();
		int shots_since_last_upgrade_bucketed = PlaceInBucket (shots_since_last_upgrade_equipped, 10);
		object_tossed_event.Add ("THROWS_SINCE_LAST_UPGRADE", shots_since_last_upgrade_bucketed);

		// Floored to a multiple of 10 minutes, so 27 minutes becomes 20.
		Int32 minutes_since_last_upgrade_equipped = UserdataManager.getMinutesSinceThrowablePurchased();
		int minutes_since_last_upgrade_bucketed = PlaceInBucket (minutes_since_last_upgrade_equipped, 10);
		object_tossed_event.Add ("TIME_SINCE_LAST_UPGRADE", minutes_since_last_upgrade_bucketed);

		// The aim assist amount is read from a remote resource attribute and rounded to the
		// nearest whole number, so 2.4 is sent as 2.
		float aa_amount = SwrveManager.getResourceAttributeFloat ("aim_assist", "assist_amount");
		object_tossed_event.Add ("AIM_ASSIST", Mathf.RoundToInt(aa_amount));
		
		reportAnalyticsEvent (object_tossed_event);
	}

	/// <summary>
	/// ITEM_TYPE is "throwable" when throwable is true and "powerup" otherwise. CURRENCY_NAME is
	/// always "PaperPoints".
	/// </summary>
	public static void sendPaperPointsSpentEvent (int currency_spent, string item_name, bool throwable) {
		AnalyticsEvent soft_currency_spend_event = new AnalyticsEvent ("SOFT_CURRENCY_SPEND");
		soft_currency_spend_event.Add ("CURRENCY_AMOUNT", currency_spent);
		soft_currency_spend_event.Add ("CURRENCY_NAME", "PaperPoints");
		soft_currency_spend_event.Add ("ITEM_BOUGHT", item_name);
		string item_type = "powerup";
		if (throwable) { item_type = "throwable"; }
		soft_currency_spend_event.Add ("ITEM_TYPE", item_type);
		// The balance is read at call time, so AMOUNT_LEFT is the post-spend amount only if the
		// caller has already deducted currency_spent.
		int currency_after_spend = UserdataManager.getPaperPoints();
		soft_currency_spend_event.Add ("AMOUNT_LEFT", currency_after_spend);
		reportAnalyticsEvent (soft_currency_spend_event);
	}

	/// <summary>
	/// Both CURRENCY_BOUGHT and ITEM_AMOUNT carry currency_purchased, and ITEM_TYPE falls back to
	/// "AdBuyout" whenever paper_point_purchase is false.
	/// </summary>
	public static void sendIAPSuccessEvent (string iap_id, bool paper_point_purchase, float usd_value, int currency_purchased) {
		AnalyticsEvent iap_success_event = new AnalyticsEvent ("IAP_SUCCESS");
		// IAP_ID carries the store SKU looked up from iap_id, while ITEM_NAME further down carries
		// iap_id itself.
		string iap_sku = IAPManager.getProductSKU (iap_id);
		iap_success_event.Add ("IAP_ID", iap_sku);
		// The display name is resolved from the localization key formed by appending "_name" to
		// iap_id.
		string iap_name = LocalizationManager.getResolvedText (iap_id + "_name", null);
		iap_success_event.Add ("IAP_NAME", iap_name);
		iap_success_event.Add ("VALUE", usd_value, 2);
		string receiving_item_type = "AdBuyout";
		if (paper_point_purchase) { receiving_item_type = "PaperPoints"; }
		iap_success_event.Add ("ITEM_TYPE", receiving_item_type);
		iap_success_event.Add ("ITEM_NAME", iap_id);
		iap_success_event.Add ("CURRENCY_BOUGHT", currency_purchased);
		iap_success_event.Add ("ITEM_AMOUNT", currency_purchased);
		// The pre-purchase balance is recovered by subtracting the purchase from the current
		// balance, which holds only if that balance already includes it. For example, 250 current
		// minus 100 bought gives 150, floored to 100.
		Int32 current_PPs = UserdataManager.getPaperPoints();
		int last_PP_amount = current_PPs - currency_purchased;
		int ppa_pre_purchase = PlaceInBucket (last_PP_amount, 100);
		iap_success_event.Add ("ITEM_AMOUNT_PREV", ppa_pre_purchase);
					
		reportAnalyticsEvent (iap_success_event);
	}

	
	/// <summary>
	/// These two first-open events carry no fields of their own, only the core parameters appended
	/// on report.
	/// </summary>
	public static void sendFirstOpenStoreEvent () {
		AnalyticsEvent first_open_store_event = new AnalyticsEvent ("FIRST_OPEN_STORE");
		reportAnalyticsEvent (first_open_store_event);
	}

	public static void sendFirstOpenIAPStoreEvent () {
		AnalyticsEvent first_open_iap_store_event = new AnalyticsEvent ("FIRST_OPEN_IAP");
		reportAnalyticsEvent (first_open_iap_store_event);
	}

	/// <summary>
	/// The ad unit id is forwarded unchanged as AD_UNIT.
	/// </summary>
	public static void sendAdServedEvent (string id) {
		AnalyticsEvent ad_served_event = new AnalyticsEvent ("AD_VIEWED");
		ad_served_event.Add ("AD_UNIT", id);
		reportAnalyticsEvent (ad_served_event);
	}
	
	/// <summary>
	/// Minutes played are reported at whole-minute resolution and capped at 30, so 45 minutes is
	/// sent as 30.
	/// </summary>
	public static void sendRatingPromptEvent () {
        AnalyticsEvent rating_prompt_event = new AnalyticsEvent("RATING_PROMPT");
		int minutes_played = UserdataManager.getMinutesPlayed();
		// Because minutes_played is an int, this resolves to the int overload with bounds:
		// floor(minutes / 1) * 1, then clamped to 0..30.
		minutes_played = PlaceInBucket(minutes_played, 1f, 0, 30);
        rating_prompt_event.Add("MINUTES_PLAYED", minutes_played);
        reportAnalyticsEvent(rating_prompt_event);
    }

	/// <summary>
	/// TIME_TO_COMPLETE is the raw total minutes played, not bucketed, and the tutorial id is
	/// always "floating_tutorial".
	/// </summary>
	public static void sendTutorialCompleteEvent() {
		AnalyticsEvent tutorial_event = new AnalyticsEvent("TUTORIAL_COMPLETE");	
		int minutes_played = UserdataManager.getMinutesPlayed();		
		tutorial_event.Add("TIME_TO_COMPLETE", minutes_played);
		string tutorial_id = "floating_tutorial";
		tutorial_event.Add("TUTORIAL_ID", tutorial_id);
		reportAnalyticsEvent(tutorial_event);
	}
	
	/// <summary>
	/// Only the listed keys are stored. Any other key logs an error and is dropped.
	/// </summary>
	public static void setCustomDimension (String key, String value, bool push_to_localytics = true) {
		if (key == "ads_removed" ||
		    key == "iap_count" ||
		    key == "iap_amount" ||
		    key == "ab_test_group" ||
		    key == "first_level" ||
		    key == "aim_assist" ||
		    key == "tutorial_complete" ||
		    key == "time_to_complete_tutorial" ||
		    key == "report_toss_events" ||
		    key == "swipe_arrow_visible" ||
		    key == "missions_completed" 
		    ) {
			UserdataManager.setCustomDimension (key, value);
		}
		else {
			// The push below still runs for an unrecognised key, resending the unchanged stored
			// set.
			Debug.LogError ("Custom Dimension " + key + " not recognized");
		}


		// this a wrapper for Localytics CD method, optional boolean to update dims
		if (push_to_localytics) {
			pushCustomDimensionsToLocalytics ();
		}
	}

	/// <summary>
	/// Sends every stored dimension at once, as the array returned by UserdataManager, rather than
	/// only the one just changed.
	/// </summary>
	private static void pushCustomDimensionsToLocalytics () {
		String[] custom_dims_array = UserdataManager.getCustomDimensions ();
		setCustomDimensions (custom_dims_array);
	}


	/// <summary>
	/// When no localytics service is registered, the dimensions are silently not sent.
	/// </summary>
	private static void setCustomDimensions (String[] custom_dimensions_array) {
		ILocalyticsService localytics_service = ServiceRegistry.GetService<ILocalyticsService>();
		if (localytics_service != null) {			
			localytics_service.SetCustomDimensions (custom_dimensions_array);

		}
	}

	// Wrapper for Dalrovik-Platform reportAnalyticsEvent function
	private static void reportAnalyticsEvent (AnalyticsEvent a_event) {
		// When no analytics service is registered, the event is dropped and no core parameters are
		// added.
		IAnalyticsService analytics_service = ServiceRegistry.GetService <IAnalyticsService> ();
		if (analytics_service != null) {
			Debug.Log("Analytics Service exists, FIRING EVENT");
			// The shared fields are added to the caller's event object here, right before sending,
			// so their values are those current at send time.
			appendCoreParameters(a_event);
			analytics_service.SendEvent (a_event);
		}
	}

	/// <summary>
	/// Adds the same player-wide statistics to whichever event is being sent. Most counters are
	/// floored into buckets, while streak, spend count and session count go out raw.
	/// </summary>
	private static void appendCoreParameters(AnalyticsEvent a_event) {
		// append these core params to every event

		// REMOVED ADS?
		Boolean removed_ads = IAPManager.adBuyoutPurchased();
		// Sent as the strings "TRUE" or "FALSE" rather than as a boolean.
		a_event.Add ("REMOVED_ADS", removed_ads? "TRUE" : "FALSE");
		
		// ADS OFFERED			
		Int32 ads_offered = UserdataManager.getIncentAdOffers();
		a_event.Add ("INCENT_AD_OFFERS", ads_offered);
		
		// ADS VIEWED
		Int32 ads_viewed = UserdataManager.getIncentAdViews();
		a_event.Add ("INCENT_AD_VIEWS", ads_viewed);

		// TOTAL TOSSES		
		Int32 tosses = UserdataManager.getTotalObjectsThrown();
		// Floored to a multiple of 20, so 57 tosses is sent as 40.
		int tosses_bucketed = PlaceInBucket (tosses, 20);
		a_event.Add ("TOTAL_TOSSES", tosses_bucketed);
		
		// TOTAL HITS		
		Int32 hits = UserdataManager.getTotalShotsMade();
		int hits_bucketed = PlaceInBucket (hits, 20);
		a_event.Add ("TOTAL_HITS", hits_bucketed);	
		
		// HIGH STREAK		
		Int32 high_streak = UserdataManager.getBestStreakAmongAllLevels();
		a_event.Add ("HIGH_STREAK", high_streak);
		
		// TOTAL TIME PLAYING		
		Int32 minutes_played = UserdataManager.getMinutesPlayed();		
		// Floored to a multiple of 3, so 10 minutes is sent as 9.
		int minutes_bucketed = PlaceInBucket (minutes_played, 3);
		a_event.Add ("TOTAL_TIME", minutes_bucketed);
		a_event.Add("SOFT_CURRENCY_NAME_1", "PaperPoints");
		
		// PPS EARNED		
		Int32 pps_earned = UserdataManager.getPaperPointsEarned();
		int pps_earned_bucketed = PlaceInBucket (pps_earned, 50);
		a_event.Add ("SOFT_CURRENCY_EARNED_1", pps_earned_bucketed);
		
		// PPS IN TOTAL		
		Int32 pps_spent = UserdataManager.getPaperPointsSpentInTotal();
		int pps_spent_bucketed = PlaceInBucket (pps_spent, 50);
		a_event.Add ("SOFT_CURRENCY_SPENT_1", pps_spent_bucketed);
		
		// PPS ON DURABLES		
		Int32 pps_spent_on_durables = UserdataManager.getPaperPointsSpentOnThrowables();
		int pps_spent_on_durables_bucketed = PlaceInBucket (pps_spent_on_durables, 50);
		a_event.Add ("SOFT_CURRENCY_SPENT_DURABLES_1", pps_spent_on_durables_bucketed);
		
		// PPS ON POWERUPS		
		Int32 pps_spent_on_powerups = UserdataManager.getPaperPointsSpentOnPowerups();
		// Powerup spending uses buckets of 25, finer than the 50 used for the other currency
		// totals.
		int pps_power_bucketed = PlaceInBucket (pps_spent_on_powerups, 25);
		a_event.Add ("SOFT_CURRENCY_SPENT_POWERUPS_1", pps_power_bucketed);
		
		// PPS SPEND COUNT		
		Int32 pps_spend_count = UserdataManager.getPPPurchases();						
		a_event.Add ("SOFT_CURRENCY_SPEND_COUNT_1", pps_spend_count);
		
		// SESSION COUNT		
		Int32 session_count = UserdataManager.getSessionCount();												
		a_event.Add ("SESSION_COUNT", session_count);
		
		// INTERSTITIAL ADS SERVED COUNT
		Int32 interstitial_ads_served_count = UserdataManager.getInterstitialsServed();
		// Floored to a multiple of 5 and capped at 200, so 203 gives floor(40.6) * 5 = 200 and 260
		// is clamped to 200.
		int interstitial_ads_served_count_bucketed = PlaceInBucket (interstitial_ads_served_count, 5, 0, 200);
		a_event.Add("INTERSTITIAL_ADS_SERVED", interstitial_ads_served_count_bucketed);
	}

	// bucket the analytic values to give less variance in the data sent
	private static int PlaceInBucket (int rawScore, float bucketSize) {
		int floored_res = Mathf.FloorToInt(rawScore / bucketSize) * (int) bucketSize;					
		return floored_res;
	}

	/// <summary>
	/// Buckets the same way as the two-argument overload, then clamps the result into
	/// min_val..max_val.
	/// </summary>
	private static int PlaceInBucket (int rawScore, float bucketSize, int min_val, int max_val) {
		int floored_res = Mathf.FloorToInt(rawScore / bucketSize) * (int) bucketSize;	
		floored_res = Mathf.Clamp(floored_res, min_val, max_val);
		return floored_res;
	}

	/// <summary>
	/// Rounds to the nearest multiple of bucketSize instead of flooring, then clamps the result
	/// into min_val..max_val.
	/// </summary>
	private static float PlaceInBucket (float rawScore, float bucketSize, int min_val, int max_val) {
		// Works with the reciprocal of bucketSize. For 3.4 with a size of 0.25, x is 4, adj is
		// 13.6, the rounded value is 14, and 14 / 4 gives 3.5.
		float x = 1/ bucketSize;
		float adj = rawScore*x;
		float temp = Mathf.Round(adj);
		temp /= x;
		// values are cast for the bounds
		temp = Mathf.Clamp(temp, min_val, max_val);
		return temp;
	}

}
