using UnityEngine;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.UI;

/// <summary>
/// Wraps platform dialogs, a web view and mail in static calls that queue coroutines, so callers
/// need no coroutine or service access of their own.
/// </summary>
public class UtilityPlatformManager : MonoBehaviour 
{
	//Coroutine usage is encapsulated in static methods out here so that they can be called from code
	//w/o knowledge of how Dalrovik.Platform works.

	//
	//Encapsulated Coroutines
	//
	public static void attemptShowQuitConfirmation()
	{
		CoroutineManager.AddCoroutine(executeQuitConfirmation());
	}

	public static void openSupportMailInterface(string recipient)
	{
		CoroutineManager.AddCoroutine(executeEmailInterface(recipient));
	}

	public static void attemptShowRatingsDialog()
	{
		CoroutineManager.AddCoroutine(executeRatingsDialog());
		// The streak counter is reset as soon as the dialog is queued, before the player answers
		// or the dialog shows, and even when no UI service exists.
		UserdataManager.resetRecordBreakingStreaksLost();
	}
	
	public static void attemptShowPrivacyPolicy()
	{
		string url = "http://www.example-studio.example/help/privacy-policy-3/";
		CoroutineManager.AddCoroutine(executeWebView(url));
	}
	
	//executes a quit confirmation dialog.
	private static System.Collections.IEnumerator executeQuitConfirmation()
	{
		Debug.Log("executeQuitConfirmation");
		//Get a reference to the UIService from the ServiceRegistry
		var service = ServiceRegistry.GetService<IUIService>();
		
		//If we do get back a service, show a dialog and then wait for the response
		if (service != null)
		{
			string title_text = LocalizationManager.getResolvedText("quit_title");
			string msg_text = LocalizationManager.getResolvedText("quit_body");
			string okay_text = LocalizationManager.getResolvedText("exit");
			string no_text = LocalizationManager.getResolvedText("cancel");
		
			// Button order matters: index 0 is the exit button, which the choice check below
			// relies on.
			string[] responses = {okay_text, no_text};
			
			var response = service.ShowDialog(title_text, msg_text, responses);
			yield return response;
			
			Debug.Log("Got a response");

			//Check for error, if true, there was a problem showing the dialog
			if (response.Error == null)
			{
				//Get the index of the response, it will correspond to the index of the title (i.e. 0 == Okay)
				int choice = response.Value;
				
				Debug.Log("Choice is made " + choice);

				// Only the exit button quits; cancel or any other index just closes the dialog.
				if (choice == 0)
					DalrovikApplication.Exit();
			}
			else
			{
				Debug.Log("Error in response");
			}
		}
	}

	/// <summary>
	/// Public and not wrapped, so callers must start this coroutine themselves; a single button
	/// means the response only signals dismissal.
	/// </summary>
	public static System.Collections.IEnumerator executeIAPWarning()
	{
		var service = ServiceRegistry.GetService<IUIService>();
		if (service != null)
		{
			string title_text = LocalizationManager.getResolvedText("iap_warning_title");
			string msg_text = LocalizationManager.getResolvedText("iap_warning_body_android_PT2");
			string okay_text = LocalizationManager.getResolvedText("iap_warning_okay");
		
			string[] buttons = {okay_text};
			
			var response = service.ShowDialog(title_text, msg_text, buttons);
			yield return response;

			if(response.Error != null)
			{
				Debug.LogError("IAP warning prompt error: " + response.Error.Code);
			}
		}
	}

	/// <summary>
	/// Public and not wrapped like the others; callers queue it themselves.
	/// </summary>
	public static System.Collections.IEnumerator executeUpdatePrompt()
	{
		Dalrovik.Platform.UI.IUIService service = Dalrovik.Platform.Core.ServiceRegistry.GetService<Dalrovik.Platform.UI.IUIService>();
		
		//If we do get back a service, show a dialog and then wait for the response
		if (service != null)
		{
			string title_text = LocalizationManager.getResolvedText("application_update_title");
			string msg_text = LocalizationManager.getResolvedText("application_update_message");
			string yes_text = LocalizationManager.getResolvedText("application_update_yes");
			string no_text = LocalizationManager.getResolvedText("application_update_no");
			string later_text = LocalizationManager.getResolvedText("application_update_later");
			
			var response = service.PromptForApplicationUpdate(title_text, msg_text, yes_text, no_text, later_text);
			yield return response;

			//Check for error, if true, there was a problem showing the dialog
			if (response.Error != null)
			{
				Debug.LogError("Update prompt error: " + response.Error.Code);
			}
		}
	}

	private static System.Collections.IEnumerator executeRatingsDialog()
	{
		Dalrovik.Platform.UI.IUIService service = Dalrovik.Platform.Core.ServiceRegistry.GetService<Dalrovik.Platform.UI.IUIService>();
		
		//If we do get back a service, show a dialog and then wait for the response
		if (service != null)
		{
			string title_text = LocalizationManager.getResolvedText("rating_title");
			string msg_text = LocalizationManager.getResolvedText("rating_body");
			string yes_text = LocalizationManager.getResolvedText("rating_yes_text");
			string no_text = LocalizationManager.getResolvedText("rating_no_text");
			
			var response = service.ShowRatingsDialog(title_text, msg_text, yes_text, no_text);
			yield return response;

			//Check for error, if true, there was a problem showing the dialog
			if (response.Error != null)
			{
				Debug.LogError("Ratings dialog error: " + response.Error.Code);
			}
			else
			{
				// The rating event is sent only when the dialog showed without error, whichever
				// button was chosen.
				AnalyticsManager.sendRatingPromptEvent();
			}
		}
	}

