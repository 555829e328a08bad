/*
 * Forwards each call to a native function in the "game" library, passing first the native service
 * pointer received at construction. Banner calls and the two settings return nothing;
 * ShowInterstitial is the only asynchronous call. It creates a ServiceResponseHandle, gives native
 * code the handle's address together with the static OnResponseCallback, and returns the handle's
 * ServiceResponse, which is fulfilled when native code calls back. Boolean settings cross the
 * boundary as ints.
 */
using System;
using System.Runtime.InteropServices;
using AOT;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.Ads
{
    /// <summary>
    /// Wraps the native ads service: banners by tag, and interstitials answered through a callback.
    /// </summary>
    public class AdsService : IAdsService
    {
        public static string ServiceId { get { return "ads"; } }

        /// <summary>
        /// Opaque native pointer; managed code never reads it, only passes it back as the first
        /// argument of every native call.
        /// </summary>
        private IntPtr m_nativeServicePtr;

        private delegate void OnResponseDelegate(IntPtr handle, PlatformErrorInternal error);

        public AdsService(IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }

        [DllImport("game")]
        private static extern void BFAdsSetTargetsChildren(IntPtr nativeServicePtr, int targetsChildren);

        [DllImport("game")]
        private static extern void BFAdsShowInterstitial(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string tag, float timeout, int parametersLength, string[] keys, string[] values);

        [DllImport("game")]
        private static extern void BFAdsShowBanner(IntPtr nativeServicePtr, string tag);

        [DllImport("game")]
        private static extern void BFAdsRefreshBanner(IntPtr nativeServicePtr, string tag);

        [DllImport("game")]
        private static extern void BFAdsHideBanner(IntPtr nativeServicePtr, string tag);

        [DllImport("game")]
        private static extern void BFAdsHideAllBanners(IntPtr nativeServicePtr);

        [DllImport("game")]
        private static extern void BFAdsDisableAds(IntPtr nativeServicePtr);

        [DllImport("game")]
        private static extern void BFAdsSetBackgroundInterstitialEnabled(IntPtr nativeServicePtr, int enabled);

        /// <summary>
        /// Under AOT compilation native code can only call static methods marked with this
        /// attribute, so the pending response is found from the handle address instead of from an
        /// instance. When the address no longer resolves to a handle, the answer is dropped.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnResponseDelegate))]
        private static void OnResponseCallback(IntPtr handle, PlatformErrorInternal error)
        {
            var responseHandle = ServiceResponseHandle<AdsResponseCode>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                responseHandle.Fulfill(PlatformError<AdsResponseCode>.MakeFromInternal(error));
            }
        }

        public void SetTargetsChildren(bool targetsChildren)
        {
            // The native parameter is an int, so the flag is converted with the ToInt32 extension.
            BFAdsSetTargetsChildren(m_nativeServicePtr, targetsChildren.ToInt32());
        }

        /// <summary>
        /// Null targeting parameters are passed as none.
        /// </summary>
        public ServiceResponse<AdsResponseCode> ShowInterstitial(string tag, float timeout, ParameterSet additionalTargetingParameters)
        {
            var responseHandle = new ServiceResponseHandle<AdsResponseCode>();
            // Keys and values travel as two arrays whose entries must pair up by index; without
            // parameters both are empty, so native code receives a length of zero rather than null
            // arrays.
            var keys = additionalTargetingParameters == null ? new string[0] : additionalTargetingParameters.KeysAsArray();
            var values = additionalTargetingParameters == null ? new string[0] : additionalTargetingParameters.ValuesAsArray();
            BFAdsShowInterstitial(m_nativeServicePtr, responseHandle.GCHandleAsIntPtr, OnResponseCallback, tag, timeout, keys.Length, keys, values);
            return responseHandle.ServiceResponse;
        }

        public void ShowBanner(string tag)
        {
            BFAdsShowBanner(m_nativeServicePtr, tag);
        }

        public void RefreshBanner(string tag)
        {
            BFAdsRefreshBanner(m_nativeServicePtr, tag);
        }

        public void HideBanner(string tag)
        {
            BFAdsHideBanner(m_nativeServicePtr, tag);
        }

        public void HideAllBanners()
        {
            BFAdsHideAllBanners(m_nativeServicePtr);
        }

        public void DisableAds()
        {
            BFAdsDisableAds(m_nativeServicePtr);
        }

        public void SetBackgroundInterstitialEnabled(bool enabled)
        {
            BFAdsSetBackgroundInterstitialEnabled(m_nativeServicePtr, enabled.ToInt32());
        }
    }
}
