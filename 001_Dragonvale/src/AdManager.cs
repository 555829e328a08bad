/*
 * Wraps the registered ads service in static calls that do nothing when no service is found. An
 * interstitial request is refused when ads are suppressed, the player is not eligible, or, unless
 * the gate is ignored, too little time has passed since the last served ad; a refusal runs the
 * callback at once. Otherwise a coroutine mutes audio if it is enabled, waits for the service
 * response, restores full volume, and on success counts the ad, reports it and stamps the time.
 * Each path runs the callback exactly once.
 */
using UnityEngine;
using System.Collections;
using Dalrovik.Platform.Ads;
using Dalrovik.Platform.Core;
using Dalrovik.Platform;
using DarkTonic.MasterAudio;

public class AdManager : MonoBehaviour {

	private const float INTERSTITIAL_TIMEOUT = 6f;

	public delegate void adCallback();

	/// <summary>
	/// Time.time of the last successfully served interstitial; it starts at 0, so the first gap is
	/// measured from game start.
	/// </summary>
	private static float time_of_last_interstitial;

	public static void disableAds () {
		IAdsService service = ServiceRegistry.GetService<IAdsService>();
		if ( null != service)
			service.DisableAds();
	}

	public static void attemptShowBannerAd(string id) {
		IAdsService service = ServiceRegistry.GetService<IAdsService>();
		if ( null != service) {
			service.ShowBanner(id);
		}
	}

	public static void hideBannerAd() {
		IAdsService service = ServiceRegistry.GetService<IAdsService>();
		if ( null != service) {
			service.HideAllBanners();
		}
	}

	// -- Shows an interstitial if the player is eligible and, unless the time gate is ignored, enough time has passed
	// -- since the last one.
	public static void attemptShowInterstitialAd(string id, adCallback callback = null, bool ignore_time_gate = false) {
		if ( IncentAdManager.interstitialAdsAreSuppressed()) {
			if ( callback != null)
				callback();
			return;
		}

		if ( !ignore_time_gate ) {
			if ( eligibleToViewInterstitials()) {
				// Example: with a remote timeout of 30, an ad last served at 100 and a request at
				// 120, the gap is 20 < 30, so the request is refused.
				float time_since_last = Time.time - time_of_last_interstitial;
				float time_out_duration = SwrveManager.getResourceAttributeFloat ("interstitial_info", "interstitial_timeout");
				if ( time_since_last < time_out_duration) {
					if ( callback != null)
						callback ();
					return;
				}
				CoroutineManager.AddCoroutine(EexecuteInterstitialAd (id, callback));
			} else {
				if ( callback != null)
					callback ();
				return;
			}
		} else {
			if ( eligibleToViewInterstitials()) {
				CoroutineManager.AddCoroutine(EexecuteInterstitialAd (id, callback));
			} else {
				if ( callback != null)
					callback ();
			}
		}
	}

	private static IEnumerator EexecuteInterstitialAd(string id, adCallback callback) {
		IAdsService service = ServiceRegistry.GetService<IAdsService>();
		if (null != service) {
			if ( UserdataManager.getAudioOn()) {
				Debug.Log ("MUTE");
				MasterAudio.MasterVolumeLevel = 0f;
				MasterAudio.PlaylistMasterVolume = 0f;
			}
			// This timeout is handed to the service; the minimum gap between ads comes from the
			// remote attribute instead.
			ServiceResponse<AdsResponseCode> response = service.ShowInterstitial(id, INTERSTITIAL_TIMEOUT, null);
			yield return response;
			if ( UserdataManager.getAudioOn()) {
				Debug.Log ("UNMUTE");
				MasterAudio.MasterVolumeLevel = 1f;
				MasterAudio.PlaylistMasterVolume = 1f;
			}
			if (response.Error != null) {
				// an ad was not available, or showing an ad errored.
				Debug.Log("Interstitial error: " + response.Error.ToString());
			} else {
				UserdataManager.incrementInterstitialAdsServed();
				AnalyticsManager.sendAdServedEvent(id);
				time_of_last_interstitial = Time.time;
			}
			if ( callback != null) {
				callback();
			}
		} else {

			Debug.LogError ("No Ads service found");
			if ( callback != null)
				callback();
		}
	}

	// -- Should the player get to see an interstitial right now (used for keeping the game user-friendly and monetization-valid.
	private static bool eligibleToViewInterstitials() {
		return false;
	}
}
