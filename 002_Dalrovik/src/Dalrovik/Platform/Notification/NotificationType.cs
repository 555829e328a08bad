/*
 * Notification source; the default 0 is None, which is neither local nor remote.
 */
namespace Dalrovik.Platform.Notification
{
	public enum NotificationType
	{
		None = 0,
		Local = 1,
		Remote = 2
	}
}
