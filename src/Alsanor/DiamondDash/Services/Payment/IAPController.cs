/*
 * Connects Unity IAP to the game. Initialize registers every configured store id as a consumable
 * and starts Unity Purchasing with this object as listener. OnInitialized hands the store's
 * products to IAPModel and then dispatches the available ones. A purchase first records its
 * purchasable in PendingPurchaseCache and then asks the store to buy. ProcessPurchase extracts the
 * Google receipt and signature and passes them, with the cached entry, to a confirm command. The
 * purchase stays pending until ConsumeProduct confirms it and clears the cache entry.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Backend.Commands;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.Payment
{
	public class IAPController : IStoreListener
	{
		[Inject]
		private CoroutineRunner _coroutineRunner;
		[Inject]
		private IAPModel _iapModel;
		[Inject]
		public CommandFactory CommandFactory;
		[Inject]
		private IFacebookManager _facebookManager;

		/// <summary>
		/// True from the start of a purchase until it is processed, consumed or fails.
		/// </summary>
		public bool IsStorePurchasing { get; private set; }
		public Signal<ConfiguredProduct[]> productsLoadedSignal = new Signal<ConfiguredProduct[]>();
		public Signal ProductConsumedSignal = new Signal();
		public Signal<string> ProductStorePurchaseSuccess = new Signal<string>();
		public Signal ProductStorePurchaseFailed = new Signal();

		private IStoreController _storeController = null;
		private IExtensionProvider _extensions;
		private bool _initialized;
		/// <summary>
		/// Set right after UnityPurchasing.Initialize is called, so the store and the pending cache
		/// are set up only once, even if initialization later reports failure.
		/// </summary>
		private bool _setupOnce = false;
		private PendingPurchaseCache _pendingPurchaseCache = null;

		public bool StoreAvailable
		{
			get { return _initialized && _iapModel.IsSetup; }
		}

		public void Initialize()
		{
			if (_setupOnce == true)
				return;

			_pendingPurchaseCache = PendingPurchaseCache.LoadOrCreate();
			_iapModel.Initialize();
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			var google = builder.Configure<IGooglePlayConfiguration>();
			google.SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

			// Every configured product is registered as a consumable, and each purchase then stays
			// pending until ConsumeProduct confirms it.
			foreach (var sku in _iapModel.StoreIds())
			{
				builder.AddProduct(sku, ProductType.Consumable);
			}

			UnityPurchasing.Initialize(this, builder);
			_setupOnce = true;
		}

		#region IStoreListener

		public void OnInitialized(IStoreController ctrl, IExtensionProvider ext)
		{
			_storeController = ctrl;
			_extensions = ext;

			// IAPModel matches the store products before _initialized is set and before the
			// available list is dispatched, so listeners receive products that already carry
			// prices.
			_iapModel.OnInitialized(_storeController.products.all);

			_initialized = true;

			ProductsLoaded();
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogWarning("[IAP] Initialize not finished error: " + error);
		}

		#endregion IStoreListener

		public void ProductsLoaded()
		{
			productsLoadedSignal.Dispatch(_iapModel.AvailableStoreProducts);
		}

		/// <summary>
		/// Only the success and failure signals lose their listeners; the loaded and consumed
		/// signals keep theirs.
		/// </summary>
		public void Reset()
		{
			ProductStorePurchaseSuccess.RemoveAllListeners();
			ProductStorePurchaseFailed.RemoveAllListeners();
		}

		public void PurchaseProduct(string productId)
		{
			PurchaseProductEnumerator(productId, null);
		}

		public void PurchasePurchaseableProduct(PurchasableModel purchasable)
		{
			PurchaseProductEnumerator(purchasable.StorePackageIdentifier, purchasable);
		}

		#region Purchase

		/// <summary>
		/// Caches the purchase before starting it, so its package number and rewards are at hand
		/// when the store calls back; a null purchasable caches nothing. OnInitialized must have
		/// run first, because _storeController is null until then.
		/// </summary>
		public void PurchaseProductEnumerator(string productId, PurchasableModel purchasable)
		{
			IsStorePurchasing = true;
			_pendingPurchaseCache.AddAndSave(productId, purchasable);
			_storeController.InitiatePurchase(productId);
		}

		public static string Base64Encode(string plainText)
		{
			var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(plainTextBytes);
		}

		public void ProcessFacebookPurchase(Transaction transaction, PurchasableModel purchasable)
		{
			ProductStorePurchaseSuccess.Dispatch(transaction.productId);
			ConfirmFacebookPurchaseAsyncCommand confirmFacebookPurchaseAsyncCommand = CommandFactory.Get<ConfirmFacebookPurchaseAsyncCommand>(); 
			confirmFacebookPurchaseAsyncCommand.ConfirmPurchase(transaction, purchasable);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			UnityEngine.Purchasing.Product product = e.purchasedProduct;
			// The Unity receipt is JSON whose Payload is itself a JSON object holding the Google
			// purchase json and its signature.
			Receipt receipt = JsonConvert.DeserializeObject<Receipt>(product.receipt);
			Transaction transaction = new Transaction()
			{
				transactionId = product.transactionID,
				productId = product.definition.id,
				receiptInBase64 = receipt.Payload
			};

			WooDebug.Log("[IAP] Processing Transaction: " + product.transactionID);
			WooDebug.Log("[IAP] Receipt: " + product.receipt);

			ProductStorePurchaseSuccess.Dispatch(transaction.productId);

			var pendingPurchase = _pendingPurchaseCache.Get(transaction.productId);

			var googlePayload = JsonConvert.DeserializeObject<GooglePayload>(receipt.Payload);
			// Removes backslash runs, unescapes quotes and drops the quotes around embedded
			// objects, so the purchase json is sent as plain JSON rather than an escaped string.
			transaction.receiptInBase64 =
				googlePayload.json.Replace("\\\\\\", string.Empty).Replace("\\\"", "\"").Replace("\"{", "{").Replace("}\"", "}");
			transaction.signature = googlePayload.signature;
			ConfirmAndroidPurchaseAsyncCommand confirmAndroidReceiptAsyncCommand = CommandFactory.Get<ConfirmAndroidPurchaseAsyncCommand>();
			confirmAndroidReceiptAsyncCommand.ConfirmPurchase(transaction, pendingPurchase);
			IsStorePurchasing = false;			
			// Pending keeps the transaction open with the store. ConsumeProduct confirms it later
			// and removes the cache entry.
			return PurchaseProcessingResult.Pending;
		}

		public void ConsumeProduct(string productId)
		{
			// Looks the product up by store-specific id, so productId must be the store
			// identifier, which is also the key used in the pending cache.
			UnityEngine.Purchasing.Product product = _storeController.products.WithStoreSpecificID(productId);
			_storeController.ConfirmPendingPurchase(product);
			_pendingPurchaseCache.RemoveAndSave(productId);
			ProductConsumedSignal.Dispatch();
			IsStorePurchasing = false;
		}

		public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason reason)
		{
			OnPurchaseFailed(product.definition.id);
		}

		public void OnPurchaseFailed(string productId)
		{
			WooDebug.Log("[IAP] purchase failed " + productId);
			_pendingPurchaseCache.RemoveAndSave(productId);
			ProductStorePurchaseFailed.Dispatch();
			IsStorePurchasing = false;
		}
		#endregion Purchase

		private void HandleRestart()
		{
			_iapModel.IsRestarting = true;
		}

		private string ParseOrderid(Transaction transaction)
		{
			string orderid = transaction.transactionId ?? transaction.productId;
			const string paypal_storeid = "GPA.";
			if(orderid.StartsWith(paypal_storeid))
			{
				orderid = orderid.Substring(paypal_storeid.Length);
			}
			return orderid;
		}
	}

	public class Receipt
	{
		public string Store;
		public string TransactionID;
		public string Payload;
	}

	public class GooglePayload
	{
		public string json;
		public string signature;
	}
}
