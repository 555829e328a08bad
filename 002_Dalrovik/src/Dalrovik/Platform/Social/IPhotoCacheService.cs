using System.Collections.Generic;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Social
{
	/// <summary>
	/// Service that manages the caching of photos from one or more social services.
	/// </summary>
	public interface IPhotoCacheService
	{
		/// <summary>
		/// Clears the cache for all social service providers.
		/// </summary>
		void ClearCache();

		/// <summary>
		/// Clears the cache for the specified social service provider.
		/// </summary>
		/// <param name="providerId">Provider identifier.</param>
		void ClearCache(string providerId);

		/// <summary>
		/// Determines whether this instance is a valid provider.
		/// </summary>
		/// <returns><c>true</c> if this instance is valid provider the specified providerId; otherwise, <c>false</c>.</returns>
		/// <param name="providerId">Provider identifier.</param>
		bool IsValidProvider( string providerId );

		/// <summary>
		/// Gets a list of the currently managed provider ids.
		/// </summary>
		/// <returns>List of provider ids.</returns>
		List<string> GetProviders();

		/// <summary>
		/// Refreshes the photos for all social service providers. This will update photos
		/// cached locally to reflect changed photos on the respective social services.
		///
		/// This process will attempt to refresh photos for all providers and will return
		/// PartialFailure if photos cannot be refreshed for one or more (but not all) providers.
		///
		/// To refresh the photos for a single provider call RefreshPhotosForProvider.
		/// </summary>
		/// <returns>The all photos.</returns>
		ServiceResponse<PhotoCacheResponseCode> RefreshAllPhotos();

		/// <summary>
		/// Refreshes the photos for a specific provider.
		/// To refresh the photos for all providers call RefreshAllPhotos.
		/// </summary>
		/// <returns>The photos for provider.</returns>
		/// <param name="providerId">Provider identifier.</param>
		ServiceResponse<PhotoCacheResponseCode> RefreshPhotosForProvider(string providerId);

		/// <summary>
		/// Refreshes the photo.
		/// </summary>
		/// <returns>The photo.</returns>
		/// <param name="friendId">Friend identifier.</param>
		/// <param name="size">Size.</param>
		/// <param name="providerId">Provider id.</param>
		ServiceResponse<PhotoCacheResponseCode, Photo> RefreshPhoto(string friendId, PhotoSize size, string providerId);

		/// <summary>
		/// Gets a friend's photo (will refresh if needed)
		/// </summary>
		/// <returns>The photo.</returns>
		/// <param name="friendId">Friend id.</param>
		/// <param name="size">Size.</param>
		/// <param name="providerId">Provider id.</param>
		ServiceResponse<PhotoCacheResponseCode, Photo> GetPhoto(string friendId, PhotoSize size, string providerId);
	}
}
