using Dalrovik.Platform.Core;
using Dalrovik.Platform.Social;
using System.Collections.Generic;

namespace Dalrovik.Platform.GoogleGame
{
	/// <summary>
	/// Service that interfaces with Google Game Gervices
	/// </summary>
	public interface IGoogleGameService
	{
		/// <summary>
		/// Gets the unique service identifier.
		/// </summary>
		/// <value>The service identifier.</value>
		string ServiceIdentifier { get; }

		/// <summary>
		/// Gets a shorter service identifier.
		/// </summary>
		/// <value>The service identifier short.</value>
		string ServiceIdentifierShort { get; }

		/// <summary>
		/// Determines whether this instance is logged in with Google Services.
		/// </summary>
		/// <returns><c>true</c> if this instance is logged into Google Services; otherwise, <c>false</c>.</returns>
		bool IsLoggedIn();

		/// <summary>
		/// Gets the social service provider.
		/// </summary>
		/// <returns>The social service provider.</returns>
		ISocialServiceProvider GetSocialServiceProvider();

		/// <summary>
		/// Log in to Google Services.
		/// 
		/// Note: unlike the iOS implementation, silent login will attempt to show the Play Games UI if not signed in,
		/// and if there are no saved sign-in credentials. It will also show a sign-in failure pop up if user has
		/// not granted permissions for requested scopes.
		/// </summary>
		/// <param name="silent">Controls visibility of the UI to the user. If silent login fails, and the UI cannot be shown, an exception will be returned.</param>
		ServiceResponse<GoogleGameResponseCode> Login( bool silent );

		/// <summary>
		/// Log out.
		/// </summary>
		void Logout();

		/// <summary>
		/// Gets information about the signed in user.
		/// </summary>
		/// <returns>Information about the signed in user.</returns>
		Person GetMe();
		
		/// <summary>
		/// Posts a score to the specified leaderboard.
		/// </summary>
		/// <param name="score">Score.</param>
		/// <param name="leaderboardKey">Leaderboard key.</param>
		ServiceResponse<GoogleGameResponseCode> PostScore( long score, string leaderboardKey );
		
		/// <summary>
		/// Gets the leaderboard scores. The score is indexed by person id.
		/// Based on the value of the 'timeScope' input, the scores can reflect the asker's
		/// today, weekly, or all-time best scores.
		/// Based on the value of the 'playerScope' input, the score can reflect the asker's
		/// global or friends-only best scores.
		/// </summary>
		/// <param name="timeScope">Time scope.</param>
		/// <param name="playerScope">Player scope.</param>
		/// <param name="maxResults">Max number of scores to return.</param>
		/// <param name="leaderboardKey">Identifier for the leaderboard.</param>
		ServiceResponse<GoogleGameResponseCode, List<FriendScore>> GetLeaderboardScores( GoogleGameLeaderboardScoreTimeScope timeScope,
																							GoogleGameLeaderboardPlayerScope playerScope,
																							uint maxResults,
																							string leaderboardKey );
		
		/// <summary>
		/// Gets the signed in user's score for the specified time scope.
		/// </summary>
		/// <param name="timeScope">Time scope.</param>
		/// <param name="leaderboardKey">Leaderboard key.</param>
		ServiceResponse<GoogleGameResponseCode, long> GetMyScore( GoogleGameLeaderboardScoreTimeScope timeScope, string leaderboardKey );
		
		/// <summary>
		/// Display the leaderboards UI.
		/// </summary>
		/// <returns>The leaderboard UI.</returns>
		/// <param name="leaderboardKey">Leaderboard key.</param>
		ServiceResponse<GoogleGameResponseCode> DisplayLeaderboardUI( string leaderboardKey );

		/// <summary>
		/// Display the leaderboards all UI.
		/// </summary>
		/// <returns>The leaderboard all UI.</returns>
		ServiceResponse<GoogleGameResponseCode> DisplayAllLeaderboardsUI();

		/// <summary>
		/// Reports completion of a single achievement.
		/// </summary>
		/// <param name="achievementKey">Achievement key.</param>
		ServiceResponse<GoogleGameResponseCode> UnlockAchievement( string achievementKey );

		/// <summary>
		/// Set the number of completed steps for an incremental achievement.
		/// </summary>
		/// <param name="achievementKey">Achievement key.</param>
		/// <param name="steps">Number of steps to increment the achievement.</param>
		ServiceResponse<GoogleGameResponseCode> IncrementAchievementProgress( string achievementKey, int steps );

		/// <summary>
		/// Set the current total progress towards an incremental
		/// achievement. If this value is less than the current value recorded
		/// on the server, it is a no-op.
		/// </summary>
		/// <param name="achievementKey">Achievement key.</param>
		/// <param name="progress">Progress.</param>
		ServiceResponse<GoogleGameResponseCode> SetAchievementProgress( string achievementKey, int progress );

		/// <summary>
		/// Reveals an achievement.
		/// </summary>
		/// <param name="achievementKey">Achievement key.</param>
		ServiceResponse<GoogleGameResponseCode> RevealAchievement( string achievementKey );

		/// <summary>
		/// Loads the players progress towards all achievements.
		/// </summary>
		ServiceResponse<GoogleGameResponseCode, List<Achievement>> LoadAchievements();
		
		/// <summary>
		/// Display the Achievement UI.
		/// </summary>
		/// <returns>The achievement UI.</returns>
		ServiceResponse<GoogleGameResponseCode> DisplayAchievementsUI();
	}
}
