/*
 * Outcome codes for person cache refreshes; Success is 0.
 */
namespace Dalrovik.Platform.Social
{
	public enum SocialPersonCacheResponseCode
	{
		Invalid = -1,
		Success = 0,
		RequestInFlight = 1,
		Failed = 2,
		InternalError = 3
	}
}
