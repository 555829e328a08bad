/*
 * Forwards events and identity data to a native service through a pointer stored at construction.
 * Each method is a thin synchronous call into the "game" library, and dictionaries are flattened
 * into parallel arrays first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.Kochava {
    public class KochavaService : IKochavaService {
        public static string ServiceId { get { return "kochava"; } }

        private IntPtr m_nativeServicePtr;

        public KochavaService (IntPtr nativeServicePtr) {
            m_nativeServicePtr = nativeServicePtr;
        }

        [DllImport ("game", EntryPoint = "BFKochavaSendEvent")]
        private static extern void BFKochavaSendEvent (IntPtr nativeServicePtr, string name, string value);
        public void SendEvent (string name, string value) {
            BFKochavaSendEvent (m_nativeServicePtr, name, value);
        }

        [DllImport ("game", EntryPoint = "BFKochavaSendRevenueEvent")]
        private static extern void BFKochavaSendRevenueEvent (IntPtr nativeServicePtr, float value);
        /// <summary>
        /// The float is passed through unchanged, with no check on its range or sign.
        /// </summary>
        public void SendRevenueEvent (float revenue) {
            BFKochavaSendRevenueEvent (m_nativeServicePtr, revenue);
        }

        [DllImport ("game", EntryPoint = "BFKochavaIdentityLinkEvent")]
        private static extern void BFKochavaIdentityLinkEvent (IntPtr nativeServicePtr, int count, string[] keys, string[] values);
        /// <summary>
        /// ToArrays yields a count and two arrays that are passed together, so the count tells
        /// native code how many key and value slots to read.
        /// </summary>
        public void IdentityLinkEvent(Dictionary<string, string> identities) {
            int count;
            string[] keys;
            string[] values;
            identities.ToArrays(out count, out keys, out values);
            BFKochavaIdentityLinkEvent(m_nativeServicePtr, count, keys, values);
        }

        [DllImport ("game", EntryPoint = "BFKochavaGetKochavaDeviceId")]
        private static extern string BFKochavaGetKochavaDeviceId (IntPtr nativeServicePtr);
        /// <summary>
        /// The native return value is marshaled into a managed string and returned as is.
        /// </summary>
        public string GetKochavaDeviceId() {
            return BFKochavaGetKochavaDeviceId(m_nativeServicePtr);
        }
    }
}
