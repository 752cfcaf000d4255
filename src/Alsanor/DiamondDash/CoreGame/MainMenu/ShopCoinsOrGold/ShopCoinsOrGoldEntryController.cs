/*
 * Drives one entry in the coins or gold shop. Configure looks up the configured product for the
 * package's purchase id and fills the price, amount, discount highlight and best-buy marker. The
 * buy button then tracks the press and starts a purchase for that product. Configure must run
 * before the button is pressed, because the click handler uses the product it stores.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold
{
	using Models;
	using Commands.IAP;
	using DiamondDash.Services.Payment;
	using Foundation.Commands;
	using Foundation.Injection;
	using Foundation.Utils;
	using TrackingCalls;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public class ShopCoinsOrGoldEntryController : MonoBehaviour
	{
		[Inject]
		private CommandFactory _commandFactory;

		[Inject]
		private IAPModel _iapModel;

		[Inject]
		private IAPController _iapController;

		[Inject]
		private PaymentTrackingCalls _paymentTrackingCalls;

		[SerializeField]
		private Image _decorationImage;

		[SerializeField]
		private TextMeshProUGUI _priceText;

		[SerializeField]
		private TextMeshProUGUI _amountText;

		[SerializeField]
		private TextMeshProUGUI _highlightText;

		[SerializeField]
		private GameObject _extraHighlightGameObject;

		[SerializeField]
		private Button _buyPackageButton;

		private StorePackageModel _storePackageModel;

		private ConfiguredProduct _product;


		public void Configure(StorePackageModel storePackageModel)
		{
			_storePackageModel = storePackageModel;
			_product = _iapModel.GetConfiguredProduct(_storePackageModel.PurchaseId);
			_decorationImage.sprite = _storePackageModel.DecorationSprite;

			// Without a store product the price label keeps whatever text the prefab holds.
			if (_product.StoreProduct != null)
			{
				_priceText.text = _product.StoreProduct.priceText;
			}

			_amountText.text = L.FormatNumber(_product.Quantity);
			// A nonzero discount shows the localized free-gold label with the percentage on a
			// second line, so 20 shows the label, a line break and "20%". A discount of zero
			// leaves the highlight empty.
			_highlightText.text = _product.Discount != 0 ? L.Format("textInAppPurchaseFreeGold") +
				"\n" + L.FormatNumber(_product.Discount) + "%" : string.Empty;

			// The extra highlight is visible only for products flagged as best buy.
			_extraHighlightGameObject.SetActive(_product.BestBuy);

			_buyPackageButton.onClick.AddListener(OnBuyPackageButtonClicked);
		}

		private void OnBuyPackageButtonClicked()
		{
			_paymentTrackingCalls.TrackBuyPressed();

			var iapPurchaseAsyncCommand = _commandFactory.Get<PerformIapPurchaseAsyncCommand>();
			// The purchase uses the product's StoreProductId, not the package's PurchaseId.
			iapPurchaseAsyncCommand.ExecuteAsync(_product.StoreProductId);
		}

		/// <summary>
		/// Calls to this method are compiled only when the CHEAT_MODE symbol is defined.
		/// </summary>
		[System.Diagnostics.Conditional("CHEAT_MODE")]
		public void ConsumeProductDebug()
		{
			_iapController.ConsumeProduct(_product.StoreProductId);
		}
	}
}
