using System;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.UI
{
	/// <summary>
	/// Service that manages the display of native UI (e.g. dialogs).
	/// </summary>
	public interface IUIService
	{
		/// <summary>
		/// Displays the modal ratings dialog.
		/// Note, this method does not do much filtering in terms of elegantly avoiding annoying a user with 
		/// unexpected ratings prompts. so be wise about when and how often you call it. Even if the native system 
		/// might allow it, we recommend doing your own minimum hour wait period before calling this again after the 
		/// user says no, and also think about how to use PlayerPrefs to limit how often in general we re ask the player 
		/// how they like the game.
		/// </summary>
		/// <returns>The ratings dialog.</returns>
		/// <param name="title">Title of dialog.</param>
		/// <param name="message">Message of dialog.</param>
		/// <param name="yesText">String to display for the positive button.</param>
		/// <param name="noText">String to display for the negative button.</param>
		ServiceResponse<UIResponseCode, AlertResponse> ShowRatingsDialog(string title, string message, string yesText, string noText);

		/// <summary>
		/// Gets the compose mail availability state.
		/// </summary>
        MailCompseAvailabilityState GetComposeMailAvailabilityState();

		/// <summary>
		/// Displays the modal compose mail dialog
		/// </summary>
		/// <param name="composeParams">Compose parameters.</param>
		ServiceResponse<UIResponseCode, MailComposeResult> ShowComposeMailDialog(ComposeMailParams composeParams);

		/// <summary>
		/// Shows an alert dialog
		/// </summary>
		/// <returns>The alert response.</returns>
		/// <param name="title">Title.</param>
		/// <param name="message">Message.</param>
		/// <param name="yesButton">String to display for the positive button.</param>
		/// <param name="cancelable">If set to <c>true</c> the tapping outside of the native dialog will close the dialog and return Cancelled as the response code.</param>
		ServiceResponse<UIResponseCode, AlertResponse> ShowAlert(string title, string message, string yesButton, bool cancelable);

		/// <summary>
		/// Shows an alert dialog
		/// </summary>
		/// <returns>The alert response.</returns>
		/// <param name="title">Title.</param>
		/// <param name="message">Message.</param>
		/// <param name="yesButton">String to display for the positive button.</param>
		/// <param name="noButton">String to display for the negative button.</param>
		/// <param name="cancelable">If set to <c>true</c> the tapping outside of the native dialog will close the dialog and return Cancelled as the response code.</param>
		ServiceResponse<UIResponseCode, AlertResponse> ShowAlert(string title, string message, string yesButton, string noButton, bool cancelable);

		/// <summary>
		/// Shows an alert dialog
		/// </summary>
		/// <returns>The alert response.</returns>
		/// <param name="title">Title.</param>
		/// <param name="message">Message.</param>
		/// <param name="yesButton">String to display for the positive button.</param>
		/// <param name="noButton">String to display for the negative button.</param>
		/// <param name="neutralButton">String to display for the neutral button.</param>
		/// <param name="cancelable">If set to <c>true</c> the tapping outside of the native dialog will close the dialog and return Cancelled as the response code.</param>
		ServiceResponse<UIResponseCode, AlertResponse> ShowAlert(string title, string message, string yesButton, string noButton, string neutralButton, bool cancelable);

		/// <summary>
		/// Shows a dialog with any number of buttons.
		/// </summary>
		/// <returns>The dialog response.</returns>
		/// <param name="title">Title.</param>
		/// <param name="message">Message.</param>
		/// <param name="buttons">Buttons.</param>
		ServiceResponse<UIResponseCode, int> ShowDialog(string title, string message, string[] buttons);
		
		/// <summary>
		/// Shows the native date picker.
		/// </summary>
		/// <returns>The date picker.</returns>
		/// <param name="minimumDate">Minimum date.</param>
		/// <param name="maximumDate">Maximum date.</param>
		/// <param name="selectedDate">Selected date.</param>
		/// <param name="buttonText">Button text.</param>
		ServiceResponse<UIResponseCode, DateTime> ShowDatePicker(DateTime minimumDate,
                                        						 DateTime maximumDate,
                                        						 DateTime selectedDate,
                                        						 string buttonText);

		/// <summary>
		/// Prompts for text input using a native dialog.
		/// </summary>
		/// <param name="startingText">Starting text.</param>
		/// <param name="placeholderText">Placeholder text.</param>
		/// <param name="confirmButton">Confirm button.</param>
		/// <param name="cancelButton">Cancel button.</param>
		ServiceResponse<UIResponseCode, string> PromptForTextInput(string startingText, string placeholderText, string confirmButton, string cancelButton);

		/// <summary>
		/// Prompts for an app update (only for Android).
		/// </summary>
		ServiceResponse<UIResponseCode> PromptForApplicationUpdate(string title, string message, string yesText, string noText, string laterText);

		/// <summary>
		/// Shows the web view.
		/// </summary>
		/// <returns>The web view.</returns>
		/// <param name="url">URL.</param>
		/// <param name="orientation">Orientation.</param>
		ServiceResponse<UIResponseCode> ShowWebView(string url, UIOrientation orientation);

		/// <summary>
		/// Shows the web view.
		/// </summary>
		/// <returns>The web view.</returns>
		/// <param name="url">URL.</param>
		/// <param name="onLoadJavascript">Javascript to inject into the page once the page has loaded.</param>
		/// <param name="orientation">Orientation.</param>
		ServiceResponse<UIResponseCode> ShowWebView(string url, string onLoadJavascript, UIOrientation orientation);

		/// <summary>
		/// Plays the local video.
		/// </summary>
		/// <returns>The local video.</returns>
		/// <param name="path">Path.</param>
		/// <param name="orientation">Orientation.</param>
		ServiceResponse<UIResponseCode> PlayLocalVideo( string path, UIOrientation orientation );

		/// <summary>
		/// Gets the URL for rating the game on the app store.
		/// </summary>
		/// <returns>The URL for rating the game on the app store.</returns>
		string GetAppRatingURL();

		/// <summary>
		/// Launches the external URL.
		/// </summary>
		/// <param name="url">URL.</param>
		void LaunchExternalUrl( string url );
	}
}
