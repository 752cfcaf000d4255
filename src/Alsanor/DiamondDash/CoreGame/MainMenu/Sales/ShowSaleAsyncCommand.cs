/*
 * Opens the sales modal for a promotion or for a level-up offer. Each Run overload records a
 * tracking event, loads the SalesRoot scene additively, builds a Configuration from the model,
 * configures the loaded root and waits for the modal to be shown. Promotions carry their own
 * sprite, localized texts and remaining time, so they get a countdown. Offers use fixed
 * localization keys and a zero span, so they show the sub header instead of a timer.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Sales
{
    public class ShowSaleAsyncCommand : BaseAsyncCommand
    {
        [Inject] private IRegularEventsModel _regularEvents;
        [Inject] private PaymentTrackingCalls _paymentTrackingCalls;

        public Coroutine ExecuteAsync(PromotionModel promotionModel)
        {
            return StartCoroutine(Run(promotionModel));
        }

        /// <summary>
        /// Tracking happens before the scene loads, so the open is recorded even if no root is
        /// produced.
        /// </summary>
        public IEnumerator Run(PromotionModel promotionModel)
        {
            _paymentTrackingCalls.TrackOpen(PaymentFlow.Sale);
            
            var command = CommandFactory.Get<LoadModalSceneCommand<SalesRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive);

            // The discount is floored before formatting, so 33.7 becomes 33. The configuration is
            // built before the root check and is discarded if no root was loaded.
            var configuration = new SalesRoot.Configuration
            {
                Type = SalesRoot.SalesType.Promotion,

                DecorationSprite = promotionModel.GetSpriteByKey("screen"),
                HeaderText = promotionModel.GetLocalizedTextByKey("title"),
                SubHeaderText = promotionModel.GetLocalizedTextByKey("headline"),
                EndTimeSpan = promotionModel.TimeLeft,

                Rewards = new SalesRewards(promotionModel.GetRewards(), _regularEvents),
                RealPriceText = L.Format("starterPack_total", promotionModel.RealPriceWithCurrency),
                DiscountText = L.Format("labelDiscountPercentage", (int) Math.Floor(promotionModel.Discount)),
                BuyButtonText = L.Format(promotionModel.PriceWithCurrency),
            };

            var salesRoot = command.LoadedSceneRoot;
            // When the scene produced no root, the command ends without configuring or showing
            // anything.
            if (salesRoot == null)
                yield break;

            salesRoot.Configure(configuration);
            yield return command.ShowModal();
        }

        public Coroutine ExecuteAsync(OfferModel offerModel)
        {
            return StartCoroutine(Run(offerModel));
        }

        /// <summary>
        /// Mirrors the promotion overload. TimeSpan.Zero leaves the sale without an end time, so a
        /// buy press never takes the ended-sale branch in SalesRoot.
        /// </summary>
        public IEnumerator Run(OfferModel offerModel)
        {
            _paymentTrackingCalls.TrackOpen(PaymentFlow.LevelUpOffer);
            
            var command = CommandFactory.Get<LoadModalSceneCommand<SalesRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive);

            var configuration = new SalesRoot.Configuration
            {
                Type = SalesRoot.SalesType.Offer,

                DecorationSprite = null,
                HeaderText = L.Format("titleRewardOffer"),
                SubHeaderText = L.Format("subtitleRewardOfferOnlyChance"),
                EndTimeSpan = TimeSpan.Zero,

                Rewards = new SalesRewards(offerModel.RewardsDelta, _regularEvents),
                RealPriceText = L.Format("labelRewardOfferInsteadOf", offerModel.RealPriceWithCurrency),
                DiscountText = L.Format("labelDiscountPercentage", (int) Math.Floor(offerModel.Discount)),
                BuyButtonText = L.Format(offerModel.PriceWithCurrency),
            };

            var salesRoot = command.LoadedSceneRoot;
            if (salesRoot == null)
                yield break;

            salesRoot.Configure(configuration);
            yield return command.ShowModal();
        }
    }
}