	//executes a web view.
	private static System.Collections.IEnumerator executeWebView(string url)
	{
		// When no information service exists, connectivity is not checked and the web view is
		// tried anyway.
		var informationService = ServiceRegistry.GetService<IInformationService>();
		if (informationService != null)
		{
			var connected = false;
			// connected stays false if the query leaves it unset, so an unanswered query shows the
			// unavailable popup.
			informationService.Query("net.connected", ref connected);
			if(!connected)
			{
				showFeatureUnavilablePopup();
				yield break;
			}
		}
		
		//Get a reference to the UIService from the ServiceRegistry
		var service = ServiceRegistry.GetService<IUIService>();

		//If we do get back a service, show the web view and then wait for the response
		if (service != null)
		{
			var response = service.ShowWebView(url, UIOrientation.Any);
			yield return response;

			//Check for error, if true, there was a problem showing the web view
			if (response.Error != null)
			{
				Debug.LogError("Web view error: " + response.Error.Code);
			}
		}
	}

	public static System.Collections.IEnumerator executeEmailInterface(string recipient)
	{
		//Get a reference to the UIService from the ServiceRegistry
		var service = ServiceRegistry.GetService<IUIService>();
		
		//If we do get back a service, show a dialog and then wait for the response
		if (service != null)
		{
			//Create a ComposeMailParams object for settings
			var mail_params = new ComposeMailParams();
			var recipients = new System.Collections.Generic.List<string>();
			recipients.Add(recipient);
			mail_params.m_recipients = recipients;
				
			string platform = getPlatformName();
			string product = getProductName();
			// With platform "android" the subject reads "[Support][android] Paper Toss Boss".
			string subject_line = "[Support][" + platform + "] " + product;

			string missions_completed = UserdataManager.getCompletedMissionCount().ToString();
			string operating_system = getOperatingSystem();
			string overmind_id = IAPManager.getOvermindID();
			string objects_code = UserdataManager.getObjectCodeString();
			string pp = UserdataManager.getPaperPoints().ToString();
			
			mail_params.m_subject = subject_line;
			
			var client_version = getApplicationVersion();
			var device = getDeviceName();
			// Leading blank lines leave room for the player to write above the device and progress
			// details.
			mail_params.m_body = "\n\n\n app_version: "  + client_version
								+  " \nDevice: "  + device
								+  " \nMissions_completed: "  + missions_completed
								+  " \nOS: "  + operating_system
								+  " \novermind_id: "  + overmind_id
								+  " \nobjects: "  + objects_code
								+  " \npp: "  + pp;

			var response = service.ShowComposeMailDialog(mail_params);
			yield return response;
			
			if (response.Error != null)
			{
				Debug.Log("Email error: " + response.Error.Code);
				
				// Unsupported means no mail account is set up, so the player is told how to fix
				// it; other errors are only logged.
				if(response.Error.Code == UIResponseCode.Unsupported)
				{
					LocalizationManager.LocalizedString title = new LocalizationManager.LocalizedString("mail_not_setup");
					LocalizationManager.LocalizedString body = new LocalizationManager.LocalizedString("setup_mail");
					LocalizationManager.LocalizedString button = new LocalizationManager.LocalizedString("okay");
					HUDRelay.ShowGenericPopup(title, body, button);
				}
			}
		}
	}

//*******************
	//System information
	private static string getOperatingSystem()
	{
		// Starting from empty strings means a missing service or an unanswered query still yields
		// a string, at worst a single space.
		string os_name = string.Empty;
		string os_version = string.Empty;
		var service = ServiceRegistry.GetService<IInformationService>();
		if (service != null)
		{
			service.Query("system.name", ref os_name);
			service.Query("system.version", ref os_version);
		}
		return os_name + " " + os_version;
	}

	/// <summary>
	/// Returns "unknown" only when the service is missing; a failed query returns an empty string.
	/// </summary>
	public static string getPlatformName()
	{
		var service = ServiceRegistry.GetService<IInformationService>();
		if (service != null)
		{
			string name = string.Empty;
			service.Query("application.platform", ref name);
			return name;
		}
		else
			return "unknown";
	}
	
	public static string getProductName()
	{
		return "Paper Toss Boss";
	}
	
	public static string getDeviceName()
	{
		var service = ServiceRegistry.GetService<IInformationService>();
		if (service != null)
		{
			string name = string.Empty;
			service.Query("hw.description", ref name);
			return name;
		}
		else
			return "unknown";
	}
	
	public static string getApplicationVersion()
	{
		var service = ServiceRegistry.GetService<IInformationService>();
		if (service != null)
		{
			string name = string.Empty;
			service.Query("application.version", ref name);
			return name;
		}
		else
			return "unknown";
	}


//************************

	private static void showFeatureUnavilablePopup()
	{
		Debug.Log("showFeatureUnavilablePopup");
			LocalizationManager.LocalizedString title = new LocalizationManager.LocalizedString("feature_unavailable_title");
			LocalizationManager.LocalizedString body = new LocalizationManager.LocalizedString("feature_unavailable_body");
			// The button reuses the purchasing dialog's OK text key.
			LocalizationManager.LocalizedString button = new LocalizationManager.LocalizedString("purchasing_unavailable_ok");
			HUDRelay.ShowGenericPopup(title, body, button);
	}
}
