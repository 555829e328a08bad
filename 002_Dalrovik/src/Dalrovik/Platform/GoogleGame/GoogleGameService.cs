/*
 * Bridges the game-services API to a native library through P/Invoke. Each request method creates
 * a ServiceResponseHandle, passes its GC handle as an IntPtr with a static callback to a native
 * entry point, and returns the handle's ServiceResponse at once. The caller sees the result when
 * native code later invokes that callback, which turns the IntPtr back into the handle, converts
 * the native error and any JSON payload, and fulfils the response. GetMe instead reads its result
 * synchronously through a tuple reached via a GCHandle. Authentication changes flow from native
 * code into a GoogleGameSocialServiceProvider, which looks the service up in ServiceRegistry for
 * its identity and login queries.
 */
using System;
using System.Runtime.InteropServices;

using Newtonsoft.Json;

using Dalrovik.Platform.Core;
using Dalrovik.Platform.Social;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.GoogleGame
{
    public class GoogleGameService : IGoogleGameService
    {
        /// <summary>
        /// Supplied by the constructor and passed unchanged as the first argument of every native
        /// call in this class.
        /// </summary>
        private IntPtr m_nativeServicePtr;
        /// <summary>
        /// Created once per service and returned by GetSocialServiceProvider, so handlers attached
        /// to its event receive the native authentication changes registered in the constructor.
        /// </summary>
        private GoogleGameSocialServiceProvider m_socialServiceProvider = new GoogleGameSocialServiceProvider();

        public GoogleGameService(IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;

            // The key "gg" is the same string ServiceIdentifierShort returns.
            SerializedTypeBinder.RegisterType("gg", typeof(GoogleGame.Person));

            // register the google game social service provider as the authentication state handler
            GCHandle socialServiceProviderHandle = GCHandle.Alloc(m_socialServiceProvider);
            // The GCHandle keeps the provider reachable while native code holds its IntPtr;
            // OnAuthenticationStateChangeCallback converts that IntPtr back into the provider
            // before forwarding the state.
            BFGoogleGameRegisterAuthenticationStateChangeCallback(m_nativeServicePtr, (IntPtr)socialServiceProviderHandle, s_onAuthenticationStateChange);
        }

        /// <summary>
        /// Static so the identifier can be read without an instance; ServiceIdentifier returns the
        /// same value.
        /// </summary>
        public static string ServiceId { get { return "google_game"; } }


        #region Native Callbacks

        private delegate void OnAuthenticationStateChangeDelegate(IntPtr handle, int authenticationState);
        /// <summary>
        /// Kept in a static field so the delegate given to native code stays reachable and is not
        /// collected while native code can still call it.
        /// </summary>
        private static OnAuthenticationStateChangeDelegate s_onAuthenticationStateChange = OnAuthenticationStateChangeCallback;
        /// <summary>
        /// MonoPInvokeCallback marks this static method as a target that native code may call back
        /// into when the runtime is compiled ahead of time.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(OnAuthenticationStateChangeDelegate))]
        private static void OnAuthenticationStateChangeCallback(IntPtr handle, int authenticationState)
        {
            // A zero handle carries no provider, so the notification is dropped.
            if (handle != IntPtr.Zero)
            {
                GCHandle socialServiceProviderHandle = (GCHandle)handle;
                GoogleGameSocialServiceProvider socialServiceProvider = (GoogleGameSocialServiceProvider) socialServiceProviderHandle.Target;
                
                // The native int is cast straight to SocialServiceState, so the native codes must
                // line up with that enum's values.
                socialServiceProvider.OnAuthenticationStateChanged((SocialServiceState)authenticationState);
            }
        }

        private delegate void OnResponseDelegate(IntPtr handle, PlatformErrorInternal error);
        [AOT.MonoPInvokeCallback(typeof(OnResponseDelegate))]
        private static void OnGoogleGameResponseCallback(IntPtr handle, PlatformErrorInternal error)
        {
            // Recovers the handle created by the request method; when this yields null, nothing is
            // fulfilled.
            ServiceResponseHandle<GoogleGameResponseCode> responseHandle = ServiceResponseHandle<GoogleGameResponseCode>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                // Shared by Login, PostScore, the display-UI calls and the achievement updates, so
                // it passes on only the converted error, with no payload.
                responseHandle.Fulfill(PlatformError<GoogleGameResponseCode>.MakeFromInternal(error));
            }
        }

        private delegate void OnGetMeDelegate(IntPtr handle, int jsonBytesLength, IntPtr jsonBytes);
        [AOT.MonoPInvokeCallback(typeof(OnGetMeDelegate))]
        private static void OnGetMeCallback(IntPtr handle, int jsonBytesLength, IntPtr jsonBytes)
        {
            if ( handle != IntPtr.Zero )
            {
                // The handle comes from GetMe, whose GCHandle is still allocated because this runs
                // during that native call.
                GCHandle arrGcHandle = (GCHandle)handle;
                var tuple = ((Core.Tuple<GoogleGame.Person>)arrGcHandle.Target);

                // With a zero length, Item1 keeps the null set by GetMe, so GetMe returns null.
                if (jsonBytesLength > 0)
                {
                    // Reads jsonBytesLength bytes from native memory into a string before JSON
                    // parsing.
                    string json = jsonBytes.IntPtrByteArrayToString(jsonBytesLength);
                    tuple.Item1 = JsonConvert.DeserializeObject<GoogleGame.Person>(json);
                }
            }
        }

        private delegate void OnGetLeaderboardScoresDelegate(IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes);
        [AOT.MonoPInvokeCallback(typeof(OnGetLeaderboardScoresDelegate))]
        private static void OnGetLeaderboardScoresCallback(IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes)
        {
            ServiceResponseHandle<GoogleGameResponseCode, System.Collections.Generic.List<FriendScore>> responseHandle = ServiceResponseHandle<GoogleGameResponseCode, System.Collections.Generic.List<FriendScore>>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                System.Collections.Generic.List<FriendScore> friendScores = null;
                // A zero-length payload becomes an empty list rather than null, so the caller
                // always gets a list back, for example Count 0 when no JSON arrived.
                if (jsonBytesLength > 0)
                {
                    string json = jsonBytes.IntPtrByteArrayToString(jsonBytesLength);
                    friendScores = JsonConvert.DeserializeObject<System.Collections.Generic.List<FriendScore>>(json);
                }
                else
                {
                    friendScores = new System.Collections.Generic.List<FriendScore>();
                }
                responseHandle.Fulfill(PlatformError<GoogleGameResponseCode>.MakeFromInternal(error), friendScores);
            }
        }

        private delegate void OnGetMyScoreDelegate(IntPtr handle, PlatformErrorInternal error, long score);
        [AOT.MonoPInvokeCallback(typeof(OnGetMyScoreDelegate))]
        private static void OnGetMyScoreCallback(IntPtr handle, PlatformErrorInternal error, long score)
        {
            ServiceResponseHandle<GoogleGameResponseCode, long> responseHandle = ServiceResponseHandle<GoogleGameResponseCode, long>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                // The score is forwarded as given, whatever the error holds.
                responseHandle.Fulfill(PlatformError<GoogleGameResponseCode>.MakeFromInternal(error), score);
            }
        }

        private delegate void OnLoadAchievementsDelegate(IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes);
        [AOT.MonoPInvokeCallback(typeof(OnLoadAchievementsDelegate))]
        private static void OnLoadAchievementsCallback(IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes)
        {
            ServiceResponseHandle<GoogleGameResponseCode, System.Collections.Generic.List<Achievement>> responseHandle = ServiceResponseHandle<GoogleGameResponseCode, System.Collections.Generic.List<Achievement>>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                // Starts as an empty list so a zero-length payload still fulfils with a list; a
                // non-empty payload replaces it with the parsed one.
                System.Collections.Generic.List<Achievement> loadedAchievements = new System.Collections.Generic.List<Achievement>();
                if (jsonBytesLength > 0)
                {
                    string json = jsonBytes.IntPtrByteArrayToString(jsonBytesLength);
                    loadedAchievements = JsonConvert.DeserializeObject<System.Collections.Generic.List<Achievement>>(json);
                }
                responseHandle.Fulfill(PlatformError<GoogleGameResponseCode>.MakeFromInternal(error), loadedAchievements);
            }
        }

        #endregion

        #region DllImports

        /// <summary>
        /// Every entry point lives in the native library named "game" and takes the native service
        /// pointer first.
        /// </summary>
        [DllImport("game", EntryPoint = "BFGoogleGameRegisterAuthenticationStateChangeCallback")]
        private static extern void BFGoogleGameRegisterAuthenticationStateChangeCallback(IntPtr nativeServicePtr, IntPtr handle, OnAuthenticationStateChangeDelegate callback);

        /// <summary>
        /// Returns an int flag that IsLoggedIn converts with ToBool.
        /// </summary>
        [DllImport("game", EntryPoint = "BFGoogleGameIsLoggedIn")]
        private static extern int BFGoogleGameIsLoggedIn(IntPtr nativeServicePtr);

        /// <summary>
        /// silent arrives as an int produced by ToInt32 in Login.
        /// </summary>
        [DllImport("game", EntryPoint = "BFGoogleGameLogin")]
        private static extern void BFGoogleGameLogin(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, int silent);

        [DllImport("game", EntryPoint = "BFGoogleGameLogout")]
        private static extern void BFGoogleGameLogout(IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFGoogleGameGetMe")]
        private static extern void BFGoogleGameGetMe(IntPtr nativeServicePtr, IntPtr handle, OnGetMeDelegate callback);
        
        [DllImport("game", EntryPoint = "BFGoogleGamePostScore")]
        private static extern void BFGoogleGamePostScore(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, long score, string leaderboardKey);

        /// <summary>
        /// timeScope and playerScope are the enum values cast to int by GetLeaderboardScores, and
        /// maxResults passes through unchanged.
        /// </summary>
        [DllImport("game", EntryPoint = "BFGoogleGameGetLeaderboardScores")]
        private static extern void BFGoogleGameGetLeaderboardScores(IntPtr nativeServicePtr, IntPtr handle, OnGetLeaderboardScoresDelegate callback, int timeScope, int playerScope, uint maxResults, string leaderboardKey);

        [DllImport("game", EntryPoint = "BFGoogleGameGetMyScore")]
        private static extern void BFGoogleGameGetMyScore(IntPtr nativeServicePtr, IntPtr handle, OnGetMyScoreDelegate callback, int timeScope, string leaderboardKey);

        [DllImport("game", EntryPoint = "BFGoogleGameDisplayLeaderboardsUI")]
        private static extern void BFGoogleGameDisplayLeaderboardsUI(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string leaderboardKey);

        [DllImport("game", EntryPoint = "BFGoogleGameDisplayAllLeaderboardsUI")]
        private static extern void BFGoogleGameDisplayAllLeaderboardsUI(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback);

        [DllImport("game", EntryPoint = "BFGoogleGameUnlockAchievement")]
        private static extern void BFGoogleGameUnlockAchievement(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string achievementKey);

        [DllImport("game", EntryPoint = "BFGoogleGameRevealAchievement")]
        private static extern void BFGoogleGameRevealAchievement(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string achievementKey);
        
        [DllImport("game", EntryPoint = "BFGoogleGameSetAchievementProgress")]
        private static extern void BFGoogleGameSetAchievementProgress(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string achievementKey, int progress);

        [DllImport("game", EntryPoint = "BFGoogleGameIncrementAchievementProgress")]
        private static extern void BFGoogleGameIncrementAchievementProgress(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string achievementKey, int steps);

        [DllImport("game", EntryPoint = "BFGoogleGameLoadAchievements")]
        private static extern void BFGoogleGameLoadAchievements(IntPtr nativeServicePtr, IntPtr handle, OnLoadAchievementsDelegate callback);

        [DllImport("game", EntryPoint = "BFGoogleGameDisplayAchievementsUI")]
        private static extern void BFGoogleGameDisplayAchievementsUI(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback);

        #endregion

        #region IGoogleGameService

        public string ServiceIdentifier
        {
            get { return ServiceId; }
        }
        public string ServiceIdentifierShort
        {
            // Matches the "gg" key registered with SerializedTypeBinder in the constructor.
            get { return "gg"; }
        }

        /// <summary>
        /// Asks native code on each call; nothing is cached on the managed side.
        /// </summary>
        public bool IsLoggedIn()
        {
            return BFGoogleGameIsLoggedIn(m_nativeServicePtr).ToBool();
        }

        public ISocialServiceProvider GetSocialServiceProvider()
        {
            return m_socialServiceProvider;
        }

        /// <summary>
        /// Returns before login completes; OnGoogleGameResponseCallback later fulfils the response
        /// through the GC handle of result.
        /// </summary>
        public ServiceResponse<GoogleGameResponseCode> Login(bool silent)
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode>();
            BFGoogleGameLogin(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGoogleGameResponseCallback, silent.ToInt32());
            return result.ServiceResponse;
        }

        public void Logout()
        {
            BFGoogleGameLogout(m_nativeServicePtr);
        }

        /// <summary>
        /// The native call must invoke OnGetMeCallback before it returns, because the handle is
        /// freed and Item1 is read straight afterwards. Only a callback made during the call can
        /// fill the result, and null comes back when no JSON arrived.
        /// </summary>
        public GoogleGame.Person GetMe()
        {
            var tuple = Core.Tuple.Create<GoogleGame.Person>(null);
            var tupleHandle = GCHandle.Alloc(tuple);

            BFGoogleGameGetMe(m_nativeServicePtr, (IntPtr)tupleHandle, OnGetMeCallback);
            // Freeing before the read is fine because the local variable still references the
            // tuple.
            tupleHandle.Free();

            return tuple.Item1;
        }

        public ServiceResponse<GoogleGameResponseCode> PostScore(long score, string leaderboardKey)
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode>();
            BFGoogleGamePostScore(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGoogleGameResponseCallback, score, leaderboardKey);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode, System.Collections.Generic.List<FriendScore>> GetLeaderboardScores(GoogleGameLeaderboardScoreTimeScope timeScope, GoogleGameLeaderboardPlayerScope playerScope, uint maxResults, string leaderboardKey)
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode, System.Collections.Generic.List<FriendScore>>();
            // The enum arguments are cast to int for native code; OnGetLeaderboardScoresCallback
            // turns the JSON reply into a list of FriendScore.
            BFGoogleGameGetLeaderboardScores(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGetLeaderboardScoresCallback, (int)timeScope, (int)playerScope, maxResults, leaderboardKey);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode, long> GetMyScore(GoogleGameLeaderboardScoreTimeScope timeScope, string leaderboardKey)
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode, long>();
            // OnGetMyScoreCallback delivers the score as a long together with the converted error.
            BFGoogleGameGetMyScore(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGetMyScoreCallback, (int)timeScope, leaderboardKey);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode> DisplayLeaderboardUI(string leaderboardKey)
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode>();
            BFGoogleGameDisplayLeaderboardsUI(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGoogleGameResponseCallback, leaderboardKey);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode> DisplayAllLeaderboardsUI()
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode>();
            BFGoogleGameDisplayAllLeaderboardsUI(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGoogleGameResponseCallback);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode> UnlockAchievement(string achievementKey)
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode>();
            BFGoogleGameUnlockAchievement(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGoogleGameResponseCallback, achievementKey);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode> IncrementAchievementProgress(string achievementKey, int steps)
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode>();
            BFGoogleGameIncrementAchievementProgress(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGoogleGameResponseCallback, achievementKey, steps);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode> SetAchievementProgress(string achievementKey, int progress)
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode>();
            BFGoogleGameSetAchievementProgress(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGoogleGameResponseCallback, achievementKey, progress);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode> RevealAchievement(string achievementKey)
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode>();
            BFGoogleGameRevealAchievement(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGoogleGameResponseCallback, achievementKey);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode, System.Collections.Generic.List<Achievement>> LoadAchievements()
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode, System.Collections.Generic.List<Achievement>>();
            // OnLoadAchievementsCallback fulfils this with an empty list when the native payload
            // is empty.
            BFGoogleGameLoadAchievements(m_nativeServicePtr, result.GCHandleAsIntPtr, OnLoadAchievementsCallback);
            return result.ServiceResponse;
        }

        public ServiceResponse<GoogleGameResponseCode> DisplayAchievementsUI()
        {
            var result = new ServiceResponseHandle<GoogleGameResponseCode>();
            BFGoogleGameDisplayAchievementsUI(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGoogleGameResponseCallback);
            return result.ServiceResponse;
        }
        #endregion
    }

    /// <summary>
    /// Holds no reference to the service. Each property fetches IGoogleGameService from
    /// ServiceRegistry on every access, so with no registered service the string properties return
    /// null and IsAuthenticated returns false.
    /// </summary>
    internal class GoogleGameSocialServiceProvider : ISocialServiceProvider
    {
        public GoogleGameSocialServiceProvider()
        {
        }

        /// <summary>
        /// Raised by OnAuthenticationStateChanged, which the native authentication callback drives.
        /// </summary>
        public event AuthenticationStateChangedHandler AuthenticationStateChanged;

        public string AssociatedServiceId
        {
            get
            {
                string serviceId = null;
                var googleGameService = ServiceRegistry.GetService<IGoogleGameService>();
                if (googleGameService != null)
                {
                    serviceId = googleGameService.ServiceIdentifier;
                }
                return serviceId;
            }
        }

        public string AssociatedServiceIdShort
        {
            get
            {
                string serviceId = null;
                var googleGameService = ServiceRegistry.GetService<IGoogleGameService>();
                if (googleGameService != null)
                {
                    serviceId = googleGameService.ServiceIdentifierShort;
                }

                return serviceId;
            }
        }

        /// <summary>
        /// Each read calls GetMe, a native round trip; it yields null when the service is missing
        /// or GetMe returns null.
        /// </summary>
        public string UserId
        {
            get
            {
                string userId = null;
                var googleGameService = ServiceRegistry.GetService<IGoogleGameService>();
                if (googleGameService != null)
                {
                    var person = googleGameService.GetMe();
                    if (person != null)
                    {
                        userId = person.PersonId;
                    }
                }
                return userId;
            }
        }

        /// <summary>
        /// Uses the same lookup as UserId, so reading both properties costs two GetMe calls.
        /// </summary>
        public string UserAlias
        {
            get
            { 
                string userAlias = null;
                var googleGameService = ServiceRegistry.GetService<IGoogleGameService>();
                if (googleGameService != null)
                {
                    var person = googleGameService.GetMe();
                    if (person != null)
                    {
                        userAlias = person.Alias;
                    }
                }
                return userAlias;
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                bool isAuthenticated = false;
                var googleGameService = ServiceRegistry.GetService<IGoogleGameService>();
                if (googleGameService != null)
                {
                    isAuthenticated = googleGameService.IsLoggedIn();
                }
                return isAuthenticated;
            }
        }

        /// <summary>
        /// Checks for subscribers first, because invoking an event with none attached throws
        /// NullReferenceException.
        /// </summary>
        public void OnAuthenticationStateChanged(SocialServiceState state)
        {
            if (AuthenticationStateChanged != null)
            {
                AuthenticationStateChanged(this, state);
            }
        }
    }
}
