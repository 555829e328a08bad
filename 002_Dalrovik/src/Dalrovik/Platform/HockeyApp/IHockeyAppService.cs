namespace Dalrovik.Platform.HockeyApp
{
    /// <summary>
    /// The HockeyApp native plugin offers an interface for reporting and debugging crashes.
    /// </summary>
    public interface IHockeyAppService
    {
        /// <summary>
        /// Force a managed exception, that will be delivered to HockeyApp on next start
        /// </summary>
        void ForcePlatformCrash();

        /// <summary>
        /// Force a native exception, that will be delivered to HockeyApp on next start SIGSEGV on Android
        /// </summary>
        void ForceNativeCrash();
    }
}
