/*
 * Wraps a native friend-score cache behind IScoreCacheService by forwarding each call, with the
 * stored native service pointer, to the native "game" library and receiving results through static
 * callbacks. RefreshScoresForProvider passes a response handle as an IntPtr and returns its
 * ServiceResponse, which OnResponseCallback completes from the native error. GetScores pins a
 * one-slot Tuple with a GCHandle, lets OnGetScoresCallback deserialize the native JSON into it,
 * then frees the handle and returns what was stored. Both paths depend on the callback receiving
 * the same IntPtr that was passed in, as that is its only link back to the managed object.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using AOT;

using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;

using Newtonsoft.Json;

namespace Dalrovik.Platform.Social
{
	using Dalrovik.Platform.Core; // here, so that Tuple is Core.Tuple rather than System.Tuple
	/// <summary>
	/// IScoreCacheService implementation
	/// </summary>
	public class ScoreCacheService : IScoreCacheService
	{
		public ScoreCacheService (IntPtr nativeServicePtr)
		{
			m_nativeServicePtr = nativeServicePtr;
		}
	
		public static string ServiceId
		{
			get { return "friend_scores_cache"; }
		}
	
		/// <see cref="Dalrovik.Platform.Social.IScoreCacheService.RefreshScoresForProvider"/>
		public ServiceResponse<ScoreCacheResponseCode> RefreshScoresForProvider (string providerId, string leaderboardId)
		{
			// The handle's IntPtr form is what the native side hands back to OnResponseCallback,
			// which turns it into this same object to fulfill it.
			ServiceResponseHandle<ScoreCacheResponseCode> responseHandle = new ServiceResponseHandle<ScoreCacheResponseCode> ();
			BFScoreCacheRefreshScoresForProvider (m_nativeServicePtr, responseHandle.GCHandleAsIntPtr, OnResponseCallback, providerId, leaderboardId);
			// Returned right away; it is completed only when the native side invokes
			// OnResponseCallback with this handle.
			return responseHandle.ServiceResponse;
		}

		/// <see cref="Dalrovik.Platform.Social.IScoreCacheService.GetScores"/>
		public List<FriendScore> GetScores (string providerId, string leaderboardId)
		{
			// The slot starts null, so if the callback is never invoked or gets a zero handle,
			// GetScores returns null.
			Tuple<List<FriendScore>> data = Tuple.Create<List<FriendScore>>(null);
			GCHandle gcHandle = GCHandle.Alloc(data);
			
			BFScoreCacheGetScores (m_nativeServicePtr, (IntPtr)gcHandle, OnGetScoresCallback, providerId, leaderboardId);
			// Freed immediately after the call, so the callback must run before
			// BFScoreCacheGetScores returns or it would see a freed handle.
			gcHandle.Free();
			
			return data.Item1;
		}
	
		[MonoPInvokeCallback (typeof (OnResponseDelegate))]
		private static void OnResponseCallback (IntPtr handle, PlatformErrorInternal error)
		{
			ServiceResponseHandle<ScoreCacheResponseCode> responseHandle = ServiceResponseHandle<ScoreCacheResponseCode>.ServiceResponseHandleFromIntPtr (handle);
			if (responseHandle != null)
			{
				responseHandle.Fulfill (PlatformError<ScoreCacheResponseCode>.MakeFromInternal (error));
			}
		}
		
		[MonoPInvokeCallback (typeof (OnGetScoresDelegate))]
		private static void OnGetScoresCallback (IntPtr handle, int jsonBytesLength, IntPtr jsonBytes)
		{
			if (handle != IntPtr.Zero)
			{
				GCHandle gcHandle = (GCHandle)handle;
			
				var data = (Tuple<List<FriendScore>>)gcHandle.Target;
				// A length of zero or less yields an empty list instead of null, so callers can
				// tell "no scores" from "callback never ran".
				if (jsonBytesLength > 0)
				{
					var jsonString = jsonBytes.IntPtrByteArrayToString (jsonBytesLength);
					data.Item1 = JsonConvert.DeserializeObject<List<FriendScore>> (jsonString);
				}
				else
				{
					data.Item1 = new List<FriendScore>();
				}
			}
		}
		
		/// <summary>
		/// The type to pass to the native OnResponseDelegate methods.
		/// </summary>
		private delegate void OnResponseDelegate (IntPtr handle, PlatformErrorInternal error);
		
		/// <summary>
		/// The type to pass to the native OnGetScoresDelegate methods.
		/// </summary>
		private delegate void OnGetScoresDelegate (IntPtr handle, int jsonBytesLength, IntPtr jsonBytes);
		
		
		private IntPtr m_nativeServicePtr;
		
		// Native Wrapper
		// ---------------------------
		[DllImport ("game")]
		private static extern void BFScoreCacheRefreshScoresForProvider (IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string providerId, string leaderboardId);
		
		[DllImport ("game")]
		private static extern void BFScoreCacheGetScores (IntPtr nativeServicePtr, IntPtr handle, OnGetScoresDelegate callback, string providerId, string leaderboardId);
	}
}
