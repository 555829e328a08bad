/*
 * Captures a snapshot of client and device information once, in the constructor, from the
 * IInformationService found in ServiceRegistry. It queries each key on its own, so a failed query
 * leaves only that property at its default (null or 0). With no service registered, every property
 * keeps its default. The JsonProperty attributes set the serialized names. ActiveSocialServices is
 * the one publicly settable property and is filled in from outside.
 */
using Dalrovik.Platform.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dalrovik.Platform.ErrorReporting.Internal
{
	internal class ClientInfo
	{
		public ClientInfo()
		{
			IInformationService informationService = ServiceRegistry.GetService<IInformationService>();

			if (informationService != null)
			{
				// One out variable is reused for every string query; each property is assigned
				// only when its Query call returns true.
				string codeResult;
				if (informationService.Query("application.storefront", out codeResult))
				{
					Storefront = codeResult;
				}
				
				if (informationService.Query("system.version", out codeResult))
				{
					OsVerion = codeResult;
				}
				
				if (informationService.Query("system.name", out codeResult))
				{
					OsName = codeResult;
				}
				
				if (informationService.Query("hw.description", out codeResult))
				{
					Device = codeResult;
				}
				
				if (informationService.Query("application.code_version", out codeResult))
				{
					CodeVersion = codeResult;
				}
				
				if (informationService.Query("application.version", out codeResult))
				{
					ClientVersion = codeResult;
				}
				
				if (informationService.Query("application.version_short", out codeResult))
				{
					ClientVersionShort = codeResult;
				}
				
				if (informationService.Query("locale.language_code", out codeResult))
				{
					LanguageCode = codeResult;
				}
				
				// Elapsed times come back as doubles and the cast truncates them, e.g. 12.9
				// becomes 12.
				double doubleResult = 0;
				if (informationService.Query("application.time_elapsed_since_current_launch", out doubleResult))
				{
					UpTime = (int)doubleResult;
				}
				
				if (informationService.Query("application.time_elapsed_since_current_forground", out doubleResult))
				{
					SessionTime = (int)doubleResult;
				}
				
				if (informationService.Query("hw.uuid", out codeResult))
				{
					HwUuid = codeResult;
				}

				AdvertisingInfo advertisingInfo = null;
				PlatformError<InformationResponseCode> resultCode = informationService.GetAdvertisingInformation(out advertisingInfo);

				// A null PlatformError means success; on any error HwAdvertisingId stays null and
				// is omitted from the JSON.
				if (resultCode == null)
				{
					HwAdvertisingId = advertisingInfo.AdvertisingId;
				}
			}
		}

		[JsonProperty("storefront")]
		public string Storefront { get; private set; }

		[JsonProperty("os_version")]
		public string OsVerion { get; private set; }
		
		[JsonProperty("os_name")]
		public string OsName { get; private set; }
		
		[JsonProperty("device")]
		public string Device { get; private set; }
		
		[JsonProperty("code_version")]
		public string CodeVersion { get; private set; }
		
		[JsonProperty("client_version")]
		public string ClientVersion { get; private set; }
		
		[JsonProperty("client_version_short")]
		public string ClientVersionShort { get; private set; }
		
		[JsonProperty("language_code")]
		public string LanguageCode { get; private set; }
		
		[JsonProperty("up_time")]
		public int UpTime { get; private set; }
		
		[JsonProperty("session_time")]
		public int SessionTime { get; private set; }
		
		[JsonProperty("hw_uuid")]
		public string HwUuid { get; private set; }

		/// <summary>
		/// NullValueHandling.Ignore drops this key from the JSON when no advertising id was
		/// obtained.
		/// </summary>
		[JsonProperty("hw_advertisingid", NullValueHandling = NullValueHandling.Ignore)]
		public string HwAdvertisingId { get; private set; }

		/// <summary>
		/// Set after construction by the report owner; also omitted from the JSON when null.
		/// </summary>
		[JsonProperty("active_social_services", NullValueHandling = NullValueHandling.Ignore)]
		public List<string> ActiveSocialServices { get; set; }
	}
}
