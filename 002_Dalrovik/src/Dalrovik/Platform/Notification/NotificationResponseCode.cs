/*
 * Outcome codes for notification calls; Success is 0, Invalid is -1, and failures are positive.
 */
namespace Dalrovik.Platform.Notification
{
	public enum NotificationResponseCode
	{
		Invalid = -1,
		Success = 0,
		RequestInFlight = 1,
		Unimplemented = 2,
		RemoteNotificationsUnavailable = 3,
		TokenRefreshFailed = 4,
		UserCanceled = 5,
		InternalError = 6,
		PlatformError = 7
	}
}
