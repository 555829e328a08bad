/*
 * Outcome codes for Game Center calls; no member equals 0, so default(GameCenterResponseCode)
 * matches none of the names below.
 */
namespace Dalrovik.Platform.GameCenter
{
	public enum GameCenterResponseCode
	{
		Invalid = -1,
		NotAuthenticated = 1,
		Authenticated = 2,
		UserCancelled = 3,
		RequestInFlight = 4,
		FeatureDisabled = 5,
		InvalidLeaderboardKey = 6,
		InvalidAchievementKey = 7,
		InvalidParameter = 8,
		FeatureUnavailable = 9,
		Base64EncodeError = 10,
		InternalError = 11,
		PlatformError = 12
	}
}
