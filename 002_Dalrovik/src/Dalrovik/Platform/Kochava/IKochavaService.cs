using System.Collections.Generic;

namespace Dalrovik.Platform.Kochava
{
	/// <summary>
	/// Service that handles Kochava Analytics Reporting (iOS Only)
	/// </summary>
	public interface IKochavaService
	{
		/// <summary>
		/// Send an event to Kochava.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		void SendEvent(string name, string value);
		
		/// <summary>
		/// Send a revenue type event to Kochava.
		/// </summary>
		/// <param name="value">Revenue.</param>
		void SendRevenueEvent(float value);

		/// <summary>
		/// Send an Identity Link event to Kochava
		/// </summary>
		/// <param name="identities">Identities is a key value pair of string[]</param>
		void IdentityLinkEvent(Dictionary<string, string> identities);
		
		/// <summary>
		/// Gets the kochava device Id.
		/// </summary>
		/// <returns>The kochava device Id.</returns>
		string GetKochavaDeviceId();
	}
}
