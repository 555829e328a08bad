using Dalrovik.Platform.Core;
using Dalrovik.Platform.Social;
using System.Collections.Generic;

namespace Dalrovik.Platform.GameCenter
{
	/// <summary>
	/// Service that interfaces with Game Center (iOS) services.
	/// </summary>
	public interface IGameCenterService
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
		/// Log in to Game Center.
		/// </summary>
		/// <returns>Response code.</returns>
		/// <param name="allowUI">Whether or not to allow UI to show for login</param>
		ServiceResponse<GameCenterResponseCode> Login(bool allowUI);

		/// <summary>
		/// Determines whether this instance is logged in.
		/// </summary>
		/// <returns><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</returns>
		bool IsLoggedIn();

		/// <summary>
		/// Gets the social service provider.
		/// </summary>
		/// <returns>The get social person provider.</returns>
		ISocialServiceProvider GetSocialServiceProvider();

		/// <summary>
		/// Gets information about the signed in user.
		/// </summary>
		/// <returns>The me.</returns>
		Person GetMe();

		/// <summary>
		/// Gets whether or not the user is underage and therefore schedule-for-release
		/// games shouldn't show for the user (e.g., horror games).
		/// K-rated games are fine for these users to see.
		/// See https://developer.apple.com/news/?id=10202014a
		/// This is an iOS 8.0 only.
		/// </summary>
		/// <param name="isUserUnderage">OUTPUT (true/false)</param>
		PlatformError<GameCenterResponseCode> IsUserUnderage(out bool isUserUnderage);

		/// <summary>
		/// Posts a score to the specified leaderboard on Game Center.
		/// </summary>
		/// <param name="leaderboardKey">Leaderboard key.</param>
		/// <param name="score">Score.</param>
		void PostScore (long score, string leaderboardKey);

		/// <summary>
		/// Gets the leaderboard scores.
		/// Based on the value of the 'timeScope' input, the scores can reflect the asker's
		/// today, weekly, or all-time best scores.
		/// Based on the value of the 'playerScope' input, the score can reflect the asker's
		/// global or friends-only best scores.
		/// Based on the values of the 'startIndex' and 'endIndex' inputs, a range of scores
		/// can be returned.
		/// In order to get the asker's score, you can either pass a start index of 1
		/// (in which case the asker will always be on top of the list), or
		/// you can call GetMyScore.
		/// </summary>
		/// <returns>The leaderboard scores.</returns>
		/// <param name="timeScope">Time scope.</param>
		/// <param name="playerScope">Player scope.</param>
		/// <param name="scoreRange">Start index and end index describing the score range to return.
		/// end index-start+1 must be &lt; 100, and end index &lt;= 200.</param>
		/// <param name="leaderboardKey">Leaderboard key.</param>
		ServiceResponse<GameCenterResponseCode, List<FriendScore>> GetLeaderboardScores (
			GameCenterLeaderboardScoreTimeScope timeScope,
			GameCenterLeaderboardPlayerScope playerScope,
			Tuple<uint, uint> scoreRange,
			string leaderboardKey);

		/// <summary>
		/// Gets my score for the specified time scope.
		/// </summary>
		/// <param name="timeScope">Time scope.</param>
		/// <param name="leaderboardKey">Leaderboard key.</param>
		ServiceResponse<GameCenterResponseCode, long> GetMyScore (GameCenterLeaderboardScoreTimeScope timeScope, string leaderboardKey);

		/// <summary>
		/// Reports all leaderboards. The most common use case for this is anytime
		/// that you retrieve a cache (either PlayerPrefs or a file on disk) at the start
		/// of your game, and you want to refresh all leaderboards.
		/// </summary>
		void ReportAllLeaderboards ();

		/// <summary>
		/// Display the Game Center leaderboards UI.
		/// </summary>
		/// <returns>The leaderboard UI.</returns>
		/// <param name="leaderboardKey">Leaderboard key.</param>
		ServiceResponse<GameCenterResponseCode> DisplayLeaderboardUI (string leaderboardKey);

		/// <summary>
		/// Reports completion of a single achievement.
		/// </summary>
		/// <param name="percentComplete">Percent complete, between 0.0f and 100.0f</param>
		/// <param name="achievementKey">Achievement key.</param>
		ServiceResponse<GameCenterResponseCode> ReportCompletion (double percentComplete, string achievementKey);

		/// <summary>
		/// Gets the percentage completion for the given achievement
		/// </summary>
		/// <returns>Percentage completion for the specified achievement.</returns>
		/// <param name="achievementKey">Achievement key.</param>
		double GetCompletion (string achievementKey);

		/// <summary>
		/// Reports completion of all achievements. The most common use case for this is anytime
		/// that you retrieve a cache (either PlayerPrefs or a file on disk) at the start
		/// of your game, and you want to refresh all achievement progress.
		/// </summary>
		void ReportAllAchievements();

		/// <summary>
		/// Displays the Game Center achievements UI.
		/// </summary>
		ServiceResponse<GameCenterResponseCode> DisplayAchievementsUI ();

		/// <summary>
		/// Resets all achievement progress.
		/// </summary>
		void ResetAllAchievementProgress ();

		/// <summary>
		/// Gets the friends.
		/// </summary>
		/// <returns>The friends.</returns>
		ServiceResponse<GameCenterResponseCode, List<Person>> GetFriends();

		/// <summary>
		/// Display challenges UI.
		/// </summary>
		ServiceResponse<GameCenterResponseCode> DisplayChallengesUI ();

		/// <summary>
		/// Gets challenges for the logged in user.
		/// Note that a score challenge can actually be a leaderboard or a
		/// friend leaderboard.
		/// </summary>
		/// <returns>The two lists of challenges (achievement and score).</returns>
		ServiceResponse<GameCenterResponseCode, Tuple<List<AchievementChallenge>, List<ScoreChallenge>>> GetChallenges();

		/// <summary>
		/// Gets the identity verfication json data.
		/// To learn more: https://developer.apple.com/library/ios/documentation/GameKit/Reference/GameKit_Collection/index.html#//apple_ref/doc/uid/TP40008304-CH9-SW1
		/// </summary>
		/// <returns>The identity verfication URL.</returns>
		ServiceResponse<GameCenterResponseCode, string> GetIdentityVerficationJsonData();
	}
}
