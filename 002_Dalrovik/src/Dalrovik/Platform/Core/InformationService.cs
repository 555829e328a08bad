using System;
using System.Globalization;
using System.Runtime.InteropServices;
using AOT;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// Wraps the native information service. Every key is answered natively as text and read here
    /// as the type asked for.
    /// </summary>
    public class InformationService : IInformationService
    {
        public static string ServiceId { get { return "information"; } }

        private IntPtr m_nativeServicePtr;

        private delegate void OnAdvertisingInformationDelegate(IntPtr handle, PlatformErrorInternal error, string advertisingId);

        public InformationService(IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }

        [DllImport("game")]
        private static extern int BFInformationQuery(IntPtr nativeServicePtr, string key, out string value);

        [DllImport("game")]
        private static extern void BFInformationGetAdvertisingInformation(IntPtr nativeServicePtr, IntPtr handle, OnAdvertisingInformationDelegate callback);

        [DllImport("game")]
        private static extern PlatformErrorInternal BFInformationGetAdvertisingInformationNow(IntPtr nativeServicePtr, out string advertisingId);

        [MonoPInvokeCallback(typeof(OnAdvertisingInformationDelegate))]
        private static void OnAdvertisingInformationCallback(IntPtr handle, PlatformErrorInternal error, string advertisingId)
        {
            var responseHandle = ServiceResponseHandle<InformationResponseCode, AdvertisingInfo>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                responseHandle.Fulfill(PlatformError<InformationResponseCode>.MakeFromInternal(error), error == null ? new AdvertisingInfo { AdvertisingId = advertisingId } : null);
            }
        }

        public ServiceResponse<InformationResponseCode, AdvertisingInfo> GetAdvertisingInformation()
        {
            var responseHandle = new ServiceResponseHandle<InformationResponseCode, AdvertisingInfo>();
            BFInformationGetAdvertisingInformation(m_nativeServicePtr, responseHandle.GCHandleAsIntPtr, OnAdvertisingInformationCallback);
            return responseHandle.ServiceResponse;
        }

        public PlatformError<InformationResponseCode> GetAdvertisingInformation(out AdvertisingInfo advertisingInfo)
        {
            string advertisingId;
            var error = PlatformError<InformationResponseCode>.MakeFromInternal(BFInformationGetAdvertisingInformationNow(m_nativeServicePtr, out advertisingId));
            advertisingInfo = error == null ? new AdvertisingInfo { AdvertisingId = advertisingId } : null;
            return error;
        }

        public bool Query(string key, out string rval)
        {
            return BFInformationQuery(m_nativeServicePtr, key, out rval).ToBool();
        }

        public bool Query(string key, out int rval)
        {
            string text;
            Query(key, out text);
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out rval);
        }

        public bool Query(string key, out ulong rval)
        {
            string text;
            Query(key, out text);
            return ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out rval);
        }

        public bool Query(string key, out bool rval)
        {
            string text;
            Query(key, out text);
            return bool.TryParse(text, out rval);
        }

        public bool Query(string key, out float rval)
        {
            string text;
            Query(key, out text);
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out rval);
        }

        public bool Query(string key, out double rval)
        {
            string text;
            Query(key, out text);
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out rval);
        }
    }
}
