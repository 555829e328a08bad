/*
 * Register for local notifications only, or for local plus remote; the default is Local.
 */
namespace Dalrovik.Platform.Notification
{
	public enum NotificationRegistrationType
	{
		Local = 0,
		LocalAndRemote = 1
	}
}
