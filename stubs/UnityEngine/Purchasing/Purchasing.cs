// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the configured products and answers every purchase unpaid (OnPurchaseFailed) unless a test sets StandInStore.PaysPurchases.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}

		public string id { get; private set; }
		public string storeSpecificId { get { return id; } }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; set; }
		public string localizedPriceString { get; set; }
		public string isoCurrencyCode { get; set; }
		public string localizedTitle { get; set; }
		public string localizedDescription { get; set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		private readonly Product[] _products;

		internal ProductCollection(Product[] products) { _products = products; }

		public Product[] all { get { return _products; } }

		public Product WithStoreSpecificID(string id) { return _products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider { }

	public interface IPurchasingModule { }

	public interface IStoreConfiguration { }

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return _instance; }
	}

	public class ConfigurationBuilder
	{
		private class Configuration : IGooglePlayConfiguration
		{
			public void SetPublicKey(string key) { }
		}

		private readonly Configuration _configuration = new Configuration();
		internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public T Configure<T>() where T : IStoreConfiguration { return (T)(IStoreConfiguration)_configuration; }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Answers OnInitialized at once with a store that lists every added product.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Calls OnInitialized synchronously, before Initialize returns and whatever the
			// module; in Unity IAP initialization is asynchronous and the listener hears back
			// later, or gets OnInitializeFailed.
			listener.OnInitialized(new StandInStore(listener, builder.Products), new StandInStore.Extensions());
		}
	}

	/// <summary>The stand-in store: no payment is ever taken; a purchase ends in OnPurchaseFailed unless PaysPurchases is set.</summary>
	public class StandInStore : IStoreController
	{
		internal class Extensions : IExtensionProvider { }

		/// <summary>Off by default; only a test sets it, to make the next purchases answer paid.</summary>
		public static bool PaysPurchases { get; set; }

		private readonly IStoreListener _listener;
		private int _transactionCount;

		internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			_listener = listener;
			// Every product gets the same fixed metadata (0.99 USD, title and description equal to
			// its id) and is always available; Unity IAP fills these from the store's own
			// catalogue.
			products = new ProductCollection(definitions.Select(d => new Product
			{
				definition = d,
				availableToPurchase = true,
				metadata = new ProductMetadata
				{
					localizedPrice = 0.99m,
					localizedPriceString = "$0.99",
					isoCurrencyCode = "USD",
					localizedTitle = d.id,
					localizedDescription = d.id
				}
			}).ToArray());
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(string productId)
		{
			Product product = products.WithStoreSpecificID(productId);
			if (product == null)
			{
				Debug.Log("[IAP stand-in] unknown product " + productId);
				_listener.OnPurchaseFailed(new Product { definition = new ProductDefinition(productId, ProductType.Consumable), metadata = new ProductMetadata() }, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!PaysPurchases)
			{
				Debug.Log("[IAP stand-in] purchase of " + productId + " not paid");
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			_transactionCount++;
			product.transactionID = "GPA.stand-in-" + _transactionCount;
			var purchase = new Dictionary<string, object>
			{
				{ "orderId", product.transactionID },
				{ "productId", productId },
				{ "purchaseState", 0 },
				{ "purchaseToken", "stand-in-token-" + _transactionCount }
			};
			string payload = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
			{
				{ "json", Newtonsoft.Json.JsonConvert.SerializeObject(purchase) },
				{ "signature", "stand-in-signature" }
			});
			// The receipt copies the Google Play shape, but its signature is fixed text rather
			// than one signed by the store.
			product.receipt = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
			{
				{ "Store", "GooglePlay" },
				{ "TransactionID", product.transactionID },
				{ "Payload", payload }
			});
			Debug.Log("[IAP stand-in] purchase of " + productId + " paid by the test's setting");
			// The listener's answer is discarded, so returning Pending changes nothing here; Unity
			// IAP keeps such a purchase pending until ConfirmPendingPurchase is called.
			_listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public void ConfirmPendingPurchase(Product product)
		{
			// Only logs; Unity IAP finishes the pending transaction with the store here.
			Debug.Log("[IAP stand-in] confirm pending purchase " + (product == null ? "null" : product.definition.id));
		}
	}
}
