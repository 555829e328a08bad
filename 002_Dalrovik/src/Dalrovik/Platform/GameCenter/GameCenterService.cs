/*
 * Passes Game Center calls to the "game" native library, using a service pointer supplied by the
 * caller. Most public methods build a short text request, a verb sometimes followed by a
 * leaderboard or achievement key, and send it through Request. Request converts the native error
 * into a PlatformError. Respond then places that error in a response handle that is already
 * fulfilled, and its generic form adds default(T) as the value. Achievement progress takes a
 * separate path: it is written, read and cleared through dedicated native calls rather than
 * through requests.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;
using Dalrovik.Platform.Social;

namespace Dalrovik.Platform.GameCenter
{
    /// <summary>
    /// Wraps the native Game Center service. Each request answers at once with the native side's
    /// error (NotAuthenticated while no player is signed in) and no value; achievement progress is
    /// kept natively, read back by GetCompletion and cleared by ResetAllAchievementProgress.
    /// </summary>
    public class GameCenterService : IGameCenterService
    {
        /// <summary>
        /// ServiceId is static, so it can be read without an instance, and ServiceIdentifier
        /// returns the same string.
        /// </summary>
        public static string ServiceId { get { return "game_center"; } }

        /// <summary>
        /// Passed as the first argument of every native call; the class neither checks it for zero
        /// nor releases it.
        /// </summary>
        private System.IntPtr m_nativeServicePtr;
        /// <summary>
        /// One provider is created along with the service, and every GetSocialServiceProvider call
        /// returns that same instance.
        /// </summary>
        private GameCenterSocialServiceProvider m_socialServiceProvider = new GameCenterSocialServiceProvider();

        public GameCenterService(System.IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }

        [DllImport("game")]
        private static extern PlatformErrorInternal BFGameCenterRequest(System.IntPtr nativeServicePtr, string request);

        /// <summary>
        /// The native side answers with an int, which IsLoggedIn turns into a bool through ToBool.
        /// </summary>
        [DllImport("game")]
        private static extern int BFGameCenterIsLoggedIn(System.IntPtr nativeServicePtr);

        /// <summary>
        /// Only stores progress natively, without reporting it; ReportCompletion calls this before
        /// it sends its request.
        /// </summary>
        [DllImport("game")]
        private static extern void BFGameCenterSetCompletion(System.IntPtr nativeServicePtr, double percentComplete, string achievementKey);

        [DllImport("game")]
        private static extern double BFGameCenterGetCompletion(System.IntPtr nativeServicePtr, string achievementKey);

        [DllImport("game")]
        private static extern void BFGameCenterResetAllAchievementProgress(System.IntPtr nativeServicePtr);

        /// <summary>
        /// All request-based members pass through here, so each error they return is the one the
        /// native side gave for that request string.
        /// </summary>
        private PlatformError<GameCenterResponseCode> Request(string request)
        {
            return PlatformError<GameCenterResponseCode>.MakeFromInternal(BFGameCenterRequest(m_nativeServicePtr, request));
        }

        private ServiceResponse<GameCenterResponseCode> Respond(string request)
        {
            // The handle is fulfilled before it is returned, so the caller always receives a
            // response that is already complete.
            var responseHandle = new ServiceResponseHandle<GameCenterResponseCode>();
            responseHandle.Fulfill(Request(request));
            return responseHandle.ServiceResponse;
        }

        private ServiceResponse<GameCenterResponseCode, T> Respond<T>(string request)
        {
            var responseHandle = new ServiceResponseHandle<GameCenterResponseCode, T>();
            // default(T) is null for the list, tuple and string results, and 0 for the long that
            // GetMyScore returns.
            responseHandle.Fulfill(Request(request), default(T));
            return responseHandle.ServiceResponse;
        }

        public string ServiceIdentifier { get { return ServiceId; } }

        public string ServiceIdentifierShort { get { return "gc"; } }

        public ServiceResponse<GameCenterResponseCode> Login(bool allowUI) { return Respond("login"); }

        public bool IsLoggedIn() { return BFGameCenterIsLoggedIn(m_nativeServicePtr).ToBool(); }

        public ISocialServiceProvider GetSocialServiceProvider() { return m_socialServiceProvider; }

        /// <summary>
        /// Null: no player's details are read.
        /// </summary>
        public Person GetMe() { return null; }

        public PlatformError<GameCenterResponseCode> IsUserUnderage(out bool isUserUnderage)
        {
            // The output is set to false before the request and never changed, so callers read
            // false whatever error comes back.
            isUserUnderage = false;
            return Request("is_user_underage");
        }

        /// <summary>
        /// With leaderboard key "weekly", the request sent is "post_score weekly"; the error it
        /// returns is discarded.
        /// </summary>
        public void PostScore(long score, string leaderboardKey) { Request("post_score " + leaderboardKey); }

        public ServiceResponse<GameCenterResponseCode, List<FriendScore>> GetLeaderboardScores(GameCenterLeaderboardScoreTimeScope timeScope,
            GameCenterLeaderboardPlayerScope playerScope, Core.Tuple<uint, uint> scoreRange, string leaderboardKey)
        {
            return Respond<List<FriendScore>>("leaderboard_scores " + leaderboardKey);
        }

        public ServiceResponse<GameCenterResponseCode, long> GetMyScore(GameCenterLeaderboardScoreTimeScope timeScope, string leaderboardKey)
        {
            // The value is always 0, so only the error tells the caller whether the request
            // succeeded.
            return Respond<long>("my_score " + leaderboardKey);
        }

        public void ReportAllLeaderboards() { Request("report_all_leaderboards"); }

        public ServiceResponse<GameCenterResponseCode> DisplayLeaderboardUI(string leaderboardKey) { return Respond("leaderboard_ui " + leaderboardKey); }

        /// <summary>
        /// The progress is kept even when it cannot be reported now, for ReportAllAchievements.
        /// </summary>
        public ServiceResponse<GameCenterResponseCode> ReportCompletion(double percentComplete, string achievementKey)
        {
            // Progress is stored before the request, so GetCompletion returns the new value even
            // when the report fails.
            BFGameCenterSetCompletion(m_nativeServicePtr, percentComplete, achievementKey);
            return Respond("report_completion " + achievementKey);
        }

        /// <summary>
        /// Reads the native store directly, with no request and no login check.
        /// </summary>
        public double GetCompletion(string achievementKey) { return BFGameCenterGetCompletion(m_nativeServicePtr, achievementKey); }

        public void ReportAllAchievements() { Request("report_all_achievements"); }

        public ServiceResponse<GameCenterResponseCode> DisplayAchievementsUI() { return Respond("achievements_ui"); }

        /// <summary>
        /// Clears the native store directly, without sending any request.
        /// </summary>
        public void ResetAllAchievementProgress() { BFGameCenterResetAllAchievementProgress(m_nativeServicePtr); }

        public ServiceResponse<GameCenterResponseCode, List<Person>> GetFriends() { return Respond<List<Person>>("friends"); }

        public ServiceResponse<GameCenterResponseCode> DisplayChallengesUI() { return Respond("challenges_ui"); }

        public ServiceResponse<GameCenterResponseCode, Core.Tuple<List<AchievementChallenge>, List<ScoreChallenge>>> GetChallenges()
        {
            // The pair returned as the value is null, not a pair of empty lists.
            return Respond<Core.Tuple<List<AchievementChallenge>, List<ScoreChallenge>>>("challenges");
        }

        public ServiceResponse<GameCenterResponseCode, string> GetIdentityVerficationJsonData() { return Respond<string>("identity_verification"); }
    }
}
