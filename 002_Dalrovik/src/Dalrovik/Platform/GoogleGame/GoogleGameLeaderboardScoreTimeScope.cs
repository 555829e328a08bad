/*
 * Time window for leaderboard score queries; the default value 0 is Today.
 */
namespace Dalrovik.Platform.GoogleGame
{
	public enum GoogleGameLeaderboardScoreTimeScope
	{
		Today = 0,
		Week = 1,
		AllTime = 2
	}
}
