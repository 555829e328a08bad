/*
 * Result of the compose mail dialog; the default 0 is Cancelled.
 */
namespace Dalrovik.Platform.UI
{
	public enum MailComposeResult
	{
		Invalid = -1,
		Cancelled = 0,
		Saved = 1,
		Sent = 2
	}
}
