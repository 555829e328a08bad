/*
 * Chooses global or friends-only scores for leaderboard queries; the default is Global.
 */
namespace Dalrovik.Platform.GameCenter
{
	public enum GameCenterLeaderboardPlayerScope
	{
		Global = 0,
		Friends = 1
	}
}
