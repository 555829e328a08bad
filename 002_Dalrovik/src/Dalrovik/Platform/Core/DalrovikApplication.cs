namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// The application itself, as the platform library sees it.
    /// </summary>
    public static class DalrovikApplication
    {
        /// <summary>
        /// Quits the application (the answer to the quit confirmation).
        /// </summary>
        public static void Exit()
        {
            UnityEngine.Application.Quit();
        }
    }
}
