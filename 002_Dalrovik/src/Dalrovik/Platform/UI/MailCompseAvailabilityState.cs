/*
 * Mail compose availability; Available is 0 and Invalid is -1.
 */
namespace Dalrovik.Platform.UI
{
	public enum MailCompseAvailabilityState
	{
		Invalid = -1,
		Available = 0,
		Unavailable = 1,
		Uknown = 2
	}
}
