/*
 * Wraps the native event, resource and in-app message functions of the "game" library behind
 * ISwrveService. Each public method passes the pointer given to the constructor to an imported
 * function and converts the returned PlatformErrorInternal into PlatformError<SwrveResponseCode>.
 * Dictionaries and lists are flattened into parallel key and value arrays with explicit counts,
 * because the native functions take plain arrays. RefreshResources is asynchronous: a
 * ServiceResponseHandle goes to native code as an IntPtr and is fulfilled when the static
 * OnResponseCallback fires. Message dismissal runs the other way: the first session start
 * registers a static callback once, and that callback parses the JSON it receives and forwards it
 * to the handler of the ISwrveService found in ServiceRegistry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using AOT;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;
using Newtonsoft.Json;
using UnityEngine;

namespace Dalrovik.Platform.Swrve
{
    public class SwrveService : ISwrveService
    {
        // the callbacks handed to native code must be static as they are also compiled with IL2CPP
        private delegate void OnResponseDelegate(IntPtr handle, PlatformErrorInternal error);
        /// <summary>
        /// Signature of the native dismissal notification; its argument is a JSON string that
        /// OnMessageDismissedCallback parses as a DeepLinkData array.
        /// </summary>
        private delegate void OnMessageDismissedDelegate(string jsonString);
        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays referenced for the
        /// life of the process; a delegate reachable only from native code could be collected while
        /// native code still holds its pointer.
        /// </summary>
        private static OnMessageDismissedDelegate s_onMessageDismissed = OnMessageDismissedCallback;

        /// <summary>
        /// Opaque native service pointer from the constructor; every imported call takes it as its
        /// first argument, and nothing here checks it for zero.
        /// </summary>
        IntPtr m_nativeServicePtr;
        /// <summary>
        /// Set on the first session start of this instance, so the dismissal callback is registered
        /// with native code only once however many times StartSession or StartSessionForUser run.
        /// </summary>
        bool m_sessionStartPreviouslyInvoked;
        
    #region Service Id

        public static string ServiceId
        {
            get
            {
                return "swrve";
            }
        }

     #endregion

    #region Native Code Import

        /// <summary>
        /// Every import binds to the "game" native library by name; the int results and int out
        /// values stand for booleans and are converted with ToBool in the wrappers below.
        /// </summary>
        [DllImport("game")]
        static extern void BFSwrveStartSession(IntPtr nativeServicePtr);
        
        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveStartSessionForUser(IntPtr nativeServicePtr, string userID);

        [DllImport("game")]
        static extern int BFSwrveIsSessionActive(IntPtr nativeServicePtr);

        [DllImport("game")]
        static extern void BFSwrveSetResourceDefaults(IntPtr nativeServicePtr, string resourceName, int numAttributes, string[] attributeKeys, string[] attributeValues);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveGetResourceAttributeAsString(IntPtr nativeServicePtr, string resourceName,  string attributeName, out string attribute);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveGetResourceAttributeAsFloat(IntPtr nativeServicePtr, string resourceName, string attributeName, out float attribute);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveGetResourceAttributeAsInt(IntPtr nativeServicePtr, string resourceName, string attributeName, out int attribute);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveGetResourceAttributeAsBool(IntPtr nativeServicePtr, string resourceName, string attributeName, out int attribute);

        [DllImport("game")]
        static extern void BFSwrveRefreshResources(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveCanShowInAppMessageForEvent(IntPtr nativeServicePtr, string eventName, out int canShowInAppMessageForEvent);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveDismissInAppMessage(IntPtr nativeServicePtr);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveSendEvent(IntPtr nativeServicePtr, string eventName);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveSendEventWithPayload(IntPtr nativeServicePtr, string eventName, int numValues, string[] payloadKeys, string[] payloadValues);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveSendPurchasedItemEvent(IntPtr nativeServicePtr, string itemID,  string currencyID,  float cost, int quantity);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveSendCurrencyGivenEvent(IntPtr nativeServicePtr, string currencyID,  float quantity);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveSendUnvalidatedIAPEvent(IntPtr nativeServicePtr, int numRewards, string[] rewardsKeys,
                                             long[] rewardsValues, int numCurrencies,
                                             string[] currenciesKeys, long[] currenciesValues,
                                             double premiumCost, string currencyID,
                                             string productID, int quantity);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveAssociateUserId(IntPtr nativeServicePtr, string userId);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveAssociateUserInformation(IntPtr nativeServicePtr, int count, string[] keys, string[] values);

        [DllImport("game")]
        static extern PlatformErrorInternal BFSwrveDisassociateUserInformation(IntPtr nativeServicePtr, int count, string[] keys);

        [DllImport("game")]
        static extern void BFSwrveRegisterForMessageDismissedCallback(IntPtr nativeServicePtr, OnMessageDismissedDelegate callback);

    #endregion
    
    #region Public Interface

		/// <summary>
		/// Only stores the pointer; no native call is made and no callback is registered until
		/// StartSession or StartSessionForUser runs.
		/// </summary>
		public SwrveService(IntPtr nativeServicePtr)
		{
			m_nativeServicePtr = nativeServicePtr;
		}

		void RegisterDismissCallbackToNative()
		{
			// Both session methods call this after the native start call, and StartSessionForUser
			// calls it even when that call returned an error, because the flag does not depend on
			// the result.
			if (m_sessionStartPreviouslyInvoked == false)
			{
				m_sessionStartPreviouslyInvoked = true;
				BFSwrveRegisterForMessageDismissedCallback(m_nativeServicePtr, s_onMessageDismissed);
			}
		}

		public void StartSession()
		{
			BFSwrveStartSession(m_nativeServicePtr);
			RegisterDismissCallbackToNative();
		}

		public PlatformError<SwrveResponseCode> StartSessionForUser(string userID)
		{	   
			PlatformErrorInternal result = BFSwrveStartSessionForUser(m_nativeServicePtr, userID);
			RegisterDismissCallbackToNative(); 
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
           
		}

		public bool IsSessionActive()
		{
			return BFSwrveIsSessionActive(m_nativeServicePtr).ToBool();
		}

		public System.Action<DeepLinkData[]> MessageDismissedHandler { get; set; }
		
		/// <summary>
		/// Static because native code calls it with no instance, so it reaches the handler through
		/// whatever ISwrveService ServiceRegistry returns, which need not be this object.
		/// </summary>
		[AOT.MonoPInvokeCallback(typeof(OnMessageDismissedDelegate))]
		static void OnMessageDismissedCallback(string jsonString)
		{
			var data = JsonConvert.DeserializeObject<DeepLinkData[]>(jsonString);
			// If no service is registered the parsed data is dropped; a null handler is skipped by
			// the null-conditional invoke.
			var swrveService = ServiceRegistry.GetService<ISwrveService>();
			if (swrveService != null)
			{
				swrveService.MessageDismissedHandler?.Invoke(data);
			}
		}

		/// <summary>
		/// Dictionary Keys and Values enumerate in the same order, so keys[i] pairs with values[i];
		/// for {a:1, b:2} len is 2, keys are a,b and values are 1,2. A null dictionary throws on
		/// Count before any native call.
		/// </summary>
		public void SetResouceDefaults(string resourceName, Dictionary<string, string> attributes)
		{
			int len = attributes.Count;
			var keys = new string[len];
			var values = new string[len];
			attributes.Keys.CopyTo(keys, 0);
			attributes.Values.CopyTo(values, 0);

			BFSwrveSetResourceDefaults(m_nativeServicePtr, resourceName, len, keys, values);
		}

		public PlatformError<SwrveResponseCode> GetResourceAttributeAsString(string resourceName, string attributeName, out string attribute)
		{
			var result = BFSwrveGetResourceAttributeAsString(m_nativeServicePtr, resourceName, attributeName, out attribute);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> GetResourceAttributeAsFloat(string resourceName, string attributeName, out float attribute)
		{
			var result = BFSwrveGetResourceAttributeAsFloat(m_nativeServicePtr, resourceName, attributeName, out attribute);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> GetResourceAttributeAsInt(string resourceName, string attributeName, out int attribute)
		{
			var result = BFSwrveGetResourceAttributeAsInt(m_nativeServicePtr, resourceName, attributeName, out attribute);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> GetResourceAttributeAsBool(string resourceName, string attributeName, out bool attribute)
		{
			// The native side writes an int, so a temporary receives it and ToBool turns it into
			// the out bool; the out value is set whatever result code comes back, so callers
			// should check the error first.
			int temp = 0;
			var result = BFSwrveGetResourceAttributeAsBool(m_nativeServicePtr, resourceName, attributeName, out temp);
			attribute = temp.ToBool();
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		/// <summary>
		/// Completes an asynchronous call: the IntPtr is the GCHandle pointer given to native code,
		/// turned back into its ServiceResponseHandle; if that lookup yields null, the result is
		/// dropped.
		/// </summary>
		[AOT.MonoPInvokeCallback(typeof(OnResponseDelegate))]
		static void OnResponseCallback(IntPtr handle, PlatformErrorInternal error)
		{
			var responseHandle = ServiceResponseHandle<SwrveResponseCode>.ServiceResponseHandleFromIntPtr(handle);
			if (responseHandle != null)
			{
				responseHandle.Fulfill(PlatformError<SwrveResponseCode>.MakeFromInternal(error));
			}
		}

		/// <summary>
		/// Returns at once with a pending response, which is fulfilled later when native code
		/// invokes OnResponseCallback with the same handle pointer.
		/// </summary>
		public ServiceResponse<SwrveResponseCode> RefreshResources()
		{
			var responseHandle = new ServiceResponseHandle<SwrveResponseCode>();
			BFSwrveRefreshResources(m_nativeServicePtr, responseHandle.GCHandleAsIntPtr, OnResponseCallback);
			return responseHandle.ServiceResponse;
		}

		public PlatformError<SwrveResponseCode> CanShowInAppMessageForEvent(string eventName, out bool canShowInAppMessageForEvent)
		{
			// Same int-to-bool pattern as GetResourceAttributeAsBool; the out value is assigned
			// even when the call fails.
			int intOut = 0;
			var result = BFSwrveCanShowInAppMessageForEvent(m_nativeServicePtr, eventName, out intOut);
			canShowInAppMessageForEvent = intOut.ToBool();
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> DismissInAppMessage()
		{
			var result = BFSwrveDismissInAppMessage(m_nativeServicePtr);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> SendEvent(string eventName)
		{
			var result = BFSwrveSendEvent(m_nativeServicePtr, eventName);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		/// <summary>
		/// The payload goes through the same parallel-array flattening as SetResouceDefaults, with
		/// len passed as the count for both arrays.
		/// </summary>
		public PlatformError<SwrveResponseCode> SendEvent(string eventName, Dictionary<string, string> payload)
		{
			var len = payload.Count;
			string[] keys = new string[len];
			string[] values = new string[len];

			payload.Keys.CopyTo( keys, 0 );
			payload.Values.CopyTo( values, 0 );

			var result = BFSwrveSendEventWithPayload(m_nativeServicePtr, eventName, len, keys, values);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> SendPurchasedItemEvent(string itemID, string currencyID, float cost, int quantity)
		{
			var result = BFSwrveSendPurchasedItemEvent(m_nativeServicePtr, itemID, currencyID, cost, quantity);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> SendCurrencyGivenEvent(string currencyID, float quantity)
		{
			var result = BFSwrveSendCurrencyGivenEvent(m_nativeServicePtr, currencyID, quantity);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		/// <summary>
		/// Each dictionary becomes its own pair of key and value arrays; ToArray on Keys and Values
		/// keeps their shared order, and each count is the length of its keys array, so an empty
		/// dictionary passes a count of zero.
		/// </summary>
		public PlatformError<SwrveResponseCode> SendUnvalidatedIAPEvent(Dictionary<string, long> rewards, Dictionary<string, long> currencies,
								   double premiumCost, string currencyID, string productID, int quantity)
		{
			string[] rewardsKey = rewards.Keys.ToArray();
			long[] rewardsValue = rewards.Values.ToArray();
			string[] currenciesKey = currencies.Keys.ToArray();
			long[] currenciesValue = currencies.Values.ToArray();

			var result = BFSwrveSendUnvalidatedIAPEvent(m_nativeServicePtr, rewardsKey.Length, rewardsKey, rewardsValue, currenciesKey.Length, currenciesKey, currenciesValue,
								   premiumCost, currencyID, productID, quantity);

			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> AssociateUserId(string userId)
		{
			var result = BFSwrveAssociateUserId(m_nativeServicePtr, userId);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> AssociateUserInformation(ParameterSet userInformation)
		{
			// The count sent to native code is the length of the keys array taken from the
			// ParameterSet.
			var keys = userInformation.KeysAsArray();
			var values = userInformation.ValuesAsArray();

			var result = BFSwrveAssociateUserInformation(m_nativeServicePtr, keys.Length, keys, values);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

		public PlatformError<SwrveResponseCode> DisassociateUserInformation(List<string> keys)
		{
			// Copies the list in its own order; a null list throws before any native call.
			var arrayKeys = keys.ToArray();

			var result = BFSwrveDisassociateUserInformation(m_nativeServicePtr, arrayKeys.Length, arrayKeys);
			return PlatformError<SwrveResponseCode>.MakeFromInternal(result);
		}

    #endregion
	}
}
