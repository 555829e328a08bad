/*
 * Wraps the native video-ad calls. ShowIncentivizedVideoAd and PreloadAd return a ServiceResponse
 * at once, passing a GC handle and a static callback. The callback later converts the native error
 * and, for a shown ad, builds a RewardItem before fulfilling the response. IsAdReady and
 * CancelPreload run synchronously and convert their native result directly, to a bool or to a
 * PlatformError.
 */
using System;
using System.Runtime.InteropServices;

using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.GoogleVideoAds
{
    public class GoogleVideoAdsService : IGoogleVideoAdsService
    {
        private IntPtr m_nativeServicePtr;

        public GoogleVideoAdsService(IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }

        public static string ServiceId { get { return "google_video_ads"; } }

        #region Native Callbacks

        /// <summary>
        /// currencyAmount and currencyType describe the reward and are used only when error is
        /// null.
        /// </summary>
        public delegate void OnAdFinishedDelegate(IntPtr handle, PlatformErrorInternal error, float currencyAmount, string currencyType);
        [AOT.MonoPInvokeCallback(typeof(OnAdFinishedDelegate))]
        public static void OnAdFinishedCallback(IntPtr handle, PlatformErrorInternal error, float currencyAmount, string currencyType)
        {
            var responseHandle = ServiceResponseHandle<GoogleVideoAdsResponseCode, RewardItem>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                RewardItem item = null;
                // A non-null error leaves item null, so a failed ad fulfils with no reward.
                if (error == null)
                {
                    item = new RewardItem();
                    item.currency = currencyType;
                    item.amount = currencyAmount;
                }
                responseHandle.Fulfill(PlatformError<GoogleVideoAdsResponseCode>.MakeFromInternal(error), item);
            }
        }

        public delegate void OnPreloadFinishedDelegate(IntPtr handle, PlatformErrorInternal error);
        [AOT.MonoPInvokeCallback(typeof(OnPreloadFinishedDelegate))]
        public static void OnPreloadFinishedCallback(IntPtr handle, PlatformErrorInternal error)
        {
            // Used only by PreloadAd, and passes on the error alone.
            var responseHandle = ServiceResponseHandle<GoogleVideoAdsResponseCode>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                responseHandle.Fulfill(PlatformError<GoogleVideoAdsResponseCode>.MakeFromInternal(error));
            }
        }
        #endregion

        #region DllImports
        [DllImport("game", EntryPoint = "BFGoogleVideoAdsShowIncentivizedVideoAd")]
        private static extern void BFGoogleVideoAdsShowIncentivizedVideoAd(IntPtr nativeServicePtr, IntPtr handle, OnAdFinishedDelegate callback, string adUnit);

        [DllImport("game", EntryPoint = "BFGoogleVideoAdsPreloadAd")]
        private static extern void BFGoogleVideoAdsPreloadAd(IntPtr nativeServicePtr, IntPtr handle, OnPreloadFinishedDelegate callback, string adUnit);

        /// <summary>
        /// The int flag is converted to bool by IsAdReady.
        /// </summary>
        [DllImport("game", EntryPoint = "BFGoogleVideoAdsIsAdReady")]
        private static extern int BFGoogleVideoAdsIsAdReady(IntPtr nativeServicePtr, string adUnit);

        /// <summary>
        /// Returns the error synchronously instead of through a callback.
        /// </summary>
        [DllImport("game", EntryPoint = "BFGoogleVideoAdsCancelPreload")]
        private static extern PlatformErrorInternal BFGoogleVideoAdsCancelPreload(IntPtr nativeServicePtr);
        
        #endregion

        #region IGoogleVideoAdsService

        public ServiceResponse<GoogleVideoAdsResponseCode, RewardItem> ShowIncentivizedVideoAd(string adUnit)
        {
            var result = new ServiceResponseHandle<GoogleVideoAdsResponseCode, RewardItem>();
            BFGoogleVideoAdsShowIncentivizedVideoAd(m_nativeServicePtr, result.GCHandleAsIntPtr, OnAdFinishedCallback, adUnit);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleVideoAdsResponseCode> PreloadAd(string adUnit)
        {
            var result = new ServiceResponseHandle<GoogleVideoAdsResponseCode>();
            BFGoogleVideoAdsPreloadAd(m_nativeServicePtr, result.GCHandleAsIntPtr, OnPreloadFinishedCallback, adUnit);
            return result.ServiceResponse;
        }
        public bool IsAdReady(string adUnit)
        {
            return BFGoogleVideoAdsIsAdReady(m_nativeServicePtr, adUnit).ToBool();
        }

        public PlatformError<GoogleVideoAdsResponseCode> CancelPreload()
        {
            PlatformErrorInternal pInternal = BFGoogleVideoAdsCancelPreload(m_nativeServicePtr);
            // Uses the same MakeFromInternal conversion that the asynchronous callbacks apply.
            PlatformError<GoogleVideoAdsResponseCode> error = PlatformError<GoogleVideoAdsResponseCode>.MakeFromInternal(pInternal);
            return error;
        }

        #endregion
    }

    /// <summary>
    /// Plain carrier filled by OnAdFinishedCallback from the callback's currencyType and
    /// currencyAmount.
    /// </summary>
    public class RewardItem
    {
        public string currency;
        public float amount;
    }
}
