using Newtonsoft.Json;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.IAP {
    /// <summary>
    /// Provides additional details for a product to the IAP Service.
    /// </summary>
    public sealed class ProductDescription {
        /// <summary>
        /// Constructor for ProductDescription.
        /// </summary>
        /// <param name="name">Name of the product (must be unique).</param>
        /// <param name="productId">Id of the product. Must match the product id set on your store backend.</param>
        /// <param name="type">Type of the product.</param>
        public ProductDescription (string name, string productId, ProductType type) {
            // Property names are serialized under the numeric keys below, not under their C#
            // names.
            Name = name;
            ProductId = productId;
            Type = type;
        }

        /// <summary>
        /// Name of the product (must be unique).
        /// </summary>
        [JsonProperty ("1")]
        public string Name { get; set; }

        /// <summary>
        /// Id of the product. Must match the product id set on your store backend.
        /// </summary>
        [JsonProperty ("2")]
        public string ProductId { get; set; }

        /// <summary>
        /// Type of the product.
        /// </summary>
        [JsonProperty ("3")]
        public ProductType Type { get; set; }

        /// <summary>
        /// Price of the product in US dollars.
        /// </summary>
        [JsonProperty ("4")]
        public float Price { get; set; }
    }

    /// <summary>
    /// Contains all the information for a product from the store backend.
    /// </summary>
    public sealed class Product {
        /// <summary>
        /// Name of the product we sent with ProductDescription. Must be unique.
        /// </summary>
        [JsonProperty ("1")]
        public string ProductName { get; set; }

        /// <summary>
        /// Identifier of the product on the store backend.
        /// Determines the title and description of the product we get from the store backend.
        /// </summary>
        [JsonProperty ("2")]
        public string ProductId { get; set; }

        /// <summary>
        /// The price to buy the product.
        /// </summary>
        [JsonProperty ("3")]
        public float Price { get; set; }

        /// <summary>
        /// The currency code for the price.
        /// </summary>
        [JsonProperty ("4")]
        public string CurrencyCode { get; set; }

        /// <summary>
        /// The price as a string that can be shown to the user.
        /// </summary>
        [JsonProperty ("5")]
        public string PriceString { get; set; }

        /// <summary>
        /// The title of the product as it appears to the user.
        /// </summary>
        [JsonProperty ("6")]
        public string Title { get; set; }

        /// <summary>
        /// The description of the product as it appears to the user.
        /// </summary>
        [JsonProperty ("7")]
        public string Description { get; set; }
    }

    /// <summary>
    /// Contains a subscription period from the store backend.
    /// </summary>
    public sealed class SubscriptionPeriod {
        /// <summary>
        /// The purchase date as UTC. Useful for displaying to the user or making calculations.
        /// Null if we failed to parse the date.
        /// </summary>
        [JsonProperty ("1")]
        public string PurchaseDateUTC { get; set; }

        /// <summary>
        /// The purchase date in unix epoch time. Provided for convenient conversion to a DateTime.
        /// </summary>
        public System.DateTime PurchaseDateTime { get { return PurchaseDateUnix.FromUnixTime(); } }
        /// <summary>
        /// The JSON keys "1", "2" and so on have to match what native code writes and reads;
        /// renumbering one silently leaves that field at its default.
        /// </summary>
        [JsonProperty ("2")]
        public ulong PurchaseDateUnix { get; set; }

        /// <summary>
        /// The expires date as UTC. Useful for displaying to the user or making calculations.
        /// Null if we failed to parse the date.
        /// </summary>
        [JsonProperty ("3")]
        public string ExpiresDateUTC { get; set; }

        /// <summary>
        /// The expires date in unix epoch time. Provided for convenient conversion to a DateTime.
        /// </summary>
        public System.DateTime ExpiresDateTime { get { return ExpiresDateUnix.FromUnixTime(); } }
        /// <summary>
        /// Unix seconds are converted by FromUnixTime each time the property is read; the value 0
        /// gives the epoch start.
        /// </summary>
        [JsonProperty ("4")]
        public ulong ExpiresDateUnix { get; set; }

        /// <summary>
        /// The transaction identifier which is the same as the original transaction identifier.
        /// </summary>
        [JsonProperty ("5")]
        public string TransactionId { get; set; }

        /// <summary>
        /// The WebOrderLineItem contains the same data from the iTunes Connect receipt as
        /// the LatestReceiptInfo property. Only available on iOS 7.0 and later.
        /// </summary>
        [JsonProperty ("6")]
        public string WebOrderLineItem { get; set; }
    }

    /// <summary>
    /// Contains a purchased subscription from the store backend.
    /// </summary>
    public sealed class Subscription {
        /// <summary>
        /// Name of the product we sent with ProductDescription. Must be unique.
        /// </summary>
        [JsonProperty ("1")]
        public string ProductName { get; set; }

        /// <summary>
        /// Identifier of the product on the store backend.
        /// Determines the title and description of the product we get from the store backend.
        /// </summary>
        [JsonProperty ("2")]
        public string ProductId { get; set; }

        /// <summary>
        /// Type of the subscription.
        /// </summary>
        [JsonProperty ("3")]
        public SubscriptionType Type { get; set; }

        /// <summary>
        /// The original purchase date as UTC; whatever that means.
        /// Null if we failed to parse the date.
        /// </summary>
        [JsonProperty ("4")]
        public string OriginalPurchaseDateUTC { get; set; }

        /// <summary>
        /// The original purchase date in unix epoch time. Provided for convenient conversion to a DateTime.
        /// </summary>
        public System.DateTime OriginalPurchaseDateTime { get { return OriginalPurchaseDateUnix.FromUnixTime(); } }
        /// <summary>
        /// Same key scheme as the other properties; the DateTime property is derived and has no
        /// JSON key, so it is not read from the payload.
        /// </summary>
        [JsonProperty ("5")]
        public ulong OriginalPurchaseDateUnix { get; set; }

        /// <summary>
        /// The original transaction identifier.
        /// </summary>
        [JsonProperty ("6")]
        public string OriginalTransactionId { get; set; }

        /// <summary>
        /// Periods that the subscription has been valid.
        /// Each element is a subscription purchased for the respective time period.
        /// </summary>
        [JsonProperty ("7")]
        public System.Collections.Generic.List<SubscriptionPeriod> Periods { get; set; }
    }
}
