/*
 * Static state drives rewarded video ads from the Google video ads service. preloadAd must succeed
 * and set video_is_preloaded before attemptShowIncentVideo will play anything. Each show clears
 * that flag, so each video needs its own preload. Audio is muted for the length of the ad when the
 * player has sound on. After a successful view, a 60-second timer keeps seen_video_recently set,
 * and interstitialAdsAreSuppressed reports that flag.
 */
using UnityEngine;
using System.Collections;

using Dalrovik.Platform;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.GoogleVideoAds;
using Dalrovik.Platform.Coroutines;

using DarkTonic.MasterAudio;


public class IncentAdManager : MonoBehaviour
{
  private static bool video_is_preloaded = false;

  private static bool seen_video_recently = false;
  /// <summary>
  /// Counts successful views; each cooldown timer remembers its own number so it can tell whether a
  /// later view has started.
  /// </summary>
  private static int s_videos_seen = 0;

    public static bool interstitialAdsAreSuppressed()
    {
      return seen_video_recently;
    }

    public static bool isVideoAvailable()
    {
        return video_is_preloaded;
    }

    // Public Interface
    public static void preloadAd( AdManager.adCallback callback )
    {
        CoroutineManager.AddCoroutine(EPreloadAd(callback));
    }

    static IEnumerator EPreloadAd( AdManager.adCallback success_callback )
    {
        Debug.Log("preloading...");
        IGoogleVideoAdsService service = ServiceRegistry.GetService<IGoogleVideoAdsService>();
        if ( service != null )
        {
            Debug.Log("service found, firing the preload call");
            ServiceResponse<GoogleVideoAdsResponseCode> response = service.PreloadAd( getGIVAadID() );
            yield return response;

            Debug.Log("Ad is preloaded, firing callback!");
            // Only an error-free preload sets the flag and fires the callback. An error leaves the
            // flag as it was and calls nothing.
            if (response.Error == null)
            {
                Debug.Log("No error in preload response, firing callback");
                video_is_preloaded = true;
                if (success_callback != null)
                {
                    success_callback();
                }
            }
            else
            {
                Debug.Log("Error in preload response: " + response.Error.Code);
            }
        }
        else
        {
            Debug.Log("No GIVA service to preload with");
            video_is_preloaded = false;
        }
    }

    public static void attemptShowIncentVideo(AdManager.adCallback success_callback, AdManager.adCallback failure_callback)
    {
        // Returns without calling either callback, so callers must check isVideoAvailable first.
        if (!IncentAdManager.video_is_preloaded)
        {
            Debug.LogError("Video is not preloaded when calling show...this shouldn't happen");
            return;
        }

        CoroutineManager.AddCoroutine(EExecuteIncentVideo(success_callback, failure_callback));
    }

    static IEnumerator EwaitForNextVideoAvailability()
    {
      seen_video_recently = true;
      // Example: views at 0s (video 1) and 30s (video 2). At 60s the first timer sees 1 ≠ 2 and
      // leaves the flag set; at 90s the second clears it.
      int video = ++s_videos_seen;

      // wait 60 seconds
      yield return new TimeRoutine(60f);

      // A later video's wait keeps the flag set.
      if (video == s_videos_seen)
        seen_video_recently = false;
    }

    static IEnumerator EExecuteIncentVideo( AdManager.adCallback success_callback, AdManager.adCallback failure_callback )
    {
        IGoogleVideoAdsService service = ServiceRegistry.GetService<IGoogleVideoAdsService>();
        if ( service != null )
        {
            // set the video preloaded flag to false
          video_is_preloaded = false;

          // mute the sounds
          if (UserdataManager.getAudioOn())
          {
            Debug.Log("MUTE");
            // Master and playlist volume drop to 0 only when audio is on. They are restored to 1
            // after the ad under the same check, which is read again after the ad.
            DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel = 0;

            DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = 0;
          }

            // track that an incent ad is about to be offered
            UserdataManager.incentAdOffered();

            // execute the ad
            ServiceResponse<GoogleVideoAdsResponseCode, RewardItem> response = service.ShowIncentivizedVideoAd( getGIVAadID() );
            yield return response;

            // then unmute
            if (UserdataManager.getAudioOn())
            {
              Debug.Log("UNMUTE");
              DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel = 1;

              DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = 1;
            }

            // Only an error-free response counts as a view, starts the cooldown and fires success;
            // otherwise the failure callback runs.
            if (response.Error != null)
            {
                Debug.Log("Incent video ad error: " + response.Error.ToString());
              if (failure_callback != null)
              {
                failure_callback();
              }
            }
            else
            {
                // record that an ad was actually viewed
                UserdataManager.incentAdViewed();

                // alert Analytics that an incent video ad was served
                AnalyticsManager.sendAdServedEvent("incent_video");

                CoroutineManager.AddCoroutine(EwaitForNextVideoAvailability());

                if (success_callback != null)
                {
                  success_callback();
                }
            }
        }
        else
        {
            Debug.LogError("No Ads service found");
            if (failure_callback != null)
            {
              failure_callback();
            }
            yield break;
        }

    }

    public static string getGIVAadID()
    {
        return "YOUR_AD_UNIT_ID";
    }
}
