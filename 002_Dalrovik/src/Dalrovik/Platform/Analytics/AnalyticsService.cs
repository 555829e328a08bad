/*
 * Forwards analytics calls to native functions in the "game" library, always passing the native
 * service pointer first. Each overload without a provider argument delegates to its ForProvider
 * form with a null provider id, except SendError(string, string), which calls native code directly
 * with null. Parameter sets and events are flattened into a key array, a matching value array and
 * a count. GetProviders is the only call that receives data back, through a callback that fills a
 * list reached by a GC handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.Analytics
{
    /// <summary>
    /// Wraps the native analytics service. A null provider id addresses every provider.
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        public static string ServiceId { get { return "analytics"; } }

        private IntPtr m_nativeServicePtr;

        /// <summary>
        /// SizeParamIndex = 1 tells the marshaller that namesLength holds the array's length, so it
        /// can build the managed string array from the native one.
        /// </summary>
        private delegate void GetProvidersDelegate(IntPtr handle, int namesLength, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] string[] names);

        public AnalyticsService(IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }

        [DllImport("game")]
        private static extern void BFAnalyticsStartSession(IntPtr nativeServicePtr);

        [DllImport("game")]
        private static extern void BFAnalyticsStopSession(IntPtr nativeServicePtr);

        [DllImport("game")]
        private static extern int BFAnalyticsIsSessionActive(IntPtr nativeServicePtr);

        [DllImport("game")]
        private static extern void BFAnalyticsGetProviders(IntPtr nativeServicePtr, IntPtr handle, GetProvidersDelegate callback);

        [DllImport("game")]
        private static extern void BFAnalyticsAssociateUserId(IntPtr nativeServicePtr, string providerId, string userId);

        [DllImport("game")]
        private static extern void BFAnalyticsAssociateUserInformation(IntPtr nativeServicePtr, string providerId, int length, string[] keys, string[] values);

        [DllImport("game")]
        private static extern void BFAnalyticsDisassociateUserInformation(IntPtr nativeServicePtr, string providerId, int length, string[] keys);

        [DllImport("game")]
        private static extern void BFAnalyticsSendEvent(IntPtr nativeServicePtr, string providerId, string eventName, int length, string[] keys, string[] values);

        [DllImport("game")]
        private static extern void BFAnalyticsSendError(IntPtr nativeServicePtr, string providerId, string errorName, string message);

        /// <summary>
        /// Static and attributed so native code can call it under AOT; the list is recovered from
        /// the handle address and the names appended, and nothing happens when the address does not
        /// resolve.
        /// </summary>
        [MonoPInvokeCallback(typeof(GetProvidersDelegate))]
        private static void GetProvidersCallback(IntPtr handle, int namesLength, string[] names)
        {
            GCHandle gcHandle;
            if (handle.GetGCHandle(out gcHandle))
            {
                ((List<string>)gcHandle.Target).AddRange(names);
            }
        }

        public void StartSession()
        {
            BFAnalyticsStartSession(m_nativeServicePtr);
        }

        public void StopSession()
        {
            BFAnalyticsStopSession(m_nativeServicePtr);
        }

        public bool IsSessionActive()
        {
            return BFAnalyticsIsSessionActive(m_nativeServicePtr).ToBool();
        }

        public List<string> GetProviders()
        {
            var providers = new List<string>();
            // Creates a GC handle to the list so its address can travel through native code and
            // back to GetProvidersCallback.
            var handle = GCHandle.Alloc(providers);
            BFAnalyticsGetProviders(m_nativeServicePtr, GCHandle.ToIntPtr(handle), GetProvidersCallback);
            // The handle is freed as soon as the native call returns, so only names delivered
            // before that return reach the list; the list is returned as filled at that moment.
            handle.Free();
            return providers;
        }

        public void AssociateUserId(string userId)
        {
            AssociateUserIdForProvider(null, userId);
        }

        public void AssociateUserIdForProvider(string providerId, string userId)
        {
            BFAnalyticsAssociateUserId(m_nativeServicePtr, providerId, userId);
        }

        public void AssociateUserInformation(ParameterSet userInformation)
        {
            AssociateUserInformationForProvider(null, userInformation);
        }

        public void AssociateUserInformationForProvider(string providerId, ParameterSet userInformation)
        {
            // Keys and values are read separately; the parameter set must yield them in the same
            // order, since native code pairs them by index.
            var keys = userInformation.KeysAsArray();
            BFAnalyticsAssociateUserInformation(m_nativeServicePtr, providerId, keys.Length, keys, userInformation.ValuesAsArray());
        }

        public void DisassociateUserInformation(List<string> keys)
        {
            DisassociateUserInformationForProvider(null, keys);
        }

        public void DisassociateUserInformationForProvider(string providerId, List<string> keys)
        {
            // The count is taken from the list itself, so it always matches the copied array's
            // length.
            BFAnalyticsDisassociateUserInformation(m_nativeServicePtr, providerId, keys.Count, keys.ToArray());
        }

        public void SendEvent(string eventName)
        {
            // The name alone becomes an event with no parameters added, which then follows the
            // same path as any other event.
            SendEventForProvider(null, new AnalyticsEvent(eventName));
        }

        public void SendEvent(AnalyticsEvent analyticsEvent)
        {
            SendEventForProvider(null, analyticsEvent);
        }

        public void SendEventForProvider(string providerId, AnalyticsEvent analyticsEvent)
        {
            var keys = analyticsEvent.KeysAsArray();
            BFAnalyticsSendEvent(m_nativeServicePtr, providerId, analyticsEvent.Name, keys.Length, keys, analyticsEvent.ValuesAsArray());
        }

        public void SendError(string errorName, string message)
        {
            BFAnalyticsSendError(m_nativeServicePtr, null, errorName, message);
        }

        public void SendError(AnalyticsError error)
        {
            SendErrorForProvider(null, error);
        }

        /// <summary>
        /// An AnalyticsError carries nothing but its type, which is sent as the error's name.
        /// </summary>
        public void SendErrorForProvider(string providerId, AnalyticsError error)
        {
            // The message argument is always null on this path.
            BFAnalyticsSendError(m_nativeServicePtr, providerId, error.GetType().Name, null);
        }
    }
}
