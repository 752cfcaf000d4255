/*
 * Handles a completed in-app purchase: it credits the bought resources to the player and then
 * shows a reward popup listing them. Coin and gold products credit a single resource type. Offer
 * products expand the purchasable's rewards and credit each one, then confirm the current
 * promotion or offer with its manager. Every credited amount is also collected into one
 * dictionary, which is passed to the sales reward popup together with a title and subheader.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Sales;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.Commands.IAP
{
    public class GrantIapItemCommand : BaseAsyncCommand
    {
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IRegularEventsModel _regularEventsModel;
        [Inject] private IPromotionManager _promotionManager;
        [Inject] private IOfferManager    _offerManager;
        
        public Coroutine ExecuteAsync(ConfiguredProduct product, PurchasableModel purchasable)
        {
            return StartCoroutine(Run(product, purchasable));
        }

        /// <summary>
        /// Run contains no yield statement, so it is an ordinary method and not an iterator: the
        /// switch, and with it every transaction and confirmation, runs as soon as Run is called.
        /// Only the popup enumerator it returns is deferred to whoever runs it.
        /// </summary>
        public IEnumerator Run(ConfiguredProduct product, PurchasableModel purchasable)
        {
            var title = string.Empty;
            var subHeader = string.Empty;
            var resourceDictionary = new Dictionary<RewardType, int>();
            
            switch (product.Type)
            {
                case ConfiguredProduct.ProductType.Coins:
                    // The player is credited before the popup data is built, so the reward is kept
                    // even if showing the popup fails later.
                    _mainPlayer.ExecuteTransaction(new UpdateResourcesAfterIapTransaction(RewardType.Coins, product.Quantity));
                    resourceDictionary.Add(RewardType.Coins, product.Quantity);

                    subHeader = RewardTypeLocalizer.GetSubheaderText(RewardType.Coins, product.Quantity);
                    title = L.Format("income_got");
                    break;
                case ConfiguredProduct.ProductType.Gold:
                    _mainPlayer.ExecuteTransaction(new UpdateResourcesAfterIapTransaction(RewardType.Gold, product.Quantity));
                    resourceDictionary.Add(RewardType.Gold, product.Quantity);

                    subHeader = RewardTypeLocalizer.GetSubheaderText(RewardType.Gold, product.Quantity);
                    title = L.Format("income_got");
                    break;
                case ConfiguredProduct.ProductType.Offer:
                    // Only the Offer case reads purchasable; the Coins and Gold cases ignore it,
                    // so it may be null for those products.
                    var salesRewards = new SalesRewards(purchasable.GetRewards(), _regularEventsModel);
                    foreach (var reward in salesRewards.Rewards)
                    {
                        _mainPlayer.ExecuteTransaction(new UpdateResourcesAfterIapTransaction(reward.Key, reward.Value));
                        // Dictionary.Add throws if the same RewardType comes up twice, which would
                        // stop the loop after earlier rewards were already credited. In this case
                        // title and subHeader stay empty strings.
                        resourceDictionary.Add(reward.Key, reward.Value);
                        
                        Debug.Log($"[IAP] Offer - Apply resource: {reward.Key} -> #{reward.Value }");
                    }

                    // Purchasables of Promotion type confirm the promotion manager's current
                    // promotion; every other type confirms the offer manager's current offer.
                    if (purchasable.Type == PurchasableModel.PurchaseType.Promotion)
                    {
                        _promotionManager.ConfirmPromotionPurchase(_promotionManager.CurrentPromotion);
                    }
                    else
                    {
                        _offerManager.ConfirmOffer(_offerManager.CurrentOffer);
                    }

                    break;
                default:
                    // Any other product type throws here, before a popup is requested.
                    throw new NotSupportedException("Undefined outcome for given ads reward: " + product.Type);
            }

            var loadRewardPopupCommand = CommandFactory.Get<ShowSalesRewardPopupAsyncCommand>();
            // The two trailing true arguments are passed straight through to the popup command.
            return loadRewardPopupCommand.Run(title, subHeader, resourceDictionary, true, true);
        }
    }
}
