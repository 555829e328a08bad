using System;
using System.Collections.Generic;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Social;

namespace Dalrovik.Platform.Facebook
{
	/// <summary>
	/// Service that interfaces with Facebook.
	/// </summary>
	public interface IFacebookService
	{
		/// <summary>
		/// Gets the unique service identifier.
		/// </summary>
		/// <value>The service identifier.</value>
		string ServiceIdentifier { get; }

		/// <summary>
		/// Gets a shorter service identifier.
		/// </summary>
		/// <value>The service identifier short.</value>
		string ServiceIdentifierShort { get; }

		/// <summary>
		/// Determines whether this instance is logged in.
		/// </summary>
		/// <returns><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</returns>
		bool IsLoggedIn();

		/// <summary>
		/// Log in to Facebook.
		/// </summary>
		/// <param name="silent">controls visibility of native UI</param>
		ServiceResponse<FacebookResponseCode> Login(bool silent);

		/// <summary>
		/// Gets the social service provider.
		/// </summary>
		/// <returns>The social service provider.</returns>
		ISocialServiceProvider GetSocialServiceProvider();

		/// <summary>
		/// Log out.
		/// </summary>
		void Logout();

		/// <summary>
		/// Gets infomration about the signed in user.
		/// </summary>
		/// <returns>Information about the signed in user.</returns>
		Person GetMe();

		/// <summary>
		/// Get extended information about the signed in user.
		/// </summary>
		/// <returns>Extended information about the signed in user.</returns>
		PersonExtended GetMeExtended();

		/// <summary>
		/// Gets the access token.
		/// </summary>
		/// <param name="accessToken">OUTPUT - Access token.</param>
		bool GetAccessToken(out string accessToken);

		/// <summary>
		/// Sets the iOS native share dialog priorities.
		/// This indicates what options should be tried, in which order,
		/// when attempting to show the iOS native Facebook share dialog.
		/// For example: if the native Facebook app is not installed
		/// the essential option might be to use the embedded iOS
		/// web view.
		/// FacebookiOSShareDialogMode.WebBrowser is most useful for testing
		/// since the native dialogs require you to run on device and in order
		/// for the web dialog to work, your app must be live on the Facebook
		/// developer portal.
		/// </summary>
		/// <param name="shareDialogModePriorityList">The list of the priority of preferences.</param>
		PlatformError<FacebookResponseCode> SetiOSShareDialogModePriorities(
				PrioritySet<FacebookiOSShareDialogMode> shareDialogModePriorityList);

		/// <summary>
		/// Sets the Android native share dialog priorities.
		/// This indicates what options should be tried, in which order,
		/// when attempting to show the Android native Facebook share dialog.
		/// </summary>
		/// <param name="shareDialogModePriorityList">The list of the priority of preferences.</param>
		PlatformError<FacebookResponseCode> SetAndroidShareDialogModePriorities(
				PrioritySet<FacebookAndroidShareDialogMode> shareDialogModePriorityList);

		/// <summary>
		/// Share content with Facebook.
		/// </summary>
		/// <param name="content">Content to share.</param>
		/// <param name="mode">NATIVE vs. WEB_BROWSER.</param>
		ServiceResponse<FacebookResponseCode> ShareLinkContent(FacebookShareLinkContent content, FacebookShareLinkContentMode mode);

		/// <summary>
		/// Determines whether the given FacebookShareLinkContentMode is available.
		/// </summary>
		/// <returns><c>true</c> if is app request content mode supported the specified mode; otherwise, <c>false</c>.</returns>
		/// <param name="mode">Mode.</param>
		bool IsShareLinkContentModeSupported(FacebookShareLinkContentMode mode);

		/// <summary>
		/// Sends an app request.
		/// </summary>
		/// <param name="filter">Used to filter the app request dialogs social suggestions (e.g. invitable friends or user's with the app already installed</param>
		/// <param name="message">Specifies the message that the user can choose to send</param>
		/// <param name="data">A data string that is passed to your app if the app is launched using this app request</param>
		ServiceResponse<FacebookResponseCode> SendAppRequest(AppRequestFilter filter, string message, string data);

