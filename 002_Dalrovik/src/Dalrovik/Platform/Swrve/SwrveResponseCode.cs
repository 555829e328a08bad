/*
 * Outcome codes for Swrve calls; Success is 0, Invalid is -1, and failures run 1 through 9.
 */
namespace Dalrovik.Platform.Swrve
{
	public enum SwrveResponseCode
	{
		Invalid = -1,
		Success = 0,
		SessionNotStarted = 1,
		DefaultResourceKeyNotFound = 2,
		DefaultAttributeKeyNotFound = 3,
		BadAttributeRequestType = 4,
		InvalidParameter = 5,
		Timeout = 6,
		NotImplementedOnThisPlatform = 7,
		InternalError = 8,
		PlatformError = 9
	}
}
