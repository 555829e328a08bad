/*
 * Starts the platform layer by building each managed service wrapper and storing it in
 * ServiceRegistry under its interface, where GetService<T> later finds it. Each wrapper is built
 * the same way: BFCoreGetService hands back the native pointer for the wrapper's ServiceId, and
 * the wrapper's constructor receives it. A static flag makes repeated Start calls return at once.
 * Because Register replaces any entry under the same interface, registering again is harmless.
 */
using System;
using System.Runtime.InteropServices;
using Dalrovik.Platform.Ads;
using Dalrovik.Platform.Analytics;
using Dalrovik.Platform.ErrorReporting;
using Dalrovik.Platform.Facebook;
using Dalrovik.Platform.GameCenter;
using Dalrovik.Platform.GoogleGame;
using Dalrovik.Platform.GoogleVideoAds;
using Dalrovik.Platform.HockeyApp;
using Dalrovik.Platform.Http;
using Dalrovik.Platform.IAP;
using Dalrovik.Platform.Kochava;
using Dalrovik.Platform.Localytics;
using Dalrovik.Platform.Notification;
using Dalrovik.Platform.Social;
using Dalrovik.Platform.Swrve;
using Dalrovik.Platform.Twitter;
using Dalrovik.Platform.UI;

namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// The library's start: creates every service on its native pointer and registers it under its
    /// interface. A second call does nothing.
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// Set only after the last registration. If a constructor throws partway, the flag stays
        /// false, and a later Start runs every registration again, overwriting the wrappers already
        /// stored.
        /// </summary>
        private static bool s_started;

        /// <summary>
        /// Entry in the native "game" library that maps a service id string to that service's
        /// native pointer; every wrapper constructor below gets its pointer from here.
        /// </summary>
        [DllImport("game")]
        private static extern IntPtr BFCoreGetService(string serviceId);

        public static void Start()
        {
            // Stops a second Start from building new wrappers, which would replace the registered
            // ones and repeat any native setup their constructors do.
            if (s_started)
                return;

            // Each line looks up the native pointer, wraps it, and registers the wrapper under its
            // interface; later callers of GetService<IUIService> and the like get these exact
            // instances.
            ServiceRegistry.Register<IUIService>(new UIService(BFCoreGetService(UIService.ServiceId)));
            ServiceRegistry.Register<IInformationService>(new InformationService(BFCoreGetService(InformationService.ServiceId)));
            ServiceRegistry.Register<IGoogleGameService>(new GoogleGameService(BFCoreGetService(GoogleGameService.ServiceId)));
            ServiceRegistry.Register<IGameCenterService>(new GameCenterService(BFCoreGetService(GameCenterService.ServiceId)));
            ServiceRegistry.Register<IGoogleVideoAdsService>(new GoogleVideoAdsService(BFCoreGetService(GoogleVideoAdsService.ServiceId)));
            ServiceRegistry.Register<IAdsService>(new AdsService(BFCoreGetService(AdsService.ServiceId)));
            ServiceRegistry.Register<IIAPService>(new IAPService(BFCoreGetService(IAPService.ServiceId)));
            ServiceRegistry.Register<IAnalyticsService>(new AnalyticsService(BFCoreGetService(AnalyticsService.ServiceId)));
            ServiceRegistry.Register<ILocalyticsService>(new LocalyticsService(BFCoreGetService(LocalyticsService.ServiceId)));
            ServiceRegistry.Register<ISwrveService>(new SwrveService(BFCoreGetService(SwrveService.ServiceId)));
            ServiceRegistry.Register<INotificationService>(new NotificationService(BFCoreGetService(NotificationService.ServiceId)));
            ServiceRegistry.Register<IHttpService>(new HttpService(BFCoreGetService(HttpService.ServiceId)));
            ServiceRegistry.Register<ITwitterService>(new TwitterService(BFCoreGetService(TwitterService.ServiceId)));
            ServiceRegistry.Register<IKochavaService>(new KochavaService(BFCoreGetService(KochavaService.ServiceId)));
            ServiceRegistry.Register<IHockeyAppService>(new HockeyAppService(BFCoreGetService(HockeyAppService.ServiceId)));
            ServiceRegistry.Register<IErrorReportingService>(new ErrorReportingService(BFCoreGetService(ErrorReportingService.ServiceId)));
            ServiceRegistry.Register<IPhotoCacheService>(new PhotoCacheService(BFCoreGetService(PhotoCacheService.ServiceId)));
            ServiceRegistry.Register<IScoreCacheService>(new ScoreCacheService(BFCoreGetService(ScoreCacheService.ServiceId)));
            ServiceRegistry.Register<ISocialPersonCacheService>(new SocialPersonCacheService(BFCoreGetService(SocialPersonCacheService.ServiceId)));
            // FacebookService's constructor does native work, registering an authentication
            // callback and a serialized type binding, so a single Start also keeps that
            // registration from happening twice.
            ServiceRegistry.Register<IFacebookService>(new FacebookService(BFCoreGetService(FacebookService.ServiceId)));
            // Marks success only once all wrappers are registered.
            s_started = true;
        }
    }
}
