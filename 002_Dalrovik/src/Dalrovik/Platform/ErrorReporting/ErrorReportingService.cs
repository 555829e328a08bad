/*
 * Builds an error report and hands it to the native "game" library. ReportError gets the
 * authenticated social-service ids, the application id and a uuid through native calls, then
 * gathers product data and passes the timestamp, uuid and report JSON to native code. Data
 * providers live in a dictionary keyed by their DataIdentifier, and GetProductData visits every
 * registered provider for each report. Values a provider marks for compression are serialized to
 * JSON and compressed and base64-encoded natively. The social-service ids arrive through a static
 * callback that fills a tuple reached through a GCHandle.
 */
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using AOT;
using Newtonsoft.Json;

namespace Dalrovik.Platform.ErrorReporting
{
	using Dalrovik.Platform.Core; // here, so that Tuple is Core.Tuple rather than System.Tuple
	public class ErrorReportingService : IErrorReportingService
	{
		public ErrorReportingService(IntPtr nativeServicePtr) 
		{
			m_nativeServicePtr = nativeServicePtr;
		}
		/// <summary>
		/// Opaque native service pointer, passed to every native call except the uuid and
		/// compression functions.
		/// </summary>
		private IntPtr m_nativeServicePtr;

		/// <summary>
		/// SizeParamIndex=1 tells the marshaller that arrayCount gives the length of the string
		/// array.
		/// </summary>
		private delegate void OnGetAuthenticatedSocialServiceProviderShortIdsDelegate(IntPtr handle, int arrayCount, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] string[] authenticatedSocialServiceProviderShortIds);

		[DllImport("game")]
		private static extern string BFErrorReportingGetApplicationId(IntPtr nativeServicePtr);

		/// <summary>
		/// Hands the results to the callback, not a return value; the handle is passed back so the
		/// callback can find the tuple to fill.
		/// </summary>
		[DllImport("game")]
		private static extern void BFErrorReportingGetAuthenticatedSocialServicesShortIds(IntPtr nativeServicePtr, IntPtr handle, OnGetAuthenticatedSocialServiceProviderShortIdsDelegate callback);

		[DllImport("game")]
		private static extern string BFErrorReportingGetUuid();

		[DllImport("game")]
		private static extern void BFErrorReportingReportError(IntPtr nativeServicePtr, string utcUnixTimestampSeconds, string uuid, string report);

		[DllImport("game")]
		private static extern string BFErrorReportingCompressAndBase64EncodeData(string data, int dataLength);

		public static string ServiceId { 
			get { return "error_reporting";}
		}

		#region Product data

		/// <summary>
		/// Holds at most one provider per data identifier, enforced by RegisterDataProvider.
		/// </summary>
		private Dictionary<string, IErrorReportingDataProvider> m_dataProviders = new Dictionary<string, IErrorReportingDataProvider>();

		public void RegisterDataProvider(IErrorReportingDataProvider provider)
		{
			if (provider == null) 
			{
				throw new ArgumentNullException("IErrorReportingDataProvider instance is null");
			}

			string dataIdentifier = provider.DataIdentifier;
			// A second provider with the same identifier is rejected instead of replacing the
			// first.
			if (m_dataProviders.ContainsKey(dataIdentifier)) 
			{
				throw new InvalidOperationException(string.Format("Provider for data key {0} already registered", dataIdentifier));
			}

			m_dataProviders.Add(dataIdentifier, provider);
		}

		public void UnregisterDataProvider(IErrorReportingDataProvider provider)
		{
			if (provider == null) 
			{
				throw new ArgumentNullException("IErrorReportingDataProvider instance is null");
			}
			
			string dataIdentifier = provider.DataIdentifier;
			if (!m_dataProviders.ContainsKey(dataIdentifier)) 
			{
				throw new InvalidOperationException(string.Format("Provider for data key {0} not registered", dataIdentifier));
			}
			
			// Removes whatever is registered under this identifier, even if it is a different
			// provider instance with the same DataIdentifier.
			m_dataProviders.Remove(dataIdentifier);
		}