		/// <summary>
		/// Sends an app request.
		/// </summary>
		/// <param name="facebookId">Facebook id</param>
		/// <param name="message">Specifies the message that the user can choose to send</param>
		/// <param name="data">A data string that is passed to your app if the app is launched using this app request</param>
		ServiceResponse<FacebookResponseCode> SendAppRequest(string facebookId, string message, string data);

		/// <summary>
		/// Sends an app request.
		/// </summary>
		/// <param name="facebookIds">Array of Facebook ids</param>
		/// <param name="message">Specifies the message that the user can choose to send</param>
		/// <param name="data">A data string that is passed to your app if the app is launched using this app request</param>
		ServiceResponse<FacebookResponseCode> SendAppRequest(string[] facebookIds, string message, string data);

		/// <summary>
		/// Post a new score to the leaderboard on Facebook.
		/// </summary>
		/// <param name="score">score</param>
		ServiceResponse<FacebookResponseCode> PostScore(long score);

		/// <summary>
		/// Get the player's score from the leaderboard on Facebook.
		/// </summary>
		/// <returns>The score.</returns>
		ServiceResponse<FacebookResponseCode, long> GetScore();

		/// <summary>
		/// Delete the player's score from the leaderboard.
		/// </summary>
		ServiceResponse<FacebookResponseCode> DeleteScore();

		/// <summary>
		/// Gets a list of app scoped friends.
		/// Sign in with extended permissions to
		/// retreive app scoped friends if necessary.
		/// </summary>
		/// <returns>The friends.</returns>
		ServiceResponse<FacebookResponseCode, List<Person>> GetFriends();

		/// <summary>
		/// Gets a photo for the specified Facebook Id.
		/// </summary>
		/// <returns>The photo.</returns>
		/// <param name="facebookId">Facebook identifier.</param>
		/// <param name="size">Size of image requested.</param>
		ServiceResponse<FacebookResponseCode, byte[]> GetPhoto(string facebookId, FacebookPhotoSize size);

		/// <summary>
		/// Configures the SDK to limit the ability for Facebook to track application start events
		/// (sets the com.facebook.sdk.ExplicitlyScheduleAppEvents flag on iOS - not applicable on other platforms).
		/// </summary>
		/// <param name="shouldLimit">boolean indicating whether to limit event and data usage.</param>
		void SetLimitEventAndDataUsage(bool shouldLimit);

		/// <summary>
		/// Gets whether limit can be used
		/// </summary>
		/// <returns><c>true</c>, if limit was eventd, <c>false</c> otherwise.</returns>
		bool GetLimitEventAndDataUsage();

		/// <summary>
		/// This allows basic logging without parameters for purchase events
		/// </summary>
		/// <param name="purchaseAmount">Purchase amount</param>
		/// <param name="currencyCode">Currency code</param>
		void LogPurchase(double purchaseAmount, string currencyCode);
		
		/// <summary>
		/// This method is used to log purchase event for consumable IAP products.
		/// </summary>
		/// <param name="purchaseAmount">Purchase amount</param>
		/// <param name="currencyCode">Currency code</param>
		/// <param name="parameters">optional parameters</param>
		PlatformError<FacebookResponseCode> LogPurchase (double purchaseAmount, string currencyCode, ParameterSet parameters);

		/// <summary>
		/// Logs event
		/// </summary>
		/// <param name="eventName">name of the event</param>
		PlatformError<FacebookResponseCode> LogEvent (string eventName);
		
		/// <summary>
		/// Logs a custom event
		/// </summary>
		/// <param name="eventName">name of the event</param>
		/// <param name="parameters">optional parameters</param>
		PlatformError<FacebookResponseCode> LogEvent (string eventName, ParameterSet parameters);
		
		/// <summary>
		/// Logs a custom event
		/// </summary>
		/// <param name="eventName">name of the event</param>
		/// <param name="valueToSum">value of the event</param>
		PlatformError<FacebookResponseCode> LogEvent (string eventName, double valueToSum);
		
		/// <summary>
		/// Logs a custom event
		/// </summary>
		/// <param name="eventName">name of the event</param>
		/// <param name="valueToSum">value of the event</param>
		/// <param name="parameters">optional parameters</param>
		PlatformError<FacebookResponseCode> LogEvent (string eventName, double valueToSum, ParameterSet parameters);
	}
}
