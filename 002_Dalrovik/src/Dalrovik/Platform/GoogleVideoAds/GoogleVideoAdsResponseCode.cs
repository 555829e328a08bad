/*
 * Outcome codes for video ad calls; no member has the value 0.
 */
namespace Dalrovik.Platform.GoogleVideoAds
{
	public enum GoogleVideoAdsResponseCode
	{
		Invalid = -1,
		UserCancelled = 1,
		RequestInFlight = 2,
		AdNotAvailable = 3,
		AdUnitMismatch = 4,
		InternalError = 5,
		PlatformError = 6
	}
}
