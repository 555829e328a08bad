/*
 * Global or friends-only scope for leaderboard score queries; the default is Global.
 */
namespace Dalrovik.Platform.GoogleGame
{
	public enum GoogleGameLeaderboardPlayerScope
	{
		Global = 0,
		Friends = 1
	}
}
