using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.GoogleVideoAds
{
	/// <summary>
	/// Service that interfaces with Google Video Ads.
	/// </summary>
	public interface IGoogleVideoAdsService
	{

		/// <summary>
		/// Preloads the ad.
		/// </summary>
		/// <param name="adUnit">The ad unit.</param>
		ServiceResponse<GoogleVideoAdsResponseCode> PreloadAd( string adUnit );
		
		/// <summary>
		/// Shows the video ad.
		/// </summary>
		/// <param name="adUnit">The unique identifier for this ad unit.</param>
		ServiceResponse<GoogleVideoAdsResponseCode, RewardItem> ShowIncentivizedVideoAd( string adUnit );

		/// <summary>
		/// Determines whether an ad is ready for the specified ad unit.
		/// </summary>
		/// <returns><c>true</c>, if ready is a vailable, <c>false</c> otherwise.</returns>
		/// <param name="adUnit">Ad unit.</param>
		bool IsAdReady( string adUnit );

		/// <summary>
		/// Cancels preload of an ad
		/// </summary>
		PlatformError<GoogleVideoAdsResponseCode> CancelPreload();
	}
}
