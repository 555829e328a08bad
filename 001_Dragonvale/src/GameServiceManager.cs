using System.Collections;
using Dalrovik.Platform;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.GameCenter;
using Dalrovik.Platform.GoogleGame;
using UnityEngine;

/****
 * The Game Service Manager is an abstraction layer on top of the Google Game Services provided by the platform
 * These are the functions that should be used to trigger interactions with Google Game Services.
 * This is better than calling the Dalrovik Services directly, but arguably not as potent as registering an
 * IGoogleGameService observer, because there are moments when ggs interaction shouldn't happen.
 * 
 * For example, we need to check for Connection Prompt on every shot, but should only do so at moments when the shot
 * counts (which is not EVERY shot)
 */
public class GameServiceManager : MonoBehaviour {

	// =============================== ACHIEVEMENTS =================================
	
	/**** 
	 * Posts the achievement to the service by its achievement name
	 */
	public static void reportAchievement(AchievementsManager.AchievementSpecification achievement) {
		// With no service the unlock is only logged and is lost here; it can be sent again through
		// the achievement sync that runs after a successful login.
		IGoogleGameService _ggs_service = ServiceRegistry.GetService<IGoogleGameService>();
		
		if (_ggs_service != null) {
			Debug.Log("IGoogleGameService exists, attempting to POST achievement " + achievement.achievement_name);
			_ggs_service.UnlockAchievement(achievement.achievement_name);
		} else {
			Debug.Log("IGoogleGameService DOES NOT EXIST, cannot post achievement " + achievement.achievement_name);
		}		
	}
		
	/***
	 * This function will clear achievement progress for the current user. There is no undo. 
	 * Make sure you wish to call this.
	 */
	public static void resetAllAchievements() {
		// Unlike the other calls this looks up IGameCenterService, not IGoogleGameService; if no
		// such service is registered, nothing is reset and nothing is logged.
		IGameCenterService gameService_ = ServiceRegistry.GetService<IGameCenterService>();
		if (gameService_ != null) {
			gameService_.ResetAllAchievementProgress();
		}
	}
	
	// =============================== LEADERBOARDS =================================
	
	/**
	    posts scores to the platform's leaderboard backend. 
	*/
	public static void reportScoresToLeaderboards(int score, string level) {
		
		// Read before the service lookup; both lifetime totals are posted on every call alongside
		// the level score.
		int paperPointsTotal = UserdataManager.getPaperPointsEarned();
		int totalShotsMade = UserdataManager.getTotalShotsMade();

	    IGoogleGameService _ggs_service = ServiceRegistry.GetService<IGoogleGameService>();		

		if (_ggs_service!= null) {
			string levelKey = getLeaderboardKey(level);

			// The level score goes to the streak board for that level; the two lifetime boards use
			// fixed keys.
			_ggs_service.PostScore(score, levelKey);
			_ggs_service.PostScore(totalShotsMade, "ldr_total_lifetime_hits");
			_ggs_service.PostScore(paperPointsTotal, "ldr_total_lifetime_paper_points");
		}
	}	

	// ========================== LOGIN AND INTERFACE ===============================
	
	/**
	    returns true if the user is currently logged into the service
	*/
	public static bool isLoggedIn() {
		IGoogleGameService _ggs_service = ServiceRegistry.GetService<IGoogleGameService>();
		if (_ggs_service != null) {
			// A missing service counts as logged out.
			return _ggs_service.IsLoggedIn();
		}
		return false;
	}
	
	/**
	    Call login on the service if you wish to attempt the login flow
		both silent and !silent attempt the login, but silent mode will not show the login screens.
		
	*/
	public static void attemptLogIn(bool silent, showInterfaceCallback callback) {
		// Login, logout and the two UI screens run as coroutines because they wait on a
		// ServiceResponse; these entry points return before the result is known.
		CoroutineManager.AddCoroutine(executeLogIn(silent, callback));
	}
	
	/**
	  Callback required from ui functions showAchievements and showLeaderboard
	  This function should be called if the services ui fails because the user is not logged in
	  However, if the ui succeeds, the callback is not fired.
	*/
	public delegate void showInterfaceCallback();
		
	/**
	    If you wish to logout from the platform gamecenter service, use this function.
		When you call this function, the services will no longer be logged in, and show / get achievements
		and leaderboards can no longer be used. You must attempt a logIn in order to re-use those functions
	*/
	public static void attemptLogOut(showInterfaceCallback callback) {
		CoroutineManager.AddCoroutine(executeLogOut(callback));
	}
	
	// ================================= OUTSIDE WORLD =================================
	
	// Leaderboards and Achievements come directly from the platform services - just wrapping in externally safe code
	// They post results in an abstracted way, and offer an abstracted way to show the platform UI
	
