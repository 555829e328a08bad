/*
 * Tweet outcome codes; Success is 0 and failures are positive.
 */
namespace Dalrovik.Platform.Twitter
{
	public enum TwitterResponseCode
	{
		Invalid = -1,
		Success = 0,
		InternalError = 1,
		Cancelled = 2,
		RequestInProgress = 3,
		NotAvailable = 4
	}
}
