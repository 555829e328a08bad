using System.Collections.Generic;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Social
{
	/// <summary>
	/// Cache of leaderboard scores, held per provider and leaderboard. GetScores returns only what
	/// the last refresh stored.
	/// </summary>
	public interface IScoreCacheService
	{
		/// <summary>
		/// Refreshes all score data for a given provider.
		/// </summary>
		ServiceResponse<ScoreCacheResponseCode> RefreshScoresForProvider(string providerId, string leaderboardId);

		/// <summary>
		/// Returns the local client leaderboard.
		/// </summary>
		List<FriendScore> GetScores(string providerId, string leaderboardId);
	}
}
