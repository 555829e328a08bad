using System.Collections.Generic;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.IAP
{
	/// <summary>
	/// Service that enables In-App Purchases.
	/// </summary>
	public interface IIAPService
	{
		/// <summary>
		/// Configures the platform with the product names, identifiers and descriptions
		/// for the current platform. Call RefreshProducts prior to calling any other method,
		/// including SetPlatformProductInfo.
		/// </summary>
		/// <param name="productInfo">Product description.</param>
		ServiceResponse<IAPResponseCode> SetPlatformProductDescription( List<ProductDescription> productInfo );

		/// <summary>
		/// Purchases the specified product. The specified product must match to a known
		/// product previously configured on via RefreshProducts, SetPlatformProductInfo.
		///
		/// Possible error codes:
		///     - IAP_RESPONSE_INTERNAL_ERROR
		///     - IAP_RESPONSE_PRODUCT_NOT_FOUND
		///     - IAP_RESPONSE_IAP_DEFERRED_PURCHASE
		///     - IAP_RESPONSE_LOCAL_VERIFICATION_ERROR
		///
		/// </summary>
		/// <param name="productName">Product name.</param>
		ServiceResponse<IAPResponseCode> PurchaseProduct( string productName );

		/// <summary>
		/// Purchases the specified product. The specified product must match to a known
		/// product previously configured on via RefreshProducts, SetPlatformProductInfo.
		/// </summary>
		/// <param name="productName">Product name.</param>
		ServiceResponse<IAPResponseCode> PurchaseSubscription( string productName );

		/// <summary>
		/// Gets all active subscriptions of the current player in SUCCESS_VERIFICATON state.
		/// </summary>
		/// <returns>List of active subscriptions</returns>
		ServiceResponse<IAPResponseCode, List<Subscription> > GetSubscriptions();

		/// <summary>
		/// Consumes any outstanding purchases in the waiting to be fulfilled state (i.e. VERIFICATION_SUCCESS_SUCCESS).
		/// This method will NOT consume VERIFICATION_FAILURE purchases.
		/// </summary>
		/// <returns>Any products previously purchased since last the call to ConsumeOutstandingPurchases, or since no purchase record was found.</returns>
		/// <param name="productState">Product state.</param>
		List<PurchasedProduct> ConsumeOutstandingPurchases(ProductState productState);

		/// <summary>
		/// Consumes a purchase of a durable or consumable item.
		/// </summary>
		/// <returns>The purchase.</returns>
		/// <param name="productName">Product name.</param>
		/// <param name="productState">Product state.</param>
		PurchasedProduct ConsumePurchase(string productName, ProductState productState);

		/// <summary>
		/// Consumes the purchases.
		/// </summary>
		/// <returns>List of purchased products.</returns>
		/// <param name="productName">Product name.</param>
		/// <param name="productState">Product state.</param>
		List<PurchasedProduct> ConsumePurchases(string productName, ProductState productState);
		
		/// <summary>
		/// Gets the unconsumed purchases for IAP protection.
		/// </summary>
		/// <returns>The unconsumed purchases.</returns>
		/// <param name="productState">Product state.</param>
		List<PurchasedProduct> GetUnconsumedPurchases( ProductState productState);

		/// <summary>
		/// Gets the product names.
		/// </summary>
		/// <returns>List of product names.</returns>
		List<string> GetProductNames();

		/// <summary>
		/// Gets the product.
		/// </summary>
		/// <returns>The product.</returns>
		/// <param name="productName">Product name.</param>
		Product GetProduct(string productName);

		/// <summary>
		/// Gets the products.
		/// </summary>
		/// <returns>List of products.</returns>
		List<Product> GetProducts();

		/// <summary>
		/// Numbers the purchased for a product.
		/// </summary>
		/// <returns>Number of purchased products for a given state.</returns>
		/// <param name="productName">Product name.</param>
		/// <param name="productState">Product state.</param>
		int NumberPurchasedForProduct(string productName, ProductState productState);

		/// <summary>
		/// Numbers the purchase for a given a state.
		/// </summary>
		/// <returns>Total number of products purchased by type.</returns>
		/// <param name="productState">Product state.</param>
		int TotalNumberOfProductsPurchased(ProductState productState);

		/// <summary>
		/// Whether the user has purchases that need processing (reward given)
		/// </summary>
		ServiceResponse<IAPResponseCode, bool> HasPurchasesThatNeedProcessing();

		/// <summary>
		/// Process purchases that need processing.
		/// </summary>
		ServiceResponse<IAPResponseCode> ProcessPurchases();
		
		/// <summary>
		/// Gets a value indicating whether the system supports IAP purchases.
		/// </summary>
		/// <returns><c>true</c> if this instance is available; otherwise, <c>false</c>.</returns>
		bool CanPurchase();
		
		/// <summary>
		/// Whether the service has products (available in the store). This is a cached value so it doesn't mean that the
		/// the store could not become unavailable at a later time, or that a later call to RefreshProducts wouldn't
		/// result in IAP_RESPONSE_PURCHASING_UNAVAILABLE.
		/// </summary>
		bool HasProducts();
		
		/// <summary>
		/// Clears the purchase history.
		/// </summary>
		void ClearPurchaseHistory();
		
		/// <summary>
		/// Restores the purchase history. Requires Purchasing Overmind.
		/// In iOS, this ends up just calling the platform provided StoreKit restore transactions and related callbacks. 
		/// </summary>
		ServiceResponse<IAPResponseCode> RestorePurchases( );
		
		/// <summary>
		/// Reset the IAP purchasing system and refresh the list of products from the store. This is usually called 
		/// at the start of every session, but should also be called whenever the user account changes, or after 
		/// unlocking features that change the number of products available for purchase.
		/// </summary>
		ServiceResponse<IAPResponseCode> RefreshProducts();
		

		/// <summary>
		/// Gets the restore key.
		/// </summary>
		string GetRestoreKey();

		/// <summary>
		/// Sets the purchase mode.
		/// Only on iOS purchase mode is supported.
		/// </summary>
		/// <param name="purchaseMode">Purchase mode.</param>
		PlatformError<IAPResponseCode> SetPurchaseMode( IAPPurchaseMode purchaseMode );

		/// <summary>
		/// Gets the purchase mode.
		/// Only on iOS purchase mode is supported.
		/// </summary>
		IAPPurchaseMode GetPurchaseMode( );
	}
}
