/*
 * Contract for an ads backend. Interstitials are shown by tag and report later through a
 * ServiceResponse coded by AdsResponseCode. Banners are shown, refreshed and hidden by tag and
 * return no result.
 */
using Dalrovik.Platform.Mpm;
using Dalrovik.Platform.Coroutines;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Ads
{
    public interface IAdsService
    {
        void SetTargetsChildren( bool targetsChildren );

        ServiceResponse<AdsResponseCode> ShowInterstitial(string tag, float timeout, ParameterSet additionalTargetingParameters);

        void ShowBanner(string tag);

        void RefreshBanner(string tag);

        void HideBanner(string tag);

        void HideAllBanners();

        void DisableAds();

        void SetBackgroundInterstitialEnabled(bool enabled);
    }
}
