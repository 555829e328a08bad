/*
 * Connects IFacebookService to the native Facebook service reached through m_nativeServicePtr. An
 * asynchronous call builds a response handle, passes its GCHandle pointer and a static callback to
 * native code, and returns the handle's ServiceResponse. The callback later turns that pointer
 * back into the handle and fulfills it with the error and any value. GetMe fills a Tuple
 * synchronously through the same pointer scheme. The LogEvent and LogPurchase calls return their
 * error directly. Authentication changes arrive through a callback registered once in the
 * constructor, which forwards them to the shared social service provider.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Newtonsoft.Json;

using Dalrovik.Platform.Core;
using Dalrovik.Platform.Social;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.Facebook
{
    /// <summary>
    /// Managed wrapper over the native Facebook service. Each asynchronous call passes a response
    /// handle and a static callback to native code and returns the handle's ServiceResponse.
    /// </summary>
    public class FacebookService : IFacebookService
    {
        private IntPtr m_nativeServicePtr;
        /// <summary>
        /// The single provider instance that GetSocialServiceProvider returns and that the
        /// authentication callback updates.
        /// </summary>
        private FacebookSocialServiceProvider m_socialServiceProvider = new FacebookSocialServiceProvider();

        public FacebookService(IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;

            // Maps the key "fb" (ServiceIdentifierShort) to PersonExtended for cached persons.
            SerializedTypeBinder.RegisterType("fb", typeof(PersonExtended));

            // Native code passes this never-freed handle back on every login state change.
            GCHandle socialServiceProviderHandle = GCHandle.Alloc(m_socialServiceProvider);
            // The delegate comes from a static field, so it stays reachable for as long as native
            // code may call it.
            BFFacebookRegisterAuthenticationStateChangeCallback(m_nativeServicePtr, (IntPtr)socialServiceProviderHandle, s_onAuthenticationStateChange);
        }

        public static string ServiceId { get { return "facebook"; } }

        #region Native Callbacks

        private delegate void OnAuthenticationStateChangeDelegate(IntPtr handle, int authenticationState);
        /// <summary>
        /// Holding the delegate in a static field keeps it from being garbage-collected while
        /// native code keeps the function pointer.
        /// </summary>
        private static OnAuthenticationStateChangeDelegate s_onAuthenticationStateChange = OnAuthenticationStateChangeCallback;
        /// <summary>
        /// Unity's AOT builds need this attribute and a static method to produce a native entry
        /// point for a managed callback; every callback here follows that rule.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(OnAuthenticationStateChangeDelegate))]
        private static void OnAuthenticationStateChangeCallback(IntPtr handle, int authenticationState)
        {
            GCHandle socialServiceProviderHandle;
            // A zero or emptied handle drops the change. The int is cast to SocialServiceState
            // without a range check, so an unknown value passes through as an undefined enum
            // value.
            if (handle.GetGCHandle(out socialServiceProviderHandle))
            {
                ((FacebookSocialServiceProvider)socialServiceProviderHandle.Target).OnAuthenticationStateChanged((SocialServiceState)authenticationState);
            }
        }

        private delegate void OnResponseDelegate(IntPtr handle, PlatformErrorInternal error);
        [AOT.MonoPInvokeCallback(typeof(OnResponseDelegate))]
        private static void OnResponseCallback(IntPtr handle, PlatformErrorInternal error)
        {
            // A handle that no longer resolves gives null, and the callback is then ignored.
            var responseHandle = ServiceResponseHandle<FacebookResponseCode>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                // A null error struct becomes a null PlatformError, which means success.
                responseHandle.Fulfill(PlatformError<FacebookResponseCode>.MakeFromInternal(error));
            }
        }

        /// <summary>
        /// Fills the tuple GetMe allocated; an empty payload (signed out) leaves Item1 null.
        /// </summary>
        private delegate void OnGetMeDelegate(IntPtr handle, int jsonBytesLength, IntPtr jsonBytes);
        [AOT.MonoPInvokeCallback(typeof(OnGetMeDelegate))]
        private static void OnGetMeCallback(IntPtr handle, int jsonBytesLength, IntPtr jsonBytes)
        {
            GCHandle gcHandle;
            // The handle here is the raw GCHandle to the Tuple from GetMeExtended, not a response
            // handle. The payload is decoded as jsonBytesLength bytes of UTF-8 JSON.
            if (handle.GetGCHandle(out gcHandle) && jsonBytesLength > 0)
            {
                ((Core.Tuple<PersonExtended>)gcHandle.Target).Item1 = JsonConvert.DeserializeObject<PersonExtended>(jsonBytes.IntPtrByteArrayToString(jsonBytesLength));
            }
        }

        private delegate void OnGetScoreDelegate(IntPtr handle, PlatformErrorInternal error, long score);
        [AOT.MonoPInvokeCallback(typeof(OnGetScoreDelegate))]
        private static void OnGetScoreCallback(IntPtr handle, PlatformErrorInternal error, long score)
        {
            // The score is passed even when an error is present, so a caller should check Error
            // before trusting Value.
            var responseHandle = ServiceResponseHandle<FacebookResponseCode, long>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                responseHandle.Fulfill(PlatformError<FacebookResponseCode>.MakeFromInternal(error), score);
            }
        }

        private delegate void OnGetFriendsDelegate(IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes);
        [AOT.MonoPInvokeCallback(typeof(OnGetFriendsDelegate))]
        private static void OnGetFriendsCallback(IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes)
        {
            var responseHandle = ServiceResponseHandle<FacebookResponseCode, List<Person>>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                // On success the value is never null; with no payload it is an empty list. Each
                // entry is deserialized as PersonExtended and stored as a Person.
                var friends = new List<Person>();
                if (jsonBytesLength > 0)
                {
                    friends.AddRange(JsonConvert.DeserializeObject<List<PersonExtended>>(jsonBytes.IntPtrByteArrayToString(jsonBytesLength)));
                }
                responseHandle.Fulfill(PlatformError<FacebookResponseCode>.MakeFromInternal(error), friends);
            }
        }

        private delegate void OnGetPhotoDelegate(IntPtr handle, PlatformErrorInternal error, int photoDataLength, IntPtr photoData);
        [AOT.MonoPInvokeCallback(typeof(OnGetPhotoDelegate))]
        private static void OnGetPhotoCallback(IntPtr handle, PlatformErrorInternal error, int photoDataLength, IntPtr photoData)
        {
            var responseHandle = ServiceResponseHandle<FacebookResponseCode, byte[]>.ServiceResponseHandleFromIntPtr(handle);
            if (responseHandle != null)
            {
                // No bytes (no photo) gives a null value.
                byte[] data = null;
                if (photoDataLength > 0)
                {
                    // Copies the native bytes into a managed array, so the response holds no
                    // pointer into native memory.
                    data = new byte[photoDataLength];
                    Marshal.Copy(photoData, data, 0, photoDataLength);
                }
                responseHandle.Fulfill(PlatformError<FacebookResponseCode>.MakeFromInternal(error), data);
            }
        }

        #endregion

        #region DllImports

        /// <summary>
        /// Every import below targets the native "game" library by an explicit entry point; bools
        /// cross as ints (0 or 1) through ToInt32 and ToBool.
        /// </summary>
        [DllImport("game", EntryPoint = "BFFacebookRegisterAuthenticationStateChangeCallback")]
        private static extern void BFFacebookRegisterAuthenticationStateChangeCallback(IntPtr nativeServicePtr, IntPtr handle, OnAuthenticationStateChangeDelegate callback);

        [DllImport("game", EntryPoint = "BFFacebookIsLoggedIn")]
        private static extern int BFFacebookIsLoggedIn(IntPtr nativeServicePtr);

        /// <summary>
        /// silent crosses as 1 or 0.
        /// </summary>
        [DllImport("game", EntryPoint = "BFFacebookLogin")]
        private static extern void BFFacebookLogin(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, int silent);

        [DllImport("game", EntryPoint = "BFFacebookLogout")]
        private static extern void BFFacebookLogout(IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFFacebookGetMe")]
        private static extern void BFFacebookGetMe(IntPtr nativeServicePtr, IntPtr handle, OnGetMeDelegate callback);

        /// <summary>
        /// The returned C string is marshalled to a managed string; a null pointer gives null,
        /// which GetAccessToken reports as false.
        /// </summary>
        [DllImport("game", EntryPoint = "BFFacebookGetAccessToken")]
        private static extern string BFFacebookGetAccessToken(IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFFacebookShareLinkContent")]
        private static extern void BFFacebookShareLinkContent(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string title, string description, string quote, string contentUrl, string imageUrl, int mode);

        [DllImport("game", EntryPoint = "BFFacebookIsShareLinkContentModeSupported")]
        private static extern int BFFacebookIsShareLinkContentModeSupported(IntPtr nativeServicePtr, int mode);

        /// <summary>
        /// facebookIdsLength is the count native code reads from facebookIds; the filter overload
        /// passes 0 and null.
        /// </summary>
        [DllImport("game", EntryPoint = "BFFacebookSendAppRequest")]
        private static extern void BFFacebookSendAppRequest(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, int filter, int facebookIdsLength, string[] facebookIds, string message, string data);

        [DllImport("game", EntryPoint = "BFFacebookPostScore")]
        private static extern void BFFacebookPostScore(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, long score);

        [DllImport("game", EntryPoint = "BFFacebookGetScore")]
        private static extern void BFFacebookGetScore(IntPtr nativeServicePtr, IntPtr handle, OnGetScoreDelegate callback);

        [DllImport("game", EntryPoint = "BFFacebookDeleteScore")]
        private static extern void BFFacebookDeleteScore(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback);

        [DllImport("game", EntryPoint = "BFFacebookGetFriends")]
        private static extern void BFFacebookGetFriends(IntPtr nativeServicePtr, IntPtr handle, OnGetFriendsDelegate callback);

        [DllImport("game", EntryPoint = "BFFacebookGetPhoto")]
        private static extern void BFFacebookGetPhoto(IntPtr nativeServicePtr, IntPtr handle, OnGetPhotoDelegate callback, string facebookId, int size);

        [DllImport("game", EntryPoint = "BFFacebookSetLimitEventAndDataUsage")]
        private static extern void BFFacebookSetLimitEventAndDataUsage(IntPtr nativeServicePtr, int shouldLimit);

        [DllImport("game", EntryPoint = "BFFacebookGetLimitEventAndDataUsage")]
        private static extern int BFFacebookGetLimitEventAndDataUsage(IntPtr nativeServicePtr);

        /// <summary>
        /// Returns the error struct directly; a null result becomes a null PlatformError, which
        /// means success.
        /// </summary>
        [DllImport("game", EntryPoint = "BFFacebookLogPurchase")]
        private static extern PlatformErrorInternal BFFacebookLogPurchase(IntPtr nativeServicePtr, double purchaseAmount, string currencyCode, int parameterCount, string[] parameterKeys, string[] parameterValues);

        /// <summary>
        /// valueToSum is read only when hasValueToSum is 1.
        /// </summary>
        [DllImport("game", EntryPoint = "BFFacebookLogEvent")]
        private static extern PlatformErrorInternal BFFacebookLogEvent(IntPtr nativeServicePtr, string eventName, double valueToSum, int hasValueToSum, int parameterCount, string[] parameterKeys, string[] parameterValues);

        #endregion

        #region IFacebookService

        public string ServiceIdentifier
        {
            get { return ServiceId; }
        }

        public string ServiceIdentifierShort
        {
            get { return "fb"; }
        }

        public bool IsLoggedIn()
        {
            // Any nonzero result counts as logged in.
            return BFFacebookIsLoggedIn(m_nativeServicePtr).ToBool();
        }

        public ServiceResponse<FacebookResponseCode> Login(bool silent)
        {
            // Creates the handle whose GCHandle pointer native code gets back in
            // OnResponseCallback. Fulfill frees the handle and completes the returned
            // ServiceResponse, which a coroutine can yield on.
            var result = new ServiceResponseHandle<FacebookResponseCode>();
            BFFacebookLogin(m_nativeServicePtr, result.GCHandleAsIntPtr, OnResponseCallback, silent.ToInt32());
            return result.ServiceResponse;
        }

        public ISocialServiceProvider GetSocialServiceProvider()
        {
            return m_socialServiceProvider;
        }

        public void Logout()
        {
            BFFacebookLogout(m_nativeServicePtr);
        }

        /// <summary>
        /// Synchronous: the callback runs before BFFacebookGetMe returns. Null when signed out.
        /// </summary>
        public Person GetMe()
        {
            // Returns the PersonExtended from GetMeExtended typed as Person.
            return GetMeExtended();
        }

        public PersonExtended GetMeExtended()
        {
            // The box starts with a null item; if the callback writes nothing, the result stays
            // null.
            var tuple = Core.Tuple.Create<PersonExtended>(null);
            var tupleHandle = GCHandle.Alloc(tuple);
            BFFacebookGetMe(m_nativeServicePtr, (IntPtr)tupleHandle, OnGetMeCallback);
            // Freed right after the native call returns; by then the callback has already written
            // into the tuple.
            tupleHandle.Free();
            return tuple.Item1;
        }

        public bool GetAccessToken(out string accessToken)
        {
            // A null token from native code yields false with accessToken null.
            accessToken = BFFacebookGetAccessToken(m_nativeServicePtr);
            return accessToken != null;
        }

        /// <summary>
        /// A PrioritySet carries no entries to hand over, so there is nothing to set.
        /// </summary>
        public PlatformError<FacebookResponseCode> SetiOSShareDialogModePriorities(PrioritySet<FacebookiOSShareDialogMode> shareDialogModePriorityList)
        {
            return null;
        }

        public PlatformError<FacebookResponseCode> SetAndroidShareDialogModePriorities(PrioritySet<FacebookAndroidShareDialogMode> shareDialogModePriorityList)
        {
            // Like the iOS variant, the parameter is not read and a null error, meaning success,
            // is returned.
            return null;
        }

        public ServiceResponse<FacebookResponseCode> ShareLinkContent(FacebookShareLinkContent content, FacebookShareLinkContentMode mode)
        {
            var result = new ServiceResponseHandle<FacebookResponseCode>();
            // The content fields travel as separate strings and the mode as its int value.
            BFFacebookShareLinkContent(m_nativeServicePtr, result.GCHandleAsIntPtr, OnResponseCallback, content.m_title, content.m_description, content.m_quote, content.m_contentUrl, content.m_imageUrl, (int)mode);
            return result.ServiceResponse;
        }

        public bool IsShareLinkContentModeSupported(FacebookShareLinkContentMode mode)
        {
            return BFFacebookIsShareLinkContentModeSupported(m_nativeServicePtr, (int)mode).ToBool();
        }

        public ServiceResponse<FacebookResponseCode> SendAppRequest(AppRequestFilter filter, string message, string data)
        {
            var result = new ServiceResponseHandle<FacebookResponseCode>();
            // Sends only the filter, with an id count of 0 and a null id array.
            BFFacebookSendAppRequest(m_nativeServicePtr, result.GCHandleAsIntPtr, OnResponseCallback, (int)filter, 0, null, message, data);
            return result.ServiceResponse;
        }

        public ServiceResponse<FacebookResponseCode> SendAppRequest(string facebookId, string message, string data)
        {
            // Wraps the single id in a one-element array and uses the array overload.
            return SendAppRequest(new string[] { facebookId }, message, data);
        }

        public ServiceResponse<FacebookResponseCode> SendAppRequest(string[] facebookIds, string message, string data)
        {
            var result = new ServiceResponseHandle<FacebookResponseCode>();
            // Explicit recipients always go with AppRequestFilter.None, and the id count comes
            // from the array length.
            BFFacebookSendAppRequest(m_nativeServicePtr, result.GCHandleAsIntPtr, OnResponseCallback, (int)AppRequestFilter.None, facebookIds.Length, facebookIds, message, data);
            return result.ServiceResponse;
        }

        public ServiceResponse<FacebookResponseCode> PostScore(long score)
        {
            var result = new ServiceResponseHandle<FacebookResponseCode>();
            BFFacebookPostScore(m_nativeServicePtr, result.GCHandleAsIntPtr, OnResponseCallback, score);
            return result.ServiceResponse;
        }

        public ServiceResponse<FacebookResponseCode, long> GetScore()
        {
            var result = new ServiceResponseHandle<FacebookResponseCode, long>();
            // The response's Value is filled with the score from OnGetScoreCallback.
            BFFacebookGetScore(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGetScoreCallback);
            return result.ServiceResponse;
        }

        public ServiceResponse<FacebookResponseCode> DeleteScore()
        {
            var result = new ServiceResponseHandle<FacebookResponseCode>();
            BFFacebookDeleteScore(m_nativeServicePtr, result.GCHandleAsIntPtr, OnResponseCallback);
            return result.ServiceResponse;
        }

        public ServiceResponse<FacebookResponseCode, List<Person>> GetFriends()
        {
            var result = new ServiceResponseHandle<FacebookResponseCode, List<Person>>();
            // See OnGetFriendsCallback for the empty-list case.
            BFFacebookGetFriends(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGetFriendsCallback);
            return result.ServiceResponse;
        }

        public ServiceResponse<FacebookResponseCode, byte[]> GetPhoto(string facebookId, FacebookPhotoSize size)
        {
            var result = new ServiceResponseHandle<FacebookResponseCode, byte[]>();
            // size crosses as its enum int value; if no photo bytes come back, the response's
            // value is null.
            BFFacebookGetPhoto(m_nativeServicePtr, result.GCHandleAsIntPtr, OnGetPhotoCallback, facebookId, (int)size);
            return result.ServiceResponse;
        }

        public void SetLimitEventAndDataUsage(bool shouldLimit)
        {
            // true crosses as 1 and false as 0.
            BFFacebookSetLimitEventAndDataUsage(m_nativeServicePtr, shouldLimit.ToInt32());
        }

        public bool GetLimitEventAndDataUsage()
        {
            return BFFacebookGetLimitEventAndDataUsage(m_nativeServicePtr).ToBool();
        }

        public void LogPurchase(double purchaseAmount, string currencyCode)
        {
            // The error from the three-argument overload is discarded.
            LogPurchase(purchaseAmount, currencyCode, null);
        }

        public PlatformError<FacebookResponseCode> LogPurchase(double purchaseAmount, string currencyCode, ParameterSet parameters)
        {
            // Without a ParameterSet, the count is 0 and both arrays are null. Otherwise the keys
            // and values are parallel arrays in the order they were added, duplicates included.
            var keys = parameters != null ? parameters.KeysAsArray() : null;
            var values = parameters != null ? parameters.ValuesAsArray() : null;
            return PlatformError<FacebookResponseCode>.MakeFromInternal(BFFacebookLogPurchase(m_nativeServicePtr, purchaseAmount, currencyCode, keys != null ? keys.Length : 0, keys, values));
        }

        public PlatformError<FacebookResponseCode> LogEvent(string eventName)
        {
            // With no sum, 0d is a placeholder and hasValueToSum is false, so native code ignores
            // the value.
            return LogEvent(eventName, 0d, false, null);
        }

        public PlatformError<FacebookResponseCode> LogEvent(string eventName, ParameterSet parameters)
        {
            return LogEvent(eventName, 0d, false, parameters);
        }

        public PlatformError<FacebookResponseCode> LogEvent(string eventName, double valueToSum)
        {
            // Here hasValueToSum is true. For example, LogEvent("level", 5.0) sends 5.0 with flag
            // 1.
            return LogEvent(eventName, valueToSum, true, null);
        }

        public PlatformError<FacebookResponseCode> LogEvent(string eventName, double valueToSum, ParameterSet parameters)
        {
            return LogEvent(eventName, valueToSum, true, parameters);
        }

        private PlatformError<FacebookResponseCode> LogEvent(string eventName, double valueToSum, bool hasValueToSum, ParameterSet parameters)
        {
            // Parameters are flattened the same way as in LogPurchase.
            var keys = parameters != null ? parameters.KeysAsArray() : null;
            var values = parameters != null ? parameters.ValuesAsArray() : null;
            // The bool becomes the int flag that tells native code whether to read valueToSum.
            return PlatformError<FacebookResponseCode>.MakeFromInternal(BFFacebookLogEvent(m_nativeServicePtr, eventName, valueToSum, hasValueToSum.ToInt32(), keys != null ? keys.Length : 0, keys, values));
        }

        #endregion
    }
}
