/*
 * Serves as the base for store-purchasable items. Subclasses supply the price, rewards and
 * identifiers, and this class derives the store product key and the display price strings from
 * them through the injected IAP model.
 */
using System.Linq;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Payment;
using UnityStandardAssets.Utility;

namespace Alsanor.DiamondDash.Offers
{
	public abstract class PurchasableModel
	{
		public enum PurchaseType
		{
			Promotion,
			LevelUpOffer
		}

		[Inject]
		protected IAPController InAppPurchaseController;
		[Inject]
		protected IAPModel InAppModel;

		public abstract PurchaseType Type { get; }
		public abstract string BuyIdentifier { get; }
		public virtual string StorePackageIdentifier
		{
			get
			{
				// For example, "a.b.pack5" gives "pack5", and an identifier with no dots is
				// returned whole.
				return GetFullStorePackageIdentifier().Split('.').LastOrDefault();
			}
		}

		public virtual string PriceWithCurrency
		{
			get
			{
				// Starts from the formatted numeric price. When a configured product with store
				// data exists, the store's price text replaces it.
				var storeAmount = L.FormatNumber(GetPrice());
				if (!string.IsNullOrEmpty(StorePackageIdentifier))
				{
					var confProduct = InAppModel.GetConfiguredProduct(StorePackageIdentifier);
					if (confProduct != null && confProduct.StoreProduct != null)
					{
						storeAmount = StringUtils.ComposePriceStringFromCurrencyString(
							confProduct.StoreProduct.priceText,
							confProduct.StoreProduct.priceText,
							true);
					}
				}
				return storeAmount;
			}
		}
		
		public virtual string RealPriceWithCurrency
		{
			get
			{
				// Combines the displayed price string with the numeric real price, so both amounts
				// are composed from the same currency text.
				return StringUtils.ComposePriceStringFromCurrencyString(
					PriceWithCurrency, 
					GetRealPrice());
			}
		}

		public abstract bool IsAvailable();
		public abstract MissionEoRCall.RewardsDelta GetRewards();
		public abstract string GetFullStorePackageIdentifier();
		public abstract int GetPackageNumber();
		public abstract double GetPrice();
		public abstract double GetRealPrice();
	}
}
