/*
 * Describes one backend promotion as a purchasable package: identifiers, time window, targeting
 * filter, reward package, images and localized texts, copied from the backend response and
 * persisted through the properties marked for JSON. IsAvailable combines purchase state, store
 * readiness in production, the filter's level and buyer rules, the time window and the image cache
 * into one answer. Purchase and activation state live in PlayerPrefs keyed by BuyIdentifier, so a
 * fresh model built for the same promotion and package sees them too. The nested Filter,
 * PromotionImage and PromotionPackage classes turn raw response parts into typed values, with
 * defaults for missing ones.
 */
namespace Alsanor.DiamondDash.Promotions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Backend.Calls;
    using CoreGame.MainMenu.Sales;
    using Foundation;
    using Foundation.Injection;
    using Foundation.Signals;
    using MainPlayer;
    using Newtonsoft.Json;
    using Offers;
    using Services.ImageCache;
    using Services.Payment;
    using UnityEngine;
    using Utils;
	using Backend;

    [JsonObject(MemberSerialization.OptIn)]
    public class PromotionModel : PurchasableModel
    {
        [Inject]
        private IMainPlayer _mainPlayer;

        [Inject]
        private IImageCacheService _imageCacheService;

        [Inject]
        private IPromotionManager _promotionManager;

        [JsonProperty]
        public string Identifier { get; private set; }

        [JsonProperty]
        public string PackageId { get; private set; }

        [JsonProperty]
        public DateTime StartAtUtc { get; private set; }

        [JsonProperty]
        public DateTime EndsAtUtc { get; private set; }

        [JsonProperty]
        public long RemainingTimeInSeconds { get; private set; }

        [JsonProperty]
        public Filter Filters { get; private set; }

        [JsonProperty]
        public PromotionPackage Package { get; private set; }

        [JsonProperty]
        public List<PromotionImage> Images { get; private set; }

        [JsonProperty]
        public int PackageNumber { get; private set; }

        [JsonProperty]
        public Dictionary<string, Dictionary<string, string>> LocalizedTextsDictionary { get; private set; }

        /// <summary>
        /// Key for purchase and activation state; for example, Identifier "spring" and PackageId
        /// "first" give "promo_spring_first".
        /// </summary>
        public override string BuyIdentifier { get { return string.Format("promo_{0}_{1}", Identifier, PackageId); } }

        public override PurchaseType Type { get { return PurchaseType.Promotion; } }

        public bool IsFirstPackage { get { return PackageId == "first"; } }

        /// <summary>
        /// Only one promotion can be active at a time, because a single PlayerPrefs entry holds the
        /// active BuyIdentifier.
        /// </summary>
        public bool IsActive { get { return PlayerPrefs.HasKey("activePromo") && PlayerPrefs.GetString("activePromo") == BuyIdentifier; } }

        /// <summary>
        /// Any stored value under BuyIdentifier counts as bought; BoughtPromotion writes 1.
        /// </summary>
        public bool IsBought { get { return PlayerPrefs.HasKey(BuyIdentifier); } }

        /// <summary>
        /// Both bounds are exclusive. A missing end date becomes DateTime.MinValue, which keeps
        /// this false.
        /// </summary>
        public bool IsInTimeRange { get { return DateTime.UtcNow > StartAtUtc && DateTime.UtcNow < EndsAtUtc; } }

        /// <summary>
        /// Clamped to zero outside the window, so callers never get a negative span.
        /// </summary>
        public TimeSpan TimeLeft { get { return IsInTimeRange ? EndsAtUtc - DateTime.UtcNow : TimeSpan.Zero; } }

        /// <summary>
        /// Package.Discount is a fraction, so 0.25 becomes 25.
        /// </summary>
        public double Discount { get { return Package.Discount * 100; } }

        public PromoTrigger TriggerType { get { return Filters.TriggerIdentifier; } }

        public PromotionModel()
        {
        }

        public PromotionModel(PromotionsCall.PromotionResponse responseItem) : this()
        {
            Identifier = responseItem.Identifier;
            PackageId = responseItem.PackageId;
            // A missing date defaults to DateTime.MinValue, a missing remaining time to 0, and a
            // missing package number to Int32.MinValue.
            StartAtUtc = responseItem.StartsAtDateTime.HasValue ? responseItem.StartsAtDateTime.Value.ToUniversalTime() : DateTime.MinValue;
            EndsAtUtc = responseItem.EndsAtDateTime.HasValue ? responseItem.EndsAtDateTime.Value.ToUniversalTime() : DateTime.MinValue;
            RemainingTimeInSeconds = responseItem.RemainingTimeInSeconds.HasValue ? responseItem.RemainingTimeInSeconds.Value : 0;
            PackageNumber = responseItem.PackageNumber.HasValue ? responseItem.PackageNumber.Value : Int32.MinValue;

            Images = new List<PromotionImage>();

            foreach (var imgObj in responseItem.ImagesDictionary)
            {
                // Each image key becomes the image Id and also part of the cache prefix; for
                // example, key "bg" gives prefix "promobg".
                Images.Add(new PromotionImage(imgObj.Key, imgObj.Value, "promo" + imgObj.Key));
            }

            Filters = new Filter(responseItem.Filter);
            Package = new PromotionPackage(responseItem.Package);
            LocalizedTextsDictionary = responseItem.TextKeysDictionary;
        }

        public void ActivatePromotion()
        {
            // Overwrites any previously active promotion and saves PlayerPrefs at once, then
            // notifies the manager's listeners through the injected manager.
            PlayerPrefs.SetString("activePromo", BuyIdentifier);
            PlayerPrefs.Save();

            _promotionManager.PromotionUpdated.Dispatch(this);
        }

        public void BoughtPromotion()
        {
            PlayerPrefs.SetInt(BuyIdentifier, 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Checks stop at the first failure. The store checks apply only in the production
        /// environment.
        /// </summary>
        public override bool IsAvailable()
        {
            if (IsBought)
            {
                return false;
            }

            if(SbsEnvironment.Env == SbsEnvironment.Type.PRODUCTION)
            {
                if (InAppPurchaseController.StoreAvailable == false)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(StorePackageIdentifier) || InAppModel.GetConfiguredProduct(StorePackageIdentifier) == null)
                {
                    return false;
                }
            }

            // Level bounds are inclusive: with min 10 and max 20, levels 10 and 20 pass and 21
            // fails. Without a level requirement, both checks are skipped.
            if (Filters.HasLevelRequirement && Filters.MinLevelRequirement > _mainPlayer.Level)
            {
                return false;
            }

            if (Filters.HasLevelRequirement && Filters.MaxLevelRequirement < _mainPlayer.Level)
            {
                return false;
            }

            if (AreBuyerRequirementsMet() == false)
            {
                return false;
            }

            if (IsInTimeRange == false)
            {
                return false;
            }
            // Every image must already be in the local cache, so the promotion stays unavailable
            // until all its images have been fetched.
            foreach (PromotionImage image in Images)
            {
                if (_imageCacheService.HasSprite(image.HashKey) == false)
                {
                    return false;
                }
            }

            return true;
        }

        public bool AreBuyerRequirementsMet()
        {
            // Passes when no buyer is required or the player is paying. It fails only for a
            // non-paying player when a buyer is required.
            var isPayingUser = _mainPlayer.IsPayingUser;

            if (Filters.MustBeABuyer && isPayingUser)
            {
                return true;
            }
            else if (!Filters.MustBeABuyer)
            {
                return true;
            }
            return false;
        }

        public Sprite GetSpriteByKey(string id)
        {
            // Returns null when the key has no image or its sprite is not cached yet.
            string hashKey = GetImageHashKeyByKey(id);
            if (!string.IsNullOrEmpty(hashKey) && _imageCacheService.HasSprite(hashKey))
            {
                return _imageCacheService.GetSprite(hashKey);
            }

            return null;
        }

        public string GetImageHashKeyByKey(string id)
        {
            PromotionImage image = GetImageByKey(id);
            if (image != null)
            {
                return image.HashKey;
            }

            return null;
        }

        public PromotionImage GetImageByKey(string id)
        {
            // Returns the first image with a matching Id, or null if there is none.
            return Images.FirstOrDefault(image => image.Id == id);
        }

        public string GetLocalizedTextByKey(string key)
        {
            string currentLanguage = LocalizationService.GetCurrentLanguage().ToString();

            // An unknown key returns null. A known key falls back to the "en" text when the
            // current language has none; if "en" is also absent, the dictionary indexer throws
            // KeyNotFoundException.
            if (LocalizedTextsDictionary.ContainsKey(key))
            {
                return LocalizedTextsDictionary[key].ContainsKey(currentLanguage) ? LocalizedTextsDictionary[key][currentLanguage] : LocalizedTextsDictionary[key]["en"];
            }

            return null;
        }

        public override MissionEoRCall.RewardsDelta GetRewards()
        {
            return Package.RewardsDelta;
        }

        public override string GetFullStorePackageIdentifier()
        {
            return Package.PricePointIdentifier;
        }

        public override int GetPackageNumber()
        {
            return PackageNumber;
        }

        public override double GetPrice()
        {
            // Uses the store's product price first. It falls back to the backend price when the
            // product or its store data is missing, and returns 0 when there is no store
            // identifier.
            if (!string.IsNullOrEmpty(StorePackageIdentifier))
            {
                ConfiguredProduct product = InAppModel.GetConfiguredProduct(StorePackageIdentifier);
                if (product != null && product.StoreProduct != null)
                {
                    return product.StoreProduct.priceAmount;
                }

                return Package.Price;
            }

            return 0;
        }

        public override double GetRealPrice()
        {
            // Undoes the discount to get the pre-sale price: a price of 7.5 with Discount 0.25
            // gives 7.5 / 0.75 = 10.
            return GetPrice() / (1d - Package.Discount);
        }

        public class Filter
        {
            [JsonProperty]
            public string ClientIdentifier { get; private set; }

            [JsonProperty]
            public PromoTrigger TriggerIdentifier { get; private set; }

            [JsonProperty]
            public DateTime? ChurnedDateTimeUtc { get; private set; }

            [JsonProperty]
            public int MinLevelRequirement { get; private set; }

            [JsonProperty]
            public int MaxLevelRequirement { get; private set; }

            [JsonProperty]
            public bool HasLevelRequirement { get; private set; }

            [JsonProperty]
            public bool MustBeABuyer { get; private set; }

            public Filter()
            {
            }

            public Filter(PromotionsCall.PromotionFilter filter)
            {
                ClientIdentifier = filter.ClientIdentifier;
                // A missing churn date is stored as DateTime.MinValue, not null.
                ChurnedDateTimeUtc = filter.ChurnedDateTime.HasValue ? filter.ChurnedDateTime.Value.ToUniversalTime() : DateTime.MinValue;
                // Without level requirements, both bounds stay 0 and HasLevelRequirement is false,
                // so IsAvailable ignores them.
                HasLevelRequirement = filter.LevelRequirements != null;
                MinLevelRequirement = filter.LevelRequirements != null ? filter.LevelRequirements.MinLevel : 0;
                MaxLevelRequirement = filter.LevelRequirements != null ? filter.LevelRequirements.MaxLevel : 0;
                // Unrecognized or missing trigger names map to None.
                switch (filter.TriggerIdentifier)
                {
                    case "after_level_up":
                        TriggerIdentifier = PromoTrigger.AfterLevelUp;
                        break;
                    case "after_login":
                        TriggerIdentifier = PromoTrigger.AfterLogin;
                        break;
                    case "after_one_round":
                        TriggerIdentifier = PromoTrigger.AfterOneRound;
                        break;
                    default:
                        TriggerIdentifier = PromoTrigger.None;
                        break;
                }
                // Only the exact lowercase string "true" requires a buyer.
                MustBeABuyer = !string.IsNullOrEmpty(filter.Buyer) && filter.Buyer == "true";
            }
        }

        public class PromotionImage
        {
            [JsonProperty]
            public string Id { get; private set; }

            [JsonProperty]
            public string HashKey { get; private set; }

            [JsonProperty]
            public string Url { get; private set; }

            public PromotionImage(string id, string url, string prefix = null)
            {
                Id = id;
                Url = url;
                // The cache key is the URL's hash code as eight uppercase hex digits, prefixed
                // with the prefix and "_" when one is given. The promotion passes a prefix that
                // includes the image key, so the same URL under two keys gets two cache entries.
                HashKey = url.GetHashCode().ToString("X8");

                if (!string.IsNullOrEmpty(prefix))
                {
                    HashKey = prefix + "_" + HashKey;
                }
            }
        }

        public class PromotionPackage
        {
            [JsonProperty]
            public MissionEoRCall.RewardsDelta RewardsDelta { get; private set; }

            [JsonProperty]
            public float Price { get; private set; }

            [JsonProperty]
            public string PricePointIdentifier { get; private set; }

            [JsonProperty]
            public double Discount { get; private set; }

            public PromotionPackage()
            {
            }

            public PromotionPackage(PromotionsCall.PromotionPackage package)
            {
                RewardsDelta = package.RewardsDelta;
                PricePointIdentifier = package.PricePointIdentifier;
                // A missing price or discount defaults to 0.
                Price = package.Price.HasValue ? package.Price.Value : 0;
                Discount = package.Discount.HasValue ? package.Discount.Value : 0;
            }
        }
    }
}
