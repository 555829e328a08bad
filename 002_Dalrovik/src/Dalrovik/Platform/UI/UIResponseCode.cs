/*
 * Outcome codes for native UI calls, with Success at 0.
 */
namespace Dalrovik.Platform.UI
{
	public enum UIResponseCode
	{
		Invalid = -1,
		Success = 0,
		Canceled = 1,
		RatingsDialogNotConfigured = 2,
		RatingsDialogExpired = 3,
		MailNotConfigured = 4,
		/// <summary>
		/// Alias of MailNotConfigured; both have the value 4, so they compare equal.
		/// </summary>
		Unsupported = MailNotConfigured,
		NoApplicationUpdateAvailable = 5,
		ApplicationPromptExpired = 6,
		NoImplementation = 7,
		InvalidParameters = 8,
		RequestInFlight = 9,
		InternalError = 10,
		PlatformError = 11
	}
}
