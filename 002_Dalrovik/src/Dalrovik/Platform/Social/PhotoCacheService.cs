namespace Dalrovik.Platform.Social
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using AOT;
    using Dalrovik.Platform.Extensions;
    using Dalrovik.Platform.Core;
    
    /// <summary>
    /// The Social Photo Cache Service allows you to query and obtain the player's social network photos.
    /// </summary>
    public class PhotoCacheService : IPhotoCacheService
    {
        /// <summary>
        /// Opaque native service handle owned by whoever created this instance.
        /// </summary>
        private IntPtr m_nativeServicePtr;

        [DllImport("game", EntryPoint = "BFPhotoCacheIsValidProvider")]
        private static extern int BFPhotoCacheIsValidProvider(IntPtr nativeServicePtr, string providerId);

        [DllImport("game", EntryPoint = "BFPhotoCacheGetProviders")]
        private static extern int BFPhotoCacheGetProviders(IntPtr nativeServicePtr, IntPtr handle, GetProvidersDelegate callback);

        [DllImport("game", EntryPoint = "BFPhotoCacheClearCache")]
        private static extern void BFPhotoCacheClearCache(IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFPhotoCacheClearCacheForProvider")]
        private static extern void BFPhotoCacheClearCacheForProvider(IntPtr nativeServicePtr, string providerId);

        [DllImport("game", EntryPoint = "BFPhotoCacheRefreshAllPhotos")]
        private static extern void BFPhotoCacheRefreshAllPhotos(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback);

        [DllImport("game", EntryPoint = "BFPhotoCacheRefreshPhotosForProvider")]
        private static extern void BFPhotoCacheRefreshPhotosForProvider(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string providerId);

        [DllImport("game", EntryPoint = "BFPhotoCacheRefreshPhoto")]
        private static extern void BFPhotoCacheRefreshPhoto(IntPtr nativeServicePtr, IntPtr handle, OnPhotoCachedDelegate callback, string personId, int size, string providerId);

        [DllImport("game", EntryPoint = "BFPhotoCacheGetPhoto")]
        private static extern void BFPhotoCacheGetPhoto(IntPtr nativeServicePtr, IntPtr handle, OnPhotoCachedDelegate callback, string personId, int size, string providerId);

        public PhotoCacheService(System.IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }
        
        /// <summary>
        /// Retrieves the unique service identifier for the Social Photo Cache service.
        /// </summary>
        public static string ServiceId
        {
            get { return "friend_photo_cache"; }
        }

        [MonoPInvokeCallback(typeof(OnResponseDelegate))]
        private static void OnResponseCallback(IntPtr handle, PlatformErrorInternal error)
        {
            // Shared by refresh-all and refresh-for-provider; both report only an error code.
            var response = ServiceResponseHandle<PhotoCacheResponseCode>.ServiceResponseHandleFromIntPtr(handle);
            if (response != null)
            {
                response.Fulfill(PlatformError<PhotoCacheResponseCode>.MakeFromInternal(error));
            }
        }

        [MonoPInvokeCallback(typeof(OnPhotoCachedDelegate))]
        private static void OnPhotoCachedCallback(IntPtr handle, PlatformErrorInternal error, string friendId, string providerId, int photoDataLength, IntPtr photoData)
        {
            var response = ServiceResponseHandle<PhotoCacheResponseCode, Photo>.ServiceResponseHandleFromIntPtr(handle);
            if (response != null)
            {
                Photo photo = null;
                // On zero length the response carries a null Photo, for example when no photo is
                // cached or the fetch failed.
                if (photoDataLength > 0)
                {
                    var data = new byte[photoDataLength];
                    // Copies the bytes into managed memory because the native buffer is only valid
                    // during this callback.
                    Marshal.Copy(photoData, data, 0, photoDataLength);
                    photo = new Photo(friendId, providerId, data);
                }

                response.Fulfill(PlatformError<PhotoCacheResponseCode>.MakeFromInternal(error), photo);
            }
        }

        [MonoPInvokeCallback(typeof(GetProvidersDelegate))]
        private static void GetProvidersCallback(IntPtr handle, int namesLength, IntPtr names)
        {
            GCHandle gcHandle;
            // GetGCHandle rejects a zero handle, so a stray callback is ignored.
            if (IntPtrExtensions.GetGCHandle(handle, out gcHandle))
            {
                var tuple = (Core.Tuple<List<String>>)gcHandle.Target;
                if (namesLength > 0)
                {
                    // names points to an array of namesLength C string pointers; each is read as
                    // ANSI, so non-ASCII provider names may not survive.
                    var namePtrs = new IntPtr[namesLength];
                    Marshal.Copy(names, namePtrs, 0, namesLength);
                    foreach (var namePtr in namePtrs)
                    {
                        tuple.Item1.Add(Marshal.PtrToStringAnsi(namePtr));
                    }
                }
            }
        }
        
        /// <summary>
        /// Clears all of the player and friend photos data from the cache.
        /// </summary>
        public void ClearCache()
        {
            BFPhotoCacheClearCache(m_nativeServicePtr);
        }
        
        /// <summary>
        /// Clears the player and friend photos data for the given provider from the cache.
        /// </summary>
        /// <param name="providerId">The provider ID representing the cached images which should be cleared.</param>
        public void ClearCache(string providerId)
        {
            BFPhotoCacheClearCacheForProvider(m_nativeServicePtr, providerId);
        }

        /// <summary>
        /// Checks if a given ID is a valid provider.
        /// </summary>
        /// <param name="providerId">The ID of the social provider to validate.</param>
        /// <returns>True if the provider is valid, false otherwise.</returns>
        public bool IsValidProvider(string providerId)
        {
            return BFPhotoCacheIsValidProvider(m_nativeServicePtr, providerId).ToBool();
        }

        /// <summary>
        /// Gets a list of providers that the local user can refresh photos from.
        /// </summary>
        /// <returns>A list of provider names that the local user can refresh photos from</returns>
        public List<String> GetProviders()
        {
            // The list is filled by the callback during the native call, before the handle is
            // freed below.
            var returnValue = Core.Tuple.Create<List<String>>(new List<String>());

            var handle = System.Runtime.InteropServices.GCHandle.Alloc(returnValue); 
            BFPhotoCacheGetProviders(m_nativeServicePtr, (IntPtr)handle, GetProvidersCallback);
            handle.Free();

            return returnValue.Item1;
        }
        
        /// <summary>
        /// Refreshes all of the cached photos, for all providers, for the local user
        /// </summary>
        /// <returns>The service response.</returns>
        public ServiceResponse<PhotoCacheResponseCode> RefreshAllPhotos()
        {
            var response = new ServiceResponseHandle<PhotoCacheResponseCode>();

            BFPhotoCacheRefreshAllPhotos(m_nativeServicePtr, response.GCHandleAsIntPtr, OnResponseCallback);

            return response.ServiceResponse;
        }

        /// <summary>
        /// Refreshes all of the cached photos (friends and local) for a given provider.
        /// </summary>
        /// <param name="providerId">The id of the provider to refresh.</param>
        /// <returns>ServiceResponse indicating the result of the refresh.</returns>
        public ServiceResponse<PhotoCacheResponseCode> RefreshPhotosForProvider(string providerId)
        {
            var response = new ServiceResponseHandle<PhotoCacheResponseCode>();

            BFPhotoCacheRefreshPhotosForProvider(m_nativeServicePtr, response.GCHandleAsIntPtr, OnResponseCallback, providerId);
            
            return response.ServiceResponse;
        }

        /// <summary>
        /// Requests and caches a photo for a given friend of the local user from a specifc provider.
        /// </summary>
        /// <param name="friendId">The person ID for the friend whose photo should be refreshed.</param>
        /// <param name="size">The size of the photo which should be refreshed.</param>
        /// <param name="providerId">The provider ID where the photo should be taken from.</param>
        /// <returns>ServiceResponse containing the photo of the requested friend, that was retrieved from the server.</returns>
        public ServiceResponse<PhotoCacheResponseCode, Photo> RefreshPhoto(string friendId, PhotoSize size, string providerId)
        {
            var response = new ServiceResponseHandle<PhotoCacheResponseCode, Photo>();

            // Unlike GetPhoto this fetches from the provider and updates the cache, so it
            // completes asynchronously.
            BFPhotoCacheRefreshPhoto(m_nativeServicePtr, response.GCHandleAsIntPtr, OnPhotoCachedCallback, friendId, (int)size, providerId);
            
            return response.ServiceResponse;
        }

        /// <summary>
        /// Retrieves a cached photo for a given friend for a given provider. No calls are made to the cloud to 
        /// retrieve an updated photo so don't consider this the actual players photo when it is instead the last
        /// photo downloaded. Use the refresh photos methods to ensure use of the latest photos.
        /// </summary>
        /// <param name="friendId">The person ID for the friend whose photo should be refreshed.</param>
        /// <param name="size">The size of the photo which should be refreshed.</param>
        /// <param name="providerId">The provider ID where the photo should be taken from.</param>
        /// <returns>ServiceResponse containing the cached photo of the requested friend.</returns>
        public ServiceResponse<PhotoCacheResponseCode, Photo> GetPhoto(string friendId, PhotoSize size, string providerId)
        {
            var response = new ServiceResponseHandle<PhotoCacheResponseCode, Photo>();
            
            // Reads only the cache; a miss produces a null Photo inside the response rather than a
            // network fetch.
            BFPhotoCacheGetPhoto(m_nativeServicePtr, response.GCHandleAsIntPtr, OnPhotoCachedCallback, friendId, (int)size, providerId);
            
            return response.ServiceResponse;
        }

        private delegate void GetProvidersDelegate(IntPtr handle, int namesLength, IntPtr names);

        /// <summary>
        /// The strings are marshalled by default as ANSI, so native code must pass narrow strings
        /// for the ids.
        /// </summary>
        private delegate void OnPhotoCachedDelegate(IntPtr handle, PlatformErrorInternal error, string friendId, string providerId, int photoDataLength, IntPtr photoData);

        private delegate void OnResponseDelegate(IntPtr handle, PlatformErrorInternal error);
    }
}
