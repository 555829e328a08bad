/*
 * Exposes a native person cache through ISocialPersonCacheService, where each method forwards to
 * an entry point in the native "game" library together with the pointer given to the constructor.
 * Clears, provider activation, refresh tokens and counts are plain calls whose results come back
 * as return values. Refresh calls hand over a response handle and return its ServiceResponse,
 * which OnRefreshCallback completes with the native error and a deserialized person list. Query
 * and provider-list methods instead pin a one-slot Tuple with a GCHandle, let OnQueryCallback or
 * GetProvidersCallback fill it during the native call, then free the handle and return the slot.
 */
using AOT;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dalrovik.Platform.Social
{
    using Dalrovik.Platform.Core; // here, so that Tuple is Core.Tuple rather than System.Tuple
    /// <summary>
    /// ISocialPersonCacheService implementation
    /// </summary>
    public class SocialPersonCacheService : ISocialPersonCacheService
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SocialPersonCacheService"/> class.
		/// </summary>
		/// <param name="nativeServicePtr">Native service ptr.</param>
		public SocialPersonCacheService (IntPtr nativeServicePtr)
		{
			// Stored unchanged and passed as the first argument of every native call; nothing in
			// this class releases it.
			m_nativeServicePtr = nativeServicePtr;
		}
	
		public static string ServiceId
		{
			get { return "social_person_cache"; }
		}
		
		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.ClearAllOwnerCaches"/>
		public void ClearAllOwnerCaches ()
		{
			// Clears for all providers; the overload below narrows the same operation to one
			// provider id.
			BFSocialPersonCacheClearAllOwnerCaches (m_nativeServicePtr);
		}

        /// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.ClearAllOwnerCaches"/>
        public void ClearAllOwnerCaches(string providerId)
        {
            BFSocialPersonCacheClearAllOwnerCachesForProvider(m_nativeServicePtr, providerId);
        }

        /// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.Clear"/>
        public void Clear()
		{
			BFSocialPersonCacheClear (m_nativeServicePtr);
		}
		
		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.Clear"/>
		public void Clear (string providerId)
		{
			BFSocialPersonCacheClearForProvider (m_nativeServicePtr, providerId);
		}

        /// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.Refresh"/>
        /// <returns>A ServiceResponse of type SocialPersonCacheResponseCode which may contain an error.</returns>
        public ServiceResponse<SocialPersonCacheResponseCode, List<Person> > Refresh()
        {
		    // The handle's IntPtr is the only thing OnRefreshCallback receives to find this
		    // response again.
		    ServiceResponseHandle<SocialPersonCacheResponseCode, List<Person> > responseHandle = new ServiceResponseHandle<SocialPersonCacheResponseCode, List<Person> > ();
		    BFSocialPersonCacheRefresh (m_nativeServicePtr, responseHandle.GCHandleAsIntPtr, OnRefreshCallback);
		    // Returned before any result exists; it is fulfilled when the native side calls
		    // OnRefreshCallback with the matching handle.
		    return responseHandle.ServiceResponse;
        }

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.Refresh"/>
		/// <returns>A ServiceResponse of type SocialPersonCacheResponseCode which may contain an error.</returns>
        public ServiceResponse<SocialPersonCacheResponseCode, List<Person> > Refresh(string providerId)
        {
		    ServiceResponseHandle<SocialPersonCacheResponseCode, List<Person> > responseHandle = new ServiceResponseHandle<SocialPersonCacheResponseCode, List<Person> > ();
		    // Shares OnRefreshCallback with the parameterless Refresh, so both complete their
		    // response the same way.
		    BFSocialPersonCacheRefreshForProvider (m_nativeServicePtr, responseHandle.GCHandleAsIntPtr, OnRefreshCallback, providerId);
		    return responseHandle.ServiceResponse;
        }

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryAll"/>
		public List<Person> QueryAll (SocialPersonCacheQuerySortOptions sortOptions)
		{
			// The slot starts null; it stays null, and is returned as null, if OnQueryCallback is
			// never invoked or cannot resolve the handle.
			Tuple<List<Person> > data = Tuple.Create<List<Person> > (null);
			// The GCHandle keeps the Tuple reachable and lets it travel to native code as an
			// IntPtr that OnQueryCallback converts back.
			GCHandle gcHandle = GCHandle.Alloc (data);
			
			// The enum is passed as its underlying int value, which is how the native side
			// receives the sort order.
			BFSocialPersonCacheQueryAll (m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, (int)sortOptions);
			// Freed right after the call, so OnQueryCallback has to run before the native query
			// returns for its result to be seen.
			gcHandle.Free();
			
			return data.Item1;
		}

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryAll"/>
		public List<Person> QueryAll (string ownerId, SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None)
		{
			// Same pattern as QueryAll, narrowed to one owner; the sort order defaults to None
			// when omitted.
			Tuple<List<Person> > data = Tuple.Create<List<Person> > (null);
			GCHandle gcHandle = GCHandle.Alloc (data);
			
			BFSocialPersonCacheQueryAllForOwner (m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, ownerId, (int)sortOptions);
			gcHandle.Free();
			
			return data.Item1;
		}

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryById"/>
        public List<Person> QueryById(string personId, SocialPersonCacheQuerySortOptions sortOptions)
        {
			// Same pin, call, free sequence as QueryAll; only the native entry point and its
			// filter arguments differ.
			Tuple<List<Person> > data = Tuple.Create<List<Person> > (null);
			GCHandle gcHandle = GCHandle.Alloc (data);
			
			BFSocialPersonCacheQueryById (m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, personId, (int)sortOptions);
			gcHandle.Free();
			
			return data.Item1;
        }

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryById"/>
        public List<Person> QueryById(string ownerId, string personId, SocialPersonCacheQuerySortOptions sortOptions)
        {
            // Adds the owner id as a further filter on top of the person-id query.
            Tuple<List<Person>> data = Tuple.Create<List<Person>>(null);
            GCHandle gcHandle = GCHandle.Alloc(data);

            BFSocialPersonCacheQueryByIdForOwner(m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, ownerId, personId, (int)sortOptions);
            gcHandle.Free();

            return data.Item1;
        }

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryByIdAndProvider"/>
        public List<Person> QueryByIdAndProvider(string personId, string providerId, SocialPersonCacheQuerySortOptions sortOptions)
        {
			// Filters by both person id and provider id, in that argument order for the native
			// call.
			Tuple<List<Person> > data = Tuple.Create<List<Person> > (null);
			GCHandle gcHandle = GCHandle.Alloc (data);
			
			BFSocialPersonCacheQueryByIdAndProvider (m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, personId, providerId, (int)sortOptions);
			gcHandle.Free();
			
			return data.Item1;
        }

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryByIdAndProvider"/>
        public List<Person> QueryByIdAndProvider(string ownerId, string personId, string providerId, SocialPersonCacheQuerySortOptions sortOptions)
        {
            // The owner id goes first in the native argument list, ahead of person id and provider
            // id.
            Tuple<List<Person>> data = Tuple.Create<List<Person>>(null);
            GCHandle gcHandle = GCHandle.Alloc(data);

            BFSocialPersonCacheQueryByIdAndProviderAndOwner(m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, ownerId, personId, providerId, (int)sortOptions);
            gcHandle.Free();

            return data.Item1;
        }

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryAllForProvider"/>
        public List<Person> QueryAllForProvider(string providerId, SocialPersonCacheQuerySortOptions sortOptions)
        {
			// Lists every cached person for a single provider.
			Tuple<List<Person> > data = Tuple.Create<List<Person> > (null);
			GCHandle gcHandle = GCHandle.Alloc (data);
			
			BFSocialPersonCacheQueryAllForProvider (m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, providerId, (int)sortOptions);
			gcHandle.Free();
			
			return data.Item1;
        }

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryAllForProvider"/>
        public List<Person> QueryAllForProvider(string ownerId, string providerId, SocialPersonCacheQuerySortOptions sortOptions)
        {
            // Owner id precedes provider id in the native call, matching the other owner-scoped
            // queries.
            Tuple<List<Person>> data = Tuple.Create<List<Person>>(null);
            GCHandle gcHandle = GCHandle.Alloc(data);

            BFSocialPersonCacheQueryAllForProviderAndOwner(m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, ownerId, providerId, (int)sortOptions);
            gcHandle.Free();

            return data.Item1;
        }

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryOwners"/>
        public List<Person> QueryOwners(SocialPersonCacheQuerySortOptions sortOptions)
        {
			// Owners come back as Person objects through the same OnQueryCallback as the other
			// queries.
			Tuple<List<Person> > data = Tuple.Create<List<Person> > (null);
			GCHandle gcHandle = GCHandle.Alloc (data);
			
			BFSocialPersonCacheQueryOwners (m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, (int)sortOptions);
			gcHandle.Free();
			
			return data.Item1;
        }

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.QueryOwnersForProvider"/>
        public List<Person> QueryOwnersForProvider(string providerId, SocialPersonCacheQuerySortOptions sortOptions)
        {
			// Owner list limited to one provider, decoded the same way as QueryOwners.
			Tuple<List<Person> > data = Tuple.Create<List<Person> > (null);
			GCHandle gcHandle = GCHandle.Alloc (data);
			
			BFSocialPersonCacheQueryOwnersForProvider (m_nativeServicePtr, (IntPtr)gcHandle, OnQueryCallback, providerId, (int)sortOptions);
			gcHandle.Free();
			
			return data.Item1;
        }
		
		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.ActivateProvider"/>
		public void ActivateProvider (string providerId)
		{
			BFSocialPersonCacheActivateProvider (m_nativeServicePtr, providerId);
		}

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.DeactivateProvider"/>
		public void DeactivateProvider (string providerId)
		{
			BFSocialPersonCacheDeactivateProvider (m_nativeServicePtr, providerId);
		}

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.GetActiveProviders"/>
		public List<string> GetActiveProviders ()
		{
			// Unlike the query methods, the slot starts as an empty list, because
			// GetProvidersCallback appends to it rather than assigning it; with no callback the
			// result is empty, not null.
			Tuple<List<string> > allActiveProviders = Tuple.Create<List<string> > (new List<string>());
			GCHandle gcHandle = GCHandle.Alloc (allActiveProviders);
			
			// The int returned by this native function is not read; the names arrive only through
			// the callback.
			BFSocialPersonCacheGetActiveProviders (m_nativeServicePtr, (IntPtr)gcHandle, GetProvidersCallback);
			gcHandle.Free();
			
			return allActiveProviders.Item1;
		}

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.GetProviders"/>
		public List<string> GetProviders ()
		{
			// Same pattern as GetActiveProviders, reusing GetProvidersCallback, which appends
			// every name it receives.
			Tuple<List<string> > allProviders = Tuple.Create<List<string> > (new List<string>());
			GCHandle gcHandle = GCHandle.Alloc (allProviders);
			
			BFSocialPersonCacheGetProviders (m_nativeServicePtr, (IntPtr)gcHandle, GetProvidersCallback);
			gcHandle.Free();
			
			return allProviders.Item1;
		}

		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.GetProviderRefreshToken"/>
        public int GetProviderRefreshToken(string providerId)
        {
            // Returns whatever int the native cache reports for the provider; no checking is done
            // on it here.
            int token = BFSocialPersonCacheGetProviderRefreshToken(m_nativeServicePtr, providerId);
            return token;
        }

        /// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.GetNumberCachedPersonsForOwnerAndProvider"/>
        public System.Int64 GetNumberCachedPersonsForOwnerAndProvider(string ownerId, string providerId)
        {
            // Counts are returned as 64-bit values straight from native code, with no further
            // handling.
            return BFSocialPersonCacheGetNumberCachedPersonsForOwnerAndProvider(m_nativeServicePtr, ownerId, providerId);
        }

        /// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.GetNumberCachedPersonsForProvider"/>
        public System.Int64 GetNumberCachedPersonsForProvider(string providerId)
        {
            return BFSocialPersonCacheGetNumberCachedPersonsForProvider(m_nativeServicePtr, providerId);
        }

        /// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.GetNumberCachedPersonsForOwner"/>
        public System.Int64 GetNumberCachedPersonsForOwner(string ownerId)
        {
            return BFSocialPersonCacheGetNumberCachedPersonsForOwner(m_nativeServicePtr, ownerId);
        }
		
		/// <see cref="Dalrovik.Platform.Social.ISocialPersonCacheService.GetNumberCachedPersons"/>
        public System.Int64 GetNumberCachedPersons()
        {
			return BFSocialPersonCacheGetNumberCachedPersons (m_nativeServicePtr);
        }
		
		/// <summary>
		/// Marks the static method as callable from native code when the runtime compiles ahead of
		/// time; the delegate type must match the native signature.
		/// </summary>
		[MonoPInvokeCallback (typeof (OnRefreshDelegate))]
		private static void OnRefreshCallback (IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes)
		{
			// A null result means the handle could not be turned back into a response, and the
			// callback then does nothing.
			ServiceResponseHandle<SocialPersonCacheResponseCode, List<Person> > responseHandle = ServiceResponseHandle<SocialPersonCacheResponseCode, List<Person>>.ServiceResponseHandleFromIntPtr (handle);
			if (responseHandle != null)
			{
				List<Person> socialPersons = null;
				// Both a positive length and a non-null buffer are required before decoding;
				// otherwise the response carries an empty list rather than null.
				if ((0 < jsonBytesLength) && (IntPtr.Zero != jsonBytes))
				{
					var jsonString = jsonBytes.IntPtrByteArrayToString (jsonBytesLength);
					// The serializer settings use TypeNameHandling.Auto with SerializedTypeBinder,
					// so any type name embedded in the JSON is looked up among the registered
					// types, and an unregistered name fails the lookup.
					socialPersons = JsonConvert.DeserializeObject<List<Person> > (jsonString, SerializedTypeBinder.MakeJsonSerializerSettings());
				}
				else
				{
					socialPersons = new List<Person>();
				}
				
				// The error and the list are delivered together, so a list (possibly empty) is
				// supplied even when the native error reports a failure.
				responseHandle.Fulfill (PlatformError<SocialPersonCacheResponseCode>.MakeFromInternal (error), socialPersons);
			}
		}
		
		[MonoPInvokeCallback (typeof (OnQueryDelegate))]
        private static void OnQueryCallback(IntPtr handle, int jsonBytesLength, IntPtr jsonBytes)
        {
			GCHandle gcHandle;
			// Only a handle that GetGCHandle resolves is used; otherwise the caller's Tuple slot
			// is left null.
			if (IntPtrExtensions.GetGCHandle(handle, out gcHandle)) 
			{
				var data = (Tuple<List<Person> >)gcHandle.Target;
				// Same guard as OnRefreshCallback: zero length or a null buffer produces an empty
				// list.
				if ((0 < jsonBytesLength) && (IntPtr.Zero != jsonBytes))
				{
					var jsonString = jsonBytes.IntPtrByteArrayToString (jsonBytesLength);
					// Assigning Item1 replaces the slot's value in the Tuple the caller still
					// holds, which is how the result reaches the query method.
					data.Item1 = JsonConvert.DeserializeObject<List<Person> > (jsonString, SerializedTypeBinder.MakeJsonSerializerSettings());
				}
				else
				{
					data.Item1 = new List<Person>();
				}
			}
        }
		
		[MonoPInvokeCallback (typeof (GetProvidersDelegate))]
		private static void GetProvidersCallback (IntPtr handle, int namesLength, IntPtr names)
		{
			GCHandle gcHandle;
			// A handle that cannot be resolved leaves the caller's list empty.
			if (IntPtrExtensions.GetGCHandle (handle, out gcHandle))
			{
				var data = (Tuple<List<string> >)gcHandle.Target;
			
				// For example, with namesLength 3 the native side supplies an array of three
				// string pointers, and three names are appended.
				if (namesLength > 0)
				{
					IntPtr[] namePtrsArray = new IntPtr[namesLength];
					
					// Copies the pointer array out of native memory; the strings themselves are
					// read one by one below.
					Marshal.Copy (names, namePtrsArray, 0, namesLength);
					
					foreach (var namePtr in namePtrsArray)
					{
						// Each pointer is read as a null-terminated ANSI string and added to the
						// list the caller allocated.
						data.Item1.Add (Marshal.PtrToStringAnsi (namePtr));
					}
				}
			}
		}

		/// <summary>
		/// The type to pass to the native OnRefreshDelegate methods.
		/// </summary>
		private delegate void OnRefreshDelegate (IntPtr handle, PlatformErrorInternal error, int jsonBytesLength, IntPtr jsonBytes);
		
		/// <summary>
		/// The type to pass to the native OnQueryDelegate methods.
		/// </summary>
		private delegate void OnQueryDelegate (IntPtr handle, int jsonBytesLength, IntPtr jsonBytes);
		
		/// <summary>
		/// The type to pass to the native GetProvidersDelegate methods.
		/// </summary>
		private delegate void GetProvidersDelegate (IntPtr handle, int namesLength, IntPtr names);
	
		/// <summary>
		/// Set only in the constructor and read by every public method.
		/// </summary>
		private IntPtr m_nativeServicePtr;
		
		// Native Wrapper
		// ---------------------------
		[DllImport ("game")]
		private static extern void BFSocialPersonCacheClearAllOwnerCaches (IntPtr nativeServicePtr);

        [DllImport("game")]
        private static extern void BFSocialPersonCacheClearAllOwnerCachesForProvider(IntPtr nativeServicePtr, string providerId);

        [DllImport ("game")]
		private static extern void BFSocialPersonCacheClear (IntPtr nativeServicePtr);
		
		[DllImport ("game")]
		private static extern void BFSocialPersonCacheClearForProvider (IntPtr nativeServicePtr, string providerId);
		
		[DllImport ("game")]
		private static extern void BFSocialPersonCacheActivateProvider (IntPtr nativeServicePtr, string providerId);
		
		[DllImport ("game")]
		private static extern void BFSocialPersonCacheDeactivateProvider (IntPtr nativeServicePtr, string providerId);

		/// <summary>
		/// Shares GetProvidersDelegate with the all-providers variant, so both deliver names in the
		/// same pointer-array layout.
		/// </summary>
		[DllImport ("game")]
		private static extern int BFSocialPersonCacheGetActiveProviders (IntPtr nativeServicePtr, IntPtr handle, GetProvidersDelegate callback);

		[DllImport ("game")]
		private static extern int BFSocialPersonCacheGetProviders (IntPtr nativeServicePtr, IntPtr handle, GetProvidersDelegate callback);

		/// <summary>
		/// String arguments in these imports use the default ANSI marshalling for DllImport.
		/// </summary>
		[DllImport ("game")]
		private static extern void BFSocialPersonCacheRefresh (IntPtr nativeServicePtr, IntPtr handle, OnRefreshDelegate callback);

		[DllImport ("game")]
		private static extern void BFSocialPersonCacheRefreshForProvider (IntPtr nativeServicePtr, IntPtr handle, OnRefreshDelegate callback, string providerId);

		[DllImport ("game")]
		private static extern void BFSocialPersonCacheQueryAll (IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, int sortOptions);

        [DllImport("game")]
        private static extern void BFSocialPersonCacheQueryAllForOwner(IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, string ownerId, int sortOptions);

        [DllImport("game")]
        private static extern void BFSocialPersonCacheQueryById(IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, string personId, int sortOptions);

		[DllImport ("game")]
		private static extern void BFSocialPersonCacheQueryByIdForOwner (IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, string ownerId, string personId, int sortOptions);

		[DllImport ("game")]
		private static extern void BFSocialPersonCacheQueryByIdAndProvider (IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, string personId, string providerId, int sortOptions);

		[DllImport ("game")]
		private static extern void BFSocialPersonCacheQueryByIdAndProviderAndOwner (IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, string ownerId, string personId, string providerId, int sortOptions);

		[DllImport ("game")]
		private static extern void BFSocialPersonCacheQueryAllForProvider (IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, string providerId, int sortOptions);

		[DllImport ("game")]
		private static extern void BFSocialPersonCacheQueryAllForProviderAndOwner (IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, string ownerId, string providerId, int sortOptions);

		[DllImport ("game")]
		private static extern void BFSocialPersonCacheQueryOwners (IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, int sortOptions);

		[DllImport ("game")]
		private static extern void BFSocialPersonCacheQueryOwnersForProvider (IntPtr nativeServicePtr, IntPtr handle, OnQueryDelegate callback, string providerId, int sortOptions);
		
		/// <summary>
		/// The token comes back as the native return value rather than through a callback.
		/// </summary>
		[DllImport ("game")]
		private static extern int BFSocialPersonCacheGetProviderRefreshToken (IntPtr nativeServicePtr, string providerId);

		[DllImport ("game")]
		private static extern System.Int64 BFSocialPersonCacheGetNumberCachedPersonsForOwnerAndProvider (IntPtr nativeServicePtr, string ownerId, string providerId);

		[DllImport ("game")]
		private static extern System.Int64 BFSocialPersonCacheGetNumberCachedPersonsForProvider (IntPtr nativeServicePtr, string providerId);

		[DllImport ("game")]
		private static extern System.Int64 BFSocialPersonCacheGetNumberCachedPersonsForOwner (IntPtr nativeServicePtr, string ownerId);

		[DllImport ("game")]
		private static extern System.Int64 BFSocialPersonCacheGetNumberCachedPersons (IntPtr nativeServicePtr);
	}
}
