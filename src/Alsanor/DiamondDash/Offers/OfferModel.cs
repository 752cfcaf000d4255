/*
 * Models a level-up purchase offer built from a backend response and priced from the configured
 * store product. InitializeForMobile copies the response fields, records the player's level and
 * calls UpdatePricesAndTexts, which sets Price from the store and derives RealPrice from the
 * discount. The injected player and IAP services are not serialized, so an offer loaded from JSON
 * must be injected before it is priced or checked for availability. Only properties marked
 * JsonProperty persist.
 */
using System;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Payment;

namespace Alsanor.DiamondDash.Offers
{
	[JsonObject(MemberSerialization.OptIn)]
	public class OfferModel : PurchasableModel
	{
		[Inject]
		private IMainPlayer _mainPlayer;
		[Inject]
		private IImageCacheService _imageCacheService;

		public OfferModel() {}

		/// <summary>
		/// Mobile offers take their price from the store. The other branch of UpdatePricesAndTexts
		/// derives Discount from the stored prices instead.
		/// </summary>
		private enum PlatformOrigin
		{
			Mobile,
			WebGL
		}

		[JsonProperty]
		private PlatformOrigin Origin { get; set; }
		[JsonProperty]
		public string OfferType { get; private set; }
		[JsonProperty]
		public MissionEoRCall.RewardsDelta RewardsDelta { get; private set; }
		[JsonProperty]
		public string RewardsPayload { get; private set; }
		[JsonProperty]
		public string FullStorePackageIdentifier { get; private set; }
		[JsonProperty]
		public int PackageNumber { get; private set; }
		[JsonProperty]
		public int PlayerLevel { get; private set; }
		[JsonProperty]
		public double Discount { get; private set; }
		[JsonProperty]
		public double Price { get; private set; }
		[JsonProperty]
		public double RealPrice { get; private set; }

		public override PurchaseType Type
		{
			get
			{
				return PurchaseType.LevelUpOffer;
			}
		}
		public override string BuyIdentifier
		{
			get
			{
				// For example, PackageNumber 3 gives "leveloffer_3".
				return "leveloffer_" + PackageNumber;
			}
		}
		
		public void InitializeForMobile(GenerateOfferMobileCall.GenerateOfferResponse responseItem)
		{
			Origin = PlatformOrigin.Mobile;

			OfferType = "level_offer";
			RewardsDelta = responseItem.RewardsDelta;
			FullStorePackageIdentifier = responseItem.StorePackageId;
			// A missing package number or discount becomes 0. A discount of 0 makes RealPrice
			// equal Price.
			PackageNumber = responseItem.PackageNumber ?? 0;
			Discount = responseItem.Discount ?? 0;
			// Records the level at creation time, and IsAvailable checks this value rather than
			// the current level.
			PlayerLevel = _mainPlayer.Level;
			RewardsPayload = JsonConvert.SerializeObject(responseItem.RewardsDelta);

			UpdatePricesAndTexts();
		}
		
		public bool UpdatePricesAndTexts()
		{
			if (Origin == PlatformOrigin.Mobile)
			{
				// The lookup uses StorePackageIdentifier, which is the last dot-separated segment
				// of the full identifier.
				if (!String.IsNullOrEmpty(FullStorePackageIdentifier) &&
				    InAppPurchaseController.StoreAvailable)
				{
					var configuredProduct = InAppModel.GetConfiguredProduct(StorePackageIdentifier);
					if (configuredProduct != null && configuredProduct.StoreProduct != null)
					{
						// Compares against the previous Price before it is overwritten, with a
						// 0.01 tolerance.
						var priceDifferent = Math.Abs(configuredProduct.StoreProduct.priceAmount - Price) > 0.01;

						var discount = Discount / 100.0;

						Price = configuredProduct.StoreProduct.priceAmount;
						// With a Discount of 25 and a store price of 4.99, discount is 0.25 and
						// RealPrice is 4.99 / 0.75 ≈ 6.65.
						RealPrice = Price / (1.0 - discount);

						// True tells OfferManager to save the changed price. The result is false
						// when the store or the product is unavailable.
						return priceDifferent;
					}
				}
			}
			else
			{
				// With Price 6 and RealPrice 8 this gives (1 − 0.75) × 100 = 25. A RealPrice of 0
				// gives a Discount of 0.
				Discount = RealPrice > 0.0 ? (1.0 - Price / RealPrice) * 100.0 : 0.0;
			}

			return false;
		}

		#region PurchasableModel
		
		public override MissionEoRCall.RewardsDelta GetRewards()
		{
			return RewardsDelta;
		}

		public override string GetFullStorePackageIdentifier()
		{
			return FullStorePackageIdentifier;
		}

		public override int GetPackageNumber()
		{
			return PackageNumber;
		}

		public override double GetPrice()
		{
			return Price;
		}

		public override double GetRealPrice()
		{
			return RealPrice;
		}

		public override bool IsAvailable()
		{
			if (PlayerLevel < 9)
			{
				return false;
			}
				
			if (!InAppPurchaseController.StoreAvailable)
			{
				return false;
			}

			// The configured-product check applies only to mobile offers in production. Elsewhere
			// the level and store checks alone decide availability.
			if (SbsEnvironment.Env == SbsEnvironment.Type.PRODUCTION && Origin == PlatformOrigin.Mobile)
			{
				if (String.IsNullOrEmpty(FullStorePackageIdentifier) || InAppModel.GetConfiguredProduct(StorePackageIdentifier) == null)
				{
					return false;
				}
			}

			return true;
		}

		#endregion
	}
}
