/*
 * Verifies an Android purchase with the backend, records tracking events and then consumes the
 * product. ConfirmPurchase starts a coroutine that finds the configured product for the store
 * product ID and packs the base64 receipt and signature into a receipt. It then builds an
 * AndroidPaymentCall, adding the pending purchase's rewards and package number only for offer
 * products. A request error is logged and ends the coroutine, so the product is not consumed and
 * no setup update runs. Any parsed status, Rejected included, leads to consuming the product and
 * then running a GameSetupUpdateCommand with KeepInQueue.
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
    public class ConfirmAndroidPurchaseAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        IAPController _iapController;

        [Inject]
        IAPModel _iapModel;

        [Inject]
        IMainPlayer _mainPlayer;

        [Inject]
        IBackend _backend;

        [Inject]
        AppVersionService _versionService;

        [Inject]
        CommandFactory _commandFactory;

        [Inject]
        IRegularEventsModel _regularEventsModel;

        [Inject]
        PaymentTrackingCalls _paymentTrackingCalls;

        [Inject]
        IOfferManager _offerManager;

        [Inject]
        IPromotionManager _promotionManager;

        [Inject]
        IAdjustService _adjustService;

        public bool Successful { get; private set; }

        /// <summary>
        /// Passes a null pending purchase, so this overload always builds the plain payment call,
        /// even for offer products.
        /// </summary>
        public Coroutine ConfirmPurchase(Transaction transaction)
        {
            return StartCoroutine(ConfirmPurchaseEnumerator(transaction, null));
        }
        
        public Coroutine ConfirmPurchase(Transaction transaction, PendingPurchase purchasable)
        {
            return StartCoroutine(ConfirmPurchaseEnumerator(transaction, purchasable));
        }

        IEnumerator ConfirmPurchaseEnumerator(Transaction transaction, PendingPurchase purchasable)
        {
            _paymentTrackingCalls.TrackValidating();

            var product = _iapModel.GetConfiguredProductFromStoreProductId(transaction.productId);

            var googlePurchaseReceipt = new AndroidPaymentCall.Receipt
            {
                SignedData = transaction.receiptInBase64,
                Signature = transaction.signature
            };
            
            AndroidPaymentCall call;
            // Both conditions are needed. An offer product without a pending purchase falls
            // through to the plain call instead of reading Rewards from null.
            if (purchasable != null && product.Type == ConfiguredProduct.ProductType.Offer)
            {
                WooDebug.Log("[IAP] Offer payment verification: " + transaction.productId);
                call = new AndroidPaymentCall(
                    product.StoreProduct.priceText,
                    _versionService.CurrentVersionAsString,
                    product.StoreProduct.currencyCode,
                    googlePurchaseReceipt,
                    _backend.GetUserId(),
                    purchasable.Rewards,
                    purchasable.PackageNumber
                    );
            }
            else
            {
                WooDebug.Log("[IAP] Gold/Coins payment verification: " + product.Id);

                call = new AndroidPaymentCall(
                    product.StoreProduct.priceText,
                    _versionService.CurrentVersionAsString,
                    product.StoreProduct.currencyCode,
                    googlePurchaseReceipt,
                    _backend.GetUserId()
                );
            }

            WooDebug.Log("[IAP] confirm start: " + transaction.productId);
            yield return _backend.Request(call);
            WooDebug.Log("[IAP] confirm continue: " + call.Response);

            if (call.IsError)
            {
                WooDebug.LogWarning("[IAP] Confirm payment error: " + call.Response.ResponseCode + "; "
                    + call.Response.ErrorDescription + ";");
                yield break;
            }

            var response = call.ParseResponse();

            WooDebug.Log("[IAP] status: " + response.Status);

            // Rejected and Accepted each trigger their own tracking. Any other status tracks
            // neither but still reaches consumption below.
            if (response.Status == AndroidPaymentCall.Status.Rejected)
            {
                _paymentTrackingCalls.TrackValidationFailed();
            }

            if (response.Status == AndroidPaymentCall.Status.Accepted)
            {
                _paymentTrackingCalls.TrackValidationSuccess();
                // Purchase revenue is reported only for accepted receipts, using the store's price
                // amount and currency code.
                _adjustService.TrackPurchase(product.StoreProduct.priceAmount, product.StoreProduct.currencyCode);
            }
            
            Debug.Log("[IAP] consuming: " + transaction.productId);
            // Runs after both status checks for every parsed status, so the store purchase is
            // consumed even when the backend rejected it.
            _iapController.ConsumeProduct(transaction.productId);
            
            // Yields until the game setup update finishes, with KeepInQueue as its timeout
            // behaviour.
            yield return CommandFactory.Get<GameSetupUpdateCommand>().Run(TimeoutBehaviourType.KeepInQueue);
        }
    }
}