		/// <summary>
		/// The attribute lets native code call this static method under AOT compilation, where
		/// instance delegates cannot be used.
		/// </summary>
		[MonoPInvokeCallback(typeof(OnGetAuthenticatedSocialServiceProviderShortIdsDelegate))]
		private static void OnGetAuthenticatedSocialServiceProviderShortIdsCallback(IntPtr handle, int arrayCount, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] string[] authenticatedSocialServiceProviderShortIds)
		{
			System.Runtime.InteropServices.GCHandle gcHandle;
			// If the array is null or the handle does not resolve, Item1 stays null, so the
			// report's ActiveSocialServices ends up null.
			if (authenticatedSocialServiceProviderShortIds != null && handle.GetGCHandle(out gcHandle))
			{
				var result = (Tuple<List<string>>)gcHandle.Target;
				result.Item1 = new List<string>();
				
				foreach (var id in authenticatedSocialServiceProviderShortIds)
				{
					result.Item1.Add(id);
				}
			}
		}

		/// <summary>
		/// Example: provider "net" returning {"ping":40} and compressing {"log":[...]} yields
		/// productData["net"] = {"ping":40, "compressed":{"log":"&lt;base64&gt;"}}.
		/// </summary>
		private IDictionary GetProductData(IErrorReport report)
		{
			var productData = new Dictionary<string, object>();

			foreach (KeyValuePair<string, IErrorReportingDataProvider> entry in m_dataProviders)
			{
				IErrorReportingDataProvider provider = entry.Value;

				var dataIdentifier = provider.DataIdentifier;

				Dictionary<string, object> dataPerProvider = provider.GetData(report.Exception, report.ErrorLevel);

				var dataToCompress = provider.GetDataToCompress(report.Exception, report.ErrorLevel);
				if (dataToCompress != null && dataToCompress.Count > 0)
				{
					if (dataPerProvider == null)
					{
						dataPerProvider = new Dictionary<string, object>();
					}

					var compressedData = new Dictionary<string, object>();
					foreach (KeyValuePair<string, object> serializionEntry in dataToCompress)
					{
						// Only values whose JSON is non-empty are compressed; others are left out
						// of the "compressed" map.
						string compressable = JsonConvert.SerializeObject(serializionEntry.Value, Formatting.None);
						if (compressable != null && compressable.Length > 0)
						{
							compressable = BFErrorReportingCompressAndBase64EncodeData(compressable, compressable.Length);
							compressedData.Add(serializionEntry.Key, compressable);
						}
					}

					if (compressedData.Count > 0)
					{
						// Dictionary.Add throws ArgumentException if the provider's own data
						// already has a "compressed" key.
						dataPerProvider.Add("compressed", compressedData);
					}
				}

				// Providers with no data after compression are left out of the product data
				// entirely.
				if (dataPerProvider != null && dataPerProvider.Count > 0)
				{
					productData.Add(dataIdentifier, dataPerProvider);
				}
			}

			return productData;
		}

		#endregion

		#region Reporting

		public void ReportError(IErrorReport report)
		{
			var authenticatedSocialServices = Tuple.Create<List<string>>(null);
			// The handle keeps the tuple reachable and gives native code an IntPtr it passes back
			// to the callback.
			var gcHandle = GCHandle.Alloc(authenticatedSocialServices);
			BFErrorReportingGetAuthenticatedSocialServicesShortIds(m_nativeServicePtr, (IntPtr)gcHandle, OnGetAuthenticatedSocialServiceProviderShortIdsCallback);
			// The tuple is read and the handle freed as soon as the call returns, so this relies
			// on the callback having run during the call.
			gcHandle.Free();

			report.ActiveSocialServices = authenticatedSocialServices.Item1;
			report.ApplicationId = BFErrorReportingGetApplicationId(m_nativeServicePtr);
			report.Uuid = BFErrorReportingGetUuid();

			var productData = GetProductData(report);
			// ProductData is assigned only when some provider contributed, leaving it unchanged
			// otherwise.
			if (productData != null && productData.Count > 0)
			{
				report.ProductData = productData;
			}

			// The Unix timestamp in seconds is passed as a decimal string alongside the uuid and
			// serialized report.
			BFErrorReportingReportError(m_nativeServicePtr, report.UtcTimeStampUnixSeconds.ToString(), report.Uuid, report.ToJson());
		}

		#endregion
	}
}
