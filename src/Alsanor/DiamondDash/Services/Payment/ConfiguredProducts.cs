/*
 * Data shapes for the payment product configuration read from JSON. Each configured product
 * carries its store identifier, type, quantity, discount, best-buy flag and local prices, and gets
 * a store product attached at runtime.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Alsanor.DiamondDash.Utils;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Services.Payment
{
    [System.Serializable]
    public class ConfiguredProducts : List<ConfiguredProduct>
    {
    }

    [System.Serializable]
    public class ConfiguredProduct
    {
        [JsonConverter(typeof(JsonEnumStringConverter))]
        public enum ProductType
        {
            [EnumMember(Value = "coins")] Coins,
            [EnumMember(Value = "gold")] Gold,
            [EnumMember(Value = "offer")] Offer
        }

        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "storeIdentifier")]
        public string StoreProductId;

        [JsonProperty(PropertyName = "type")]
        public ProductType Type;

        [JsonProperty(PropertyName = "quantity")]
        public int Quantity;

        [JsonProperty(PropertyName = "discount")]
        public int Discount;

        [JsonProperty(PropertyName = "bestBuy")]
        public bool BestBuy;

        /// <summary>
        /// Keyed by currency code, with prices stored as strings. IAPModel parses these with the
        /// invariant culture and reads the "USD" entry as a fallback.
        /// </summary>
        [JsonProperty(PropertyName = "localCurrency")]
        public Dictionary<string, string> LocalCurrency;

        /// <summary>
        /// Has no JsonProperty. IAPModel fills it once store prices are known, and a null value
        /// puts the product in the unavailable list.
        /// </summary>
        public Product StoreProduct;
    }
}