	public static void attemptShowAchievements(showInterfaceCallback failure_callback) {
		CoroutineManager.AddCoroutine(executeShowAchievements(failure_callback));	
	}
	
	public static void attemptShowLeaderboards(string level, showInterfaceCallback failure_callback) {
		// Shows every leaderboard at once; level is accepted but not used to pick a board.
		CoroutineManager.AddCoroutine(executeShowLeaderboards(level, failure_callback));	
	}
	
	
	
	
	
	/******************** PRIVATE STATIC FUNCTIONS *************************/	
	
	static IEnumerator executeLogIn(bool silent, showInterfaceCallback callback) {
		IGoogleGameService _ggs_service = ServiceRegistry.GetService<IGoogleGameService>();
		Debug.Log("Attempting GGS Log in");
		if (_ggs_service != null ) {	
			ServiceResponse<GoogleGameResponseCode> response = _ggs_service.Login(silent);		
			yield return response;
			
			if (response.Error != null) {
				Debug.Log("GGS login error: " + response.Error.ToString());
			} else {
				Debug.Log("GGS login succesful, checking offline achievements");
				// Only after a successful login, so achievements earned while offline are
				// re-checked and posted once the service can accept them.
				AchievementsManager.checkAllAchievementsForGameServiceSync();
			}

			
		} else {
			Debug.LogError("No GGS service found");
			yield break;
		}
		
		// Runs after both a failed and a successful login, so the callback cannot tell which
		// happened; it is skipped only when the service is missing.
		if (callback != null) {
			callback();
		} 
	}
	
	static IEnumerator executeLogOut(showInterfaceCallback callback) {
		IGoogleGameService _ggs_service = ServiceRegistry.GetService<IGoogleGameService>();
		Debug.Log("Attempting GGS Log out");
		if (_ggs_service != null ) {	
			// Does not return errors, makes callback at end no matter what
			_ggs_service.Logout();		
		} else {
			Debug.LogError("No GGS service found");
			yield break;
		}
		
		// Logout gives no result, so the callback always runs once a service exists.
		if (callback != null) {
			callback();
		} 
	}
	
	static IEnumerator executeShowLeaderboards(string level, showInterfaceCallback failure_callback) {
		IGoogleGameService _ggs_service = ServiceRegistry.GetService<IGoogleGameService>();
			
		if (_ggs_service != null ) {
			Debug.Log("IGoogleGameService exists, attempting to show leaderboards");
			// On error the "please log in" popup is shown, then failure_callback is invoked with
			// no null check, so callers must always pass a callback.
			ServiceResponse<GoogleGameResponseCode> response = _ggs_service.DisplayAllLeaderboardsUI();		
			yield return response;
			
			if (response.Error != null) {
				showNotLoggedIn();	
				Debug.Log("GGS show leaderboards error: " + response.Error.ToString());
			    failure_callback();
			} 
		} else {
			// A missing service is treated the same as a failed UI call: popup first, then the
			// failure callback.
			showNotLoggedIn();	
			Debug.LogError("No GGS service found");
			failure_callback();
			yield break;
		}
	}
	
	
	static IEnumerator executeShowAchievements(showInterfaceCallback failure_callback) {
		IGoogleGameService _ggs_service = ServiceRegistry.GetService<IGoogleGameService>();
			
		if (_ggs_service != null ) {
			Debug.Log("IGoogleGameService exists, attempting to show achievements");
			// Same contract as the leaderboard screen: on success nothing is called back, only
			// failure is reported.
			ServiceResponse<GoogleGameResponseCode> response = _ggs_service.DisplayAchievementsUI();		
			yield return response;
			
			if (response.Error != null) {
				showNotLoggedIn();	
				Debug.Log("GGS show achievements error: " + response.Error.ToString());
				failure_callback();
			} 
		} else {
			showNotLoggedIn();	
			Debug.LogError("No GGS service found");
			failure_callback();
			yield break;
		}
	}
	
	private static void showNotLoggedIn() {
		LocalizationManager.LocalizedString title = new LocalizationManager.LocalizedString("login_ggs_title");
		LocalizationManager.LocalizedString body = new LocalizationManager.LocalizedString("login_ggs_body");
		LocalizationManager.LocalizedString button =new LocalizationManager.LocalizedString("login_ggs_button");
		// The popup text comes from the localization keys, so all three keys must exist in every
		// language.
		HUDRelay.ShowGenericPopup(title, body, button);
	}
  
	private static string getLeaderboardKey(string level) {
		// The level name is upper-cased, so "park" becomes the key "streak_PARK"; the names of the
		// boards on the service must match that casing.
		string middleSectionOfKey = level.ToUpper();
		string levelKey = "streak_" + middleSectionOfKey;
		return levelKey;
	}
}
