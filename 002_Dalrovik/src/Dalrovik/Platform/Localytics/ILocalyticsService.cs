using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Localytics
{
	/// <summary>
	/// Service that enables use of Localytics analytics tools.
	/// </summary>
	public interface ILocalyticsService
	{
		/// <summary>
		/// Sends revenue event request to localytics.
		/// </summary>
		/// <param name="attributes">Attributes providing item name, and currency ID.</param>
		/// <param name="revenue">Cost of item.</param>
		void SendRevenueEvent(ParameterSet attributes, float revenue);

		/// <summary>
		/// Sets custom dimensions to localytics.
		/// </summary>
		/// <param name="customDimensions">List of custom dimensions to be set.</param>
		void SetCustomDimensions(string[] customDimensions);
	}
}
