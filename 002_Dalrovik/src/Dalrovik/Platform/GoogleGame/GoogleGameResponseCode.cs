/*
 * Outcome codes for Google game service calls; no member has the value 0, so the enum default is
 * unnamed.
 */
namespace Dalrovik.Platform.GoogleGame
{
	public enum GoogleGameResponseCode
	{
		Invalid = -1,
		Cancelled = 1,
		Unavailable = 2,
		PhotoUnvailable = 3,
		ConnectionSuspended = 4,
		RequestInFlight = 5,
		NotLoggedIn = 6,
		NoNetworkConnection = 7,
		InvalidLeaderboardKey = 8,
		InvalidAchievementKey = 9,
		InternalError = 10,
		PlatformError = 11
	}
}
