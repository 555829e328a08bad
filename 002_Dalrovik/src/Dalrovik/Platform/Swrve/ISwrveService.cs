using System;
using System.Collections.Generic;
using Dalrovik.Platform.Core;


namespace Dalrovik.Platform.Swrve
{
	/// <summary>
	/// Service that provides Swrve functions.
	/// </summary>
	public interface ISwrveService
	{
		/// <summary>
		/// Delegate to call when a Swrve message is dismissed.
		/// The delegate provides information about a deeplink as described here:
		/// http://docs.swrve.com/developer-documentation/integration/ios/deeplinks-and-responding-to-app-buttons/
		/// </summary>
		Action<DeepLinkData[]> MessageDismissedHandler { get; set; }

		/// <summary>
		/// Starts the session.
		/// </summary>
		void StartSession();

		/// <summary>
		/// Determines whether the session is active.
		/// </summary>
		/// <returns><c>true</c> if this instance is session active; otherwise, <c>false</c>.</returns>
		bool IsSessionActive();

		/// <summary>
		/// Starts the session for a user. (Mainly for Android)
		/// </summary>
		PlatformError<SwrveResponseCode> StartSessionForUser(string userID);

		/// <summary>
		/// Sets the resouce defaults. For internal use only.  This method provides default values for
		/// resouce attributes so that the default resource dictionary never contains null or empty values.
		/// </summary>
		/// <param name="resourceName">Resource name.</param>
		/// <param name="attributes">Attributes.</param>
		void SetResouceDefaults(string resourceName, Dictionary<string, string> attributes);

		/// <summary>
		/// Refreshes the resources dictionary with values from localsettings.json.
		/// </summary>
		ServiceResponse<SwrveResponseCode> RefreshResources();

		/// <summary>
		/// Gets the resource attribute as string.
		/// </summary>
		/// <returns>The resource attribute as string.</returns>
		/// <param name="resourceName">Resource name.</param>
		/// <param name="attributeName">Attribute name.</param>
		/// <param name="attribute">OUPUT - Attribute to return.</param>
		PlatformError<SwrveResponseCode> GetResourceAttributeAsString(string resourceName, string attributeName, out string attribute);

		/// <summary>
		/// Gets the resource attribute as float.
		/// </summary>
		/// <returns>The resource attribute as float.</returns>
		/// <param name="resourceName">Resource name.</param>
		/// <param name="attributeName">Attribute name.</param>
		/// <param name="attribute">OUPUT - Attribute to return.</param>
		PlatformError<SwrveResponseCode> GetResourceAttributeAsFloat(string resourceName, string attributeName, out float attribute);

		/// <summary>
		/// Gets the resource attribute as int.
		/// </summary>
		/// <returns>The resource attribute as int.</returns>
		/// <param name="resourceName">Resource name.</param>
		/// <param name="attributeName">Attribute name.</param>
		/// <param name="attribute">OUPUT - Attribute to return.</param>
		PlatformError<SwrveResponseCode> GetResourceAttributeAsInt(string resourceName, string attributeName, out int attribute);

		/// <summary>
		/// Gets the resource attribute as bool.
		/// </summary>
		/// <returns>The resource attribute as bool.</returns>
		/// <param name="resourceName">Resource name.</param>
		/// <param name="attributeName">Attribute name.</param>
		/// <param name="attribute">OUPUT - Attribute to return.</param>
		PlatformError<SwrveResponseCode> GetResourceAttributeAsBool(string resourceName, string attributeName, out bool attribute);

		/// <summary>
		/// Determines whether an in-app message exists and can be show for the event.
		/// </summary>
		/// <returns>The in app message for event.</returns>
		/// <param name="eventName">Event name.</param>
		/// <param name="canShowInAppMessageForEvent">OUTPUT - Indicates whether a message can be show for the event or not.</param>
		PlatformError<SwrveResponseCode> CanShowInAppMessageForEvent(string eventName, out bool canShowInAppMessageForEvent);
		
		/// <summary>
		/// Dismisses an In-App message.
		/// </summary>
		PlatformError<SwrveResponseCode> DismissInAppMessage();

		/// <summary>
		/// Sends an event.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		PlatformError<SwrveResponseCode> SendEvent(string eventName);

		/// <summary>
		/// Sends an event.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="payload">Payload.</param>
		PlatformError<SwrveResponseCode> SendEvent(string eventName, Dictionary<string, string> payload);

		/// <summary>
		/// Sends the purchased item event.
		/// </summary>
		/// <param name="itemID">Item I.</param>
		/// <param name="currencyID">Currency I.</param>
		/// <param name="cost">Cost.</param>
		/// <param name="quantity">Quantity.</param>
		PlatformError<SwrveResponseCode> SendPurchasedItemEvent(string itemID, string currencyID, float cost, int quantity);

		/// <summary>
		/// Sends the currency given event.
		/// </summary>
		/// <param name="currencyID">Currency I.</param>
		/// <param name="quantity">Quantity.</param>
		PlatformError<SwrveResponseCode> SendCurrencyGivenEvent(string currencyID, float quantity);

		/// <summary>
		/// Sends the unvalidated IAP event.
		/// </summary>
		/// <param name="rewards">Rewards.</param>
		/// <param name="currencies">Currencies.</param>
		/// <param name="premiumCost">Premium cost.</param>
		/// <param name="currencyID">Currency I.</param>
		/// <param name="productID">Product I.</param>
		/// <param name="quantity">Quantity.</param>
		PlatformError<SwrveResponseCode> SendUnvalidatedIAPEvent(Dictionary<string, Int64> rewards, Dictionary<string, Int64> currencies, double premiumCost, string currencyID, string productID, int quantity);

		/// <summary>
		/// Associates the user identifier.
		/// </summary>
		/// <param name="userId">User identifier.</param>
		PlatformError<SwrveResponseCode> AssociateUserId(string userId);

		/// <summary>
		/// Associates user information with the current user.
		/// </summary>
		/// <param name="user_information">User information.</param>
		PlatformError<SwrveResponseCode> AssociateUserInformation(ParameterSet user_information);


		/// <summary>
		/// Disassociates the user information.
		/// </summary>
		/// <param name="keys">Key.</param>
		PlatformError<SwrveResponseCode> DisassociateUserInformation(List<string> keys);
	}
}
