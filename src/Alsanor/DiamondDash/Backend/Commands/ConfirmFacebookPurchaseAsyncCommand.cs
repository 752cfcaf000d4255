/*
 * Confirms a Facebook payment by transaction ID, retrying while the backend answers without a
 * transaction ID. A request error ends the coroutine with no tracking and no consumption. A
 * response carrying a transaction ID tracks success, consumes the product and runs a
 * GameSetupUpdateCommand. Running out of retries tracks a failure and stops before consuming.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Utils;
using System.Collections.Generic;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Promotions;

namespace Alsanor.DiamondDash.Backend.Commands
{
    public class ConfirmFacebookPurchaseAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        IAPController _iapController;

        [Inject]
        IAPModel _iapModel;

        [Inject]
        IMainPlayer _mainPlayer;

        [Inject]
        CommandFactory _commandFactory;

        [Inject]
        IBackend _backend;

        [Inject]
        PaymentTrackingCalls _paymentTrackingCalls;

        [Inject]
        IRegularEventsModel _regularEventsModel;

        [Inject]
        IOfferManager _offerManager;

        [Inject]
        IPromotionManager _promotionManager;

        /// <summary>
        /// Number of retries after the first empty answer, so up to four requests in all.
        /// </summary>
        private const int MAX_RETRIES = 3;

        public Coroutine ConfirmPurchase(Transaction transaction, PurchasableModel purchasable)
        {
            return StartCoroutine(ConfirmPurchaseEnumerator(transaction, purchasable));
        }

        IEnumerator ConfirmPurchaseEnumerator(Transaction transaction, PurchasableModel purchasable)
        {
            _paymentTrackingCalls.TrackValidating();

            var retries = 0;

            while (true)
            {
                var purchaseCall = new FacebookConfirmPurchaseCall(transaction.transactionId);

                yield return _backend.Request(purchaseCall);

                if (purchaseCall.IsError)
                {
                    yield break;
                }

                var response = purchaseCall.ParseResponse();

                if (string.IsNullOrEmpty(response.TransactionId))
                {
                    // The post-increment compares before counting. Empty answers wait 1, 2 and 3
                    // seconds, and the fourth empty answer, with retries already at 3, fails the
                    // check and tracks a validation failure.
                    if (retries++ < MAX_RETRIES)
                    {
                        Debug.Log("retry");

                        // The delay grows linearly with the attempt count, 6 seconds in total
                        // before the last request.
                        yield return new WaitForSeconds(1 * retries);
                        continue;
                    }

                    _paymentTrackingCalls.TrackValidationFailed();
                    yield break;
                }

                _paymentTrackingCalls.TrackValidationSuccess();
                break;
            }

            // Reached only through the break after a successful validation.
            Debug.Log("[IAP] consuming: " + transaction.productId);
            _iapController.ConsumeProduct(transaction.productId);

            yield return CommandFactory.Get<GameSetupUpdateCommand>().Run(TimeoutBehaviourType.KeepInQueue);
        }
    }
}
