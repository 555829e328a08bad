/*
 * Wraps a native key-value information service and the advertising id lookup. Only the string
 * Query reaches native code; every typed Query fetches that text through Text and parses it with
 * the invariant culture, so the device locale never changes how numbers are read. The advertising
 * id comes either asynchronously, through a response handle and a static callback, or at once;
 * both forms build an AdvertisingInfo only when the error is null.
 */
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
            // On success the id is wrapped in a new AdvertisingInfo; on any error the response
            // carries the error and a null info. An unresolvable handle drops the answer.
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
            // A missing key gives null text, and int.TryParse then returns false with rval 0; "42"
            // or " -7 " parse, "4.2" does not.
            return int.TryParse(Text(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out rval);
        }

        public bool Query(string key, out ulong rval)
        {
            return ulong.TryParse(Text(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out rval);
        }

        public bool Query(string key, out bool rval)
        {
            // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
            // whitespace, but not "1" or "0".
            return bool.TryParse(Text(key), out rval);
        }

        public bool Query(string key, out float rval)
        {
            // NumberStyles.Float allows a decimal point and an exponent but no thousands
            // separator, so "1.5e3" reads as 1500 while "1,500" fails.
            return float.TryParse(Text(key), NumberStyles.Float, CultureInfo.InvariantCulture, out rval);
        }

        public bool Query(string key, out double rval)
        {
            return double.TryParse(Text(key), NumberStyles.Float, CultureInfo.InvariantCulture, out rval);
        }

        // The native answer, or null when the key has none.
        private string Text(string key)
        {
            string text;
            // The success flag is discarded; a missing key shows up later as the parse failing.
            Query(key, out text);
            return text;
        }
    }
}
