/*
 * Forwards ForcePlatformCrash and ForceNativeCrash to native entry points in the "game" library,
 * each passing only the native service pointer stored by the constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrovik.Platform.HockeyApp
{
    public class HockeyAppService : IHockeyAppService
    {
        private IntPtr m_nativeServicePtr;

        public HockeyAppService(IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }

        /// <summary>
        /// Static identifier string for this service.
        /// </summary>
        public static string ServiceId { get { return "hockeyapp"; } }

        [DllImport("game", EntryPoint = "BFHockeyAppForcePlatformCrash")]
        private static extern void BFHockeyAppForcePlatformCrash(IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFHockeyAppForceNativeCrash")]
        private static extern void BFHockeyAppForceNativeCrash(IntPtr nativeServicePtr);

        public void ForcePlatformCrash()
        {
            BFHockeyAppForcePlatformCrash(m_nativeServicePtr);
        }

        public void ForceNativeCrash()
        {
            BFHockeyAppForceNativeCrash(m_nativeServicePtr);
        }
    }
}
