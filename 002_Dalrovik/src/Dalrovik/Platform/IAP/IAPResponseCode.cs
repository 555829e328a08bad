/*
 * Outcome codes for in-app purchase calls, with Success at 0.
 */
namespace Dalrovik.Platform.IAP
{
	public enum IAPResponseCode
	{
		Invalid = -1,
		Success = 0,
		ProductNotFound = 1,
		DeferredPurchase = 2,
		/// <summary>
		/// Alias that shares the value 2, so a switch cannot use both names as labels.
		/// </summary>
		PaymentDeferred = DeferredPurchase,
		InvalidProductId = 3,
		RemoteVerificationFailed = 4,
		RemoteVerificationError = 5,
		LocalVerificationFailed = 6,
		LocalVerificationError = 7,
		RequestInFlight = 8,
		UserCancelled = 9,
		OvermindRestoreFailed = 10,
		/// <summary>
		/// Alias that shares the value 10 with the member above, so the two compare equal.
		/// </summary>
		RestoreFailed = OvermindRestoreFailed,
		ItemAlreadyOwned = 11,
		ProductDescriptionNotSet = 12,
		PurchasingUnavailable = 13,
		NotSupported = 14,
		ReceiptForSubscriptionsNotAvailable = 15,
		InternalError = 16,
		PlatformError = 17
	}
}
