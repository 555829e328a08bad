/*
 * Static helpers wrap the IIAPService from ServiceRegistry to register the catalog, report prices,
 * SKUs and the restore key, and run purchases and restores. Purchases and restores run as
 * coroutines on CoroutineManager, and each waits on a ServiceResponse before it reads Error. A
 * successful purchase consumes the product and awards it through awardPurchase. For "ad_buyout"
 * that disables ads; for any other key it grants the catalog payout in paper points. A deferred
 * payment or failed restore starts processUnprocessedPurchases. That checks for pending purchases,
 * processes them, then restores. The restore calls consumeOutstandingPurchases(true), which awards
 * everything outstanding and shows a localized popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

using Dalrovik.Platform.Core;
using Dalrovik.Platform.IAP;

public class IAPManager : MonoBehaviour
{
    private static Dictionary<string, int> s_iap_payouts;

    public static void setProductDescriptions()
    {

        // Like every helper here, this does nothing when the IAP service is not registered, so the
        // catalog stays unregistered until a service exists.
        IIAPService service = ServiceRegistry.GetService<IIAPService>();
        if (service != null)
        {
            List<ProductDescription> description = new List<ProductDescription>();

            // Each GameInformation catalog entry becomes one ProductDescription, keyed by its
            // internal name and priced with its dollar_value.
            List<GameInformation.IAPEntry> iap_list = GameInformation.getIAPs();

            for (int i = 0; i < iap_list.Count; i++)
            {
                string iap_key = iap_list[i].iap_name;

                string mapped_identifier = getProductIdentifier(iap_key);

                ProductType type = ProductType.Consumable;
                // Only the ad removal is non-consumable; every other catalog key is registered as
                // Consumable.
                if (iap_key == "ad_buyout")
                    type = ProductType.NonConsumable;

                // An unknown key still gets a description, but with the empty identifier that
                // getProductIdentifier returns after logging an error.
                ProductDescription product = new ProductDescription(iap_key, mapped_identifier, type);
                product.Price = iap_list[i].dollar_value;

                description.Add(product);
            }

            service.SetPlatformProductDescription(description);
        }
    }

    /// <summary>
    /// Returns the service's restore key, or the literal "unknown" after logging an error when no
    /// service is registered.
    /// </summary>
    public static string getOvermindID()
    {
        IIAPService service = ServiceRegistry.GetService<IIAPService>();
        if (service != null)
        {
            string overmind_id = service.GetRestoreKey();
            return overmind_id;
        }
        else
        {
            Debug.LogError("IAP service not found");
            return "unknown";
        }
    }

    /// <summary>
    /// Returns the store's price string for an internal key. It returns an empty string both when
    /// the service is absent and when the product is unknown, but only the second case logs.
    /// </summary>
    public static string getCostString(string iap_key)
    {
        IIAPService service = ServiceRegistry.GetService<IIAPService>();
        if (service != null)
        {
            Product product = service.GetProduct(iap_key);
            if (product != null)
            {
                string price_string = product.PriceString;
                return price_string;
            }
            else
            {
                Debug.LogError("Product not found for key " + iap_key);
                return string.Empty;
            }
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// True only when the service counts at least one "ad_buyout" in the Purchased state. Without a
    /// service it reports false.
    /// </summary>
    public static bool adBuyoutPurchased()
    {
        bool purchased = false;

        IIAPService service = ServiceRegistry.GetService<IIAPService>();
        if (service != null)
        {
            int count = service.NumberPurchasedForProduct("ad_buyout", ProductState.Purchased);

            if (count > 0)
            {
                purchased = true;
            }
        }

        return purchased;
    }

    /// <summary>
    /// Translates an internal product name into the platform ProductId the store holds. Missing
    /// service or product yields an empty string with a logged error.
    /// </summary>
    public static string getProductSKU(string internal_product_name)
    {
      IIAPService service = ServiceRegistry.GetService<IIAPService>();
      if (service != null)
      {
        Product product = service.GetProduct(internal_product_name);
        if (product == null)
        {
          Debug.LogError("Product not found for key " + internal_product_name);
          return string.Empty;
        }

        string platform_sku = product.ProductId;

        return platform_sku;
      }
      else
      {
        Debug.LogError("No IAP Service found");
        return string.Empty;
      }
    }

    //   Public interface 
    public delegate void purchaseCallback();
    /// <summary>
    /// These three entry points only schedule coroutines and return at once, so callers learn of
    /// success only through the callback.
    /// </summary>
    public static void processUnprocessedPurchases()
    {
        CoroutineManager.AddCoroutine(doProcessPurchases());
    }
    public static void attemptPurchase(string iap_key, purchaseCallback success_callback)
    {
        CoroutineManager.AddCoroutine(executePurchase(iap_key, success_callback));
    }

    public static void attemptRestorePurchases(purchaseCallback callback)
    {
        CoroutineManager.AddCoroutine(executeRestorePurchases(callback));
    }

    // Iterates through all outstanding purchases, awards the awards and finishes the transaction
    // returns a count of the total purchases restored
    public static int consumeOutstandingPurchases(bool manual_command = false)
    {
        // Shared by restore flows. The popup text needs the restore key, so the service must be
        // present to show anything.
        IIAPService service = ServiceRegistry.GetService<IIAPService>();

        Debug.Log("called consumeOutstandingPurchases");
        if (service != null)
        {

            // The service returns every outstanding Purchased product. Each is awarded by its
            // ProductName, so two outstanding packs of the same key pay out twice.
            List<PurchasedProduct> purchases = service.ConsumeOutstandingPurchases(ProductState.Purchased);

            Debug.Log("Restored count " + purchases.Count);

            // loop through and award all the purchases, consume the transaction
            for (int i = 0; i < purchases.Count; i++)
            {
                PurchasedProduct purchase = purchases[i];

                Debug.Log("Processing an outstanding purchase named " + purchase.ProductName);

                awardPurchase(purchase.ProductName);
            }

            // notify the user that purchases were restored with a count
            if (purchases.Count > 0)
            {
                // With purchases present, the title carries the count (for example 3 restored
                // gives "3") and the body carries the restore key for the player.
                string overmind_id = service.GetRestoreKey();

                LocalizationManager.LocalizedString title  = new LocalizationManager.LocalizedString("purchases_restored_title", purchases.Count.ToString());
                LocalizationManager.LocalizedString giftkey_string = new LocalizationManager.LocalizedString("purchases_restored_body", overmind_id);
                LocalizationManager.LocalizedString okay_string = new LocalizationManager.LocalizedString("okay");
                HUDRelay.ShowGenericPopup(title, giftkey_string, okay_string);

                GameManager.getInstance().showPopup();
            }
            else if (manual_command)
            {
              // Let the player know nothing has been restored
              string overmind_id = service.GetRestoreKey();

              LocalizationManager.LocalizedString title_string  = new LocalizationManager.LocalizedString("no_purchases_restored_title");
              LocalizationManager.LocalizedString giftkey_string = new LocalizationManager.LocalizedString("purchases_restored_body", overmind_id);
              LocalizationManager.LocalizedString okay_string = new LocalizationManager.LocalizedString("okay");
              HUDRelay.ShowGenericPopup(title_string, giftkey_string, okay_string);
              GameManager.getInstance().showPopup();
            }

            // The return value is the number of products awarded; it is 0 when no service is
            // registered.
            return purchases.Count;
        }
        else
        {
            Debug.Log("IAP service is null");
        }

        return 0;
    }

    /// <summary>
    /// Any error from the pending-purchase check ends the coroutine silently. Only a successful
    /// true answer leads to ProcessPurchases and then a restore.
    /// </summary>
    static IEnumerator doProcessPurchases()
    {
        IIAPService service = ServiceRegistry.GetService<IIAPService>();
        if (service != null)
        {
            // see if we have unprocessed purchases
            ServiceResponse<IAPResponseCode, bool> check_response = service.HasPurchasesThatNeedProcessing();
            yield return check_response;

            if (check_response.Error == null)
            {
                if (check_response.Value == true)
                {
                    Debug.Log("Unprocessed purchases exist...");
                    // The restore is queued only after processing finishes, so the products it
                    // consumes include the ones just processed.
                    ServiceResponse<IAPResponseCode> processing_response = service.ProcessPurchases();

                    // wait for the processing to finish
                    yield return processing_response;

                    purchaseCallback callback = new purchaseCallback(() =>
                    {
                        Debug.Log("Purchases restored after processing");
                    });

                    // after processing, restore the purchases
                    CoroutineManager.AddCoroutine(executeRestorePurchases(callback));
                }
                else
                {
                    Debug.Log("No unprocessed purchases");
                }
            }
        }
    }

    /// <summary>
    /// Needs both a service and CanPurchase. When purchasing is not allowed, the player sees the
    /// unavailable popup and the callback never runs.
    /// </summary>
    static IEnumerator executePurchase(string iap_key, purchaseCallback success_callback)
    {
        IIAPService service = ServiceRegistry.GetService<IIAPService>();
        if (service != null)
        {
            if (service.CanPurchase())
            {
                Debug.Log("IIAPService exists, attempting purchase of " + iap_key);
                ServiceResponse<IAPResponseCode> response = service.PurchaseProduct(iap_key);

                yield return response;

                if (response.Error != null)
                {
                    Debug.Log("Purchasing error: " + response.Error.Code);
                    // A user cancellation is the only error that shows no popup.
                    if (response.Error.Code != IAPResponseCode.UserCancelled)
                    {
                        Debug.Log("Not user cancelled");
                        showPurchasingUnavailablePopup();
                    }

                    // Deferred payments and restore failures may complete later, so pending
                    // purchases are checked again rather than dropped.
                    if (response.Error.Code == IAPResponseCode.PaymentDeferred || response.Error.Code == IAPResponseCode.RestoreFailed)
                    {
                        processUnprocessedPurchases();
                    }
                }
                else
                {
                    Debug.Log("Purchase went through successfully");

                    // The purchased key is awarded once whenever the service returns a non-null
                    // list, whatever its length.
                    List<PurchasedProduct> consumedProducts = service.ConsumePurchases(iap_key, ProductState.Purchased);

                    if (consumedProducts != null)
                    {
                      Debug.Log("Awarding purchase " + iap_key);
                        awardPurchase(iap_key);
                    }

                    // The success callback runs on every error-free purchase, including when no
                    // consumed list came back.
                    success_callback();
                }
            }
            else
            {
                showPurchasingUnavailablePopup();
            }
        }
        else
        {
            Debug.LogError("No IAP service found");
            yield break;
        }
    }

    /// <summary>
    /// Restores through the service, then consumes and awards what it produced. A cancellation ends
    /// without a popup; any other error shows the feature-unavailable popup and skips the callback.
    /// </summary>
    static IEnumerator executeRestorePurchases(purchaseCallback callback)
    {
        IIAPService service = ServiceRegistry.GetService<IIAPService>();
        if (service != null)
        {
            Debug.Log("IIAPService exists, attempting restore purchases");
            ServiceResponse<IAPResponseCode> response = service.RestorePurchases();

            yield return response;

            if (response.Error != null)
            {
                Debug.Log("Restore purchases error: " + response.Error.Code);

                if (response.Error.Code != IAPResponseCode.UserCancelled)
                {
                    showFeatureUnavilablePopup();
                }
            }
            else
            {
                // Passing true makes consumeOutstandingPurchases show a popup even when nothing
                // was restored.
                consumeOutstandingPurchases(true);

                callback();
            }
        }
        else
        {
            Debug.LogError("No IAP service found");
            yield break;
        }
    }

    /// <summary>
    /// "ad_buyout" disables ads and tags analytics with ads_removed. Any other name is looked up in
    /// the catalog by linear search, stopping at the first match.
    /// </summary>
    static void awardPurchase(string purchase_name)
    {
        Debug.Log("Awarding purchase: " + purchase_name);
        if (purchase_name == "ad_buyout")
        {
            AdManager.disableAds();

            AnalyticsManager.setCustomDimension("ads_removed", "TRUE", true);
        }
        else
        {
            // find the payout for this iap
            List<GameInformation.IAPEntry> catalog = GameInformation.getIAPs();
            // A name with no catalog entry keeps payout 0, so the award below grants nothing.
            int payout = 0;
            for (int i = 0; i < catalog.Count; i++)
            {
                if (catalog[i].iap_name == purchase_name)
                {
                    payout = catalog[i].payout;
                    Debug.Log("This purchase has a payout of " + payout);
                    break;
                }
            }

            // If a GameManager instance exists, the points go through purchasePaperPoints.
            // Otherwise they go straight into user data, for example 500 points for a catalog
            // payout of 500.
            GameManager man = GameManager.getInstance() as GameManager;
            if (man)
                man.purchasePaperPoints(payout);
            else
                UserdataManager.incrementPaperPoints(payout);
        }
    }

    /// <summary>
    /// Maps each known internal key to its store product identifier. Any other key logs an error
    /// and returns an empty string.
    /// </summary>
    static string getProductIdentifier(string iap_key)
    {
        switch (iap_key)
        {
            case "pp_tier1":
                return "com.velvevan.papertoss2.android.pp_tier1";
            case "pp_tier2":
                return "com.velvevan.papertoss2.android.pp_tier2";
            case "pp_tier3":
                return "com.velvevan.papertoss2.android.pp__tier3";
            case "pp_tier4":
                return "com.velvevan.papertoss2.android.pp_tier4";
            case "pp_tier5":
                return "com.velvevan.papertoss2.android.pp_tier5";
            case "ad_buyout":
                return "com.velvevan.papertoss2.android.ad_buyout";
            default:
                Debug.LogError("IAP KEY NOT FOUND FOR " + iap_key);
                return string.Empty;
        }
    }

    /// <summary>
    /// Builds the popup from localization keys. Unlike the restore popups, it does not call
    /// GameManager.showPopup.
    /// </summary>
    static void showPurchasingUnavailablePopup()
    {
        LocalizationManager.LocalizedString title = new LocalizationManager.LocalizedString("purchasing_unavailable_title");
        LocalizationManager.LocalizedString body = new LocalizationManager.LocalizedString("purchasing_unavailable_text");
        LocalizationManager.LocalizedString okay_button = new LocalizationManager.LocalizedString("purchasing_unavailable_ok");
        HUDRelay.ShowGenericPopup(title, body, okay_button);
    }

    static void showFeatureUnavilablePopup()
    {
        Debug.Log("showFeatureUnavilablePopup");
        LocalizationManager.LocalizedString title = new LocalizationManager.LocalizedString("feature_unavailable_title");
        LocalizationManager.LocalizedString body = new LocalizationManager.LocalizedString("feature_unavailable_body");
        // The feature-unavailable popup reuses the purchasing popup's OK label.
        LocalizationManager.LocalizedString okay_button = new LocalizationManager.LocalizedString("purchasing_unavailable_ok");
        HUDRelay.ShowGenericPopup(title, body, okay_button);
    }
}
