using Newtonsoft.Json;

namespace Dalrovik.Platform.IAP {
    /// <summary>
    /// Contains the receipt of a purchased product.
    /// </summary>
    public sealed class PurchasedProduct {
        /// <summary>
        /// The name of the product that was purchased.
        /// </summary>
        [JsonProperty ("1")]
        public string ProductName { get; set; }

        /// <summary>
        /// A json string with the raw receipt so you or your server can validate it.
        /// </summary>
        [JsonProperty ("2")]
        public string JsonReceiptData { get; set; }

        /// <summary>
        /// Indicates if the product was purchased in sandbox mode.
        /// </summary>
        [JsonProperty ("3")]
        public bool IsSandbox { get; set; }
    }
}
