/*
 * Time window for leaderboard score queries; the default value 0 is Today.
 */
namespace Dalrovik.Platform.GameCenter
{
	public enum GameCenterLeaderboardScoreTimeScope
	{
		Today = 0,
		Week = 1,
		AllTime = 2
	}
}
