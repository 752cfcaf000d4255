/*
 * Holds the configured payment products and joins them to store data. Initialize loads the
 * configuration from a bundled resource unless products are passed in. OnInitialized then copies
 * Unity store metadata onto the matching configured products, while InitWebGlProducts builds
 * prices from Facebook currency data instead. A configured product counts as available exactly
 * when its StoreProduct is set. IsSetup becomes true only after one of these two paths has run.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Newtonsoft.Json;
using UnityEngine.Purchasing;

namespace Alsanor.DiamondDash.Services.Payment
{
	public class IAPModel
	{
		private ConfiguredProducts _paymentBundlesConfig;

		/// <summary>
		/// Initialize must run first; with no configuration loaded, Select receives null and
		/// throws.
		/// </summary>
		public string[] StoreIds()
		{
			return _paymentBundlesConfig.Select(e => e.StoreProductId).ToArray();
		}

		public bool PaymentsDisabled
		{
			get { return _paymentBundlesConfig == null; }
		}

		public ConfiguredProduct[] AvailableStoreProducts
		{
			get { return _paymentBundlesConfig.Where(e => e.StoreProduct != null).ToArray(); }
		}

		public ConfiguredProduct[] UnavailableStoreProducts
		{
			get { return _paymentBundlesConfig.Where(e => e.StoreProduct == null).ToArray(); }
		}

		/// <summary>
		/// Matches the game's product id, while the next method matches the store identifier; both
		/// return null when nothing matches.
		/// </summary>
		public ConfiguredProduct GetConfiguredProduct(string productId)
		{
			return _paymentBundlesConfig.FirstOrDefault(e => e.Id == productId);
		}

		public ConfiguredProduct GetConfiguredProductFromStoreProductId(string productId)
		{
			return _paymentBundlesConfig.FirstOrDefault(e => e.StoreProductId == productId);
		}

		public bool IsSetup { get; private set; }
		public bool IsRestarting { get; set; }

		/// <summary>
		/// Resets IsSetup, so StoreAvailable stays false until products are matched again.
		/// </summary>
		public void Initialize(ConfiguredProducts products = null)
		{
			IsSetup = false;

			if (products == null)
			{
				LoadProductsFromConfig();
			}
			else
			{
				_paymentBundlesConfig = products;
			}
		}

		public void OnInitialized(UnityEngine.Purchasing.Product[] unityProducts)
		{
			foreach (var product in unityProducts)
			{
				// Products the store cannot sell are skipped, which leaves their StoreProduct null
				// and puts them in the unavailable list.
				if (!product.availableToPurchase)
					continue;

				var storeProduct = ParseUnityProduct(product);
				// Matches the store's definition id against StoreProductId; store products with no
				// configured entry are ignored.
				var configProduct = GetConfiguredProductFromStoreProductId(storeProduct.productId);
				if (configProduct != null)
					configProduct.StoreProduct = storeProduct;
			}

			UnityEngine.Debug.Log("[IAP] Avaiable products");
			foreach (var product in AvailableStoreProducts)
			{
				UnityEngine.Debug.Log("[IAP] id: " + product.StoreProductId + " title: " +
				                      product.StoreProduct.title + " cost: " + product.StoreProduct.priceText);
			}

			if (UnavailableStoreProducts.Count() > 0)
			{
				UnityEngine.Debug.LogWarning("[IAP] Unvaiable products");
				foreach (var product in UnavailableStoreProducts)
				{
					UnityEngine.Debug.LogWarning("[IAP] id: " + product.StoreProductId);
				}
			}

			WooDebug.Log("[IAP] Init complete");
			IsSetup = true;
		}

		public void InitWebGlProducts(FBPreferredCurrency currency)
		{
			foreach (var product in _paymentBundlesConfig)
			{
				var storeProduct = new Product()
				{
					productId = product.StoreProductId,
					currencyCode = currency.UserCurrency,
					priceText = GetWebGLPriceText(product.LocalCurrency, currency)
				}; 
				product.StoreProduct = storeProduct;
			}
			IsSetup = true;
		}
		
		/// <summary>
		/// Uses the configured price in the user's currency when there is one, formatted with that
		/// currency's culture; otherwise it converts the USD price. For example, user currency EUR
		/// with no EUR entry, a USD price of "2.00" and an inverse rate of 0.9 gives "1.80 EUR".
		/// </summary>
		private string GetWebGLPriceText(Dictionary<string, string> local_currency, FBPreferredCurrency currency)
		{
			var userCurrency = currency.UserCurrency;
			
			if (local_currency.ContainsKey(userCurrency.ToUpper()))
			{
				System.Globalization.CultureInfo culture = AlsanorSystemLanguageExtensions.GetCultureInfoFromCurrencyCode(userCurrency);
				var output = Single.Parse(local_currency[userCurrency.ToUpper()], System.Globalization.CultureInfo.InvariantCulture).ToString("C", culture);			
				return output;
			}

			//Fallback to inverse exchange
			float usdValue = Single.Parse(local_currency["USD"], System.Globalization.CultureInfo.InvariantCulture);
			return ( usdValue * currency.UsdExchangeInverse).ToString("0.00") + " " + userCurrency;			
		}
		
		#region Products

		private Product ParseUnityProduct(UnityEngine.Purchasing.Product unityProduct)
		{
			var metaData = unityProduct.metadata;

			return new Product()
			{
				productId = unityProduct.definition.id,
				priceAmount = (float) metaData.localizedPrice,
				priceText = metaData.localizedPriceString,
				currencyCode = metaData.isoCurrencyCode,
				description = metaData.localizedDescription,
				title = metaData.localizedTitle
			};
		}

		private void LoadProductsFromConfig()
		{
			var asset =
				UnityEngine.Resources.Load<UnityEngine.TextAsset>("Settings/purchasableProducts_android");

			if (asset == null)
			{
				throw new FileNotFoundException(
					"[IAP] Product specification local file not found at Settings/purchasableProducts_android");
			}

			_paymentBundlesConfig = JsonConvert.DeserializeObject<ConfiguredProducts>(asset.text);
		}

		#endregion Products
	}
}
