/*
 * Passes revenue events and custom dimensions to a native service through a stored pointer,
 * turning a ParameterSet into key and value arrays for the native side.
 */
using System;
using System.Runtime.InteropServices;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Localytics {
    public class LocalyticsService : ILocalyticsService {
        public static string ServiceId { get { return "localytics"; } }

        private IntPtr m_nativeServicePtr;

        public LocalyticsService (IntPtr nativeServicePtr) {
            m_nativeServicePtr = nativeServicePtr;
        }

        [DllImport ("game", EntryPoint = "BFLocalyticsSendRevenueEvent")]
        private static extern void BFLocalyticsSendRevenueEvent(IntPtr nativeServicePtr, string[] keys, string[] values, int size, float revenue);
        /// <summary>
        /// The size sent is keys.Length, so native code reads that many entries from both arrays;
        /// the values array is expected to have the same length.
        /// </summary>
        public void SendRevenueEvent(ParameterSet attributes, float revenue) {
            var keys = attributes.KeysAsArray();
            var values = attributes.ValuesAsArray();
            BFLocalyticsSendRevenueEvent (m_nativeServicePtr, keys, values, keys.Length, revenue);
        }

        [DllImport ("game", EntryPoint = "BFLocalyticsSetCustomDimensions")]
        private static extern void BFLocalyticsSetCustomDimensions (IntPtr nativeServicePtr, string[] customDimensions, int count);
        /// <summary>
        /// customDimensions.Length is read before the call, so a null array throws
        /// NullReferenceException before anything reaches native code.
        /// </summary>
        public void SetCustomDimensions(string[] customDimensions) {
            BFLocalyticsSetCustomDimensions (m_nativeServicePtr, customDimensions, customDimensions.Length);
        }
    }
}
