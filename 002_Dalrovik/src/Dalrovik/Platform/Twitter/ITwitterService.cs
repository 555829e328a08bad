using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Twitter
{
	/// <summary>
	/// Service that interfaces with Twitter
	/// </summary>
	public interface ITwitterService
	{
		/// <summary>
		/// Determines whether user may send a tweet.
		/// This function can only be called from the main thread.
		/// It returns true if the native service is available.
		/// Users can give permission to allow Unity apps to
		/// use the platform services in iOS settings.
		/// </summary>
		/// <returns><c>true</c> if this instance can tweet; otherwise, <c>false</c>.</returns>
		bool CanTweet();

		/// <summary>
		/// Sends a tweet.
		/// </summary>
		/// <param name="tweetParams">Tweet parameters.</param>
		ServiceResponse<TwitterResponseCode> Tweet(TweetParams tweetParams);
	}
}
