/*
 * Verifies an iOS purchase with the backend, records tracking events and consumes the product
 * unless the backend reports an error. ConfirmPurchase starts a coroutine that looks up the
 * configured product and stops with a warning if none matches. It then builds either an offer
 * confirmation call, carrying the pending purchase's rewards and package number, or a plain one;
 * both share AppleConfirmBaseCall. After the request, the outcome comes from GetResponseStatus
 * rather than from IsError alone. The GameSetupUpdateCommand runs whatever that status is.
 */
using System;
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
using Alsanor.DiamondDash.Utils;
using System.Collections.Generic;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Promotions;

namespace Alsanor.DiamondDash.Backend.Commands
{
    public class ConfirmIosPurchaseAsyncCommand : BaseAsyncCommand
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

            // An unknown product ID ends the coroutine after only the validating event: no
            // request, no consumption and no setup update.
            if (product == null)
            {
                WooDebug.LogWarning("[IAP] Confirm", "unknown productId " + transaction.productId);
                yield break;
            }
            
            WooDebug.Log("[IAP][iOS] Confirming: " + product.Type + " purchase" );
            
            AppleConfirmBaseCall call = null;

            // The offer call is used only when a pending purchase exists and the product is
            // configured as an offer; the one-argument overload always gets the plain call.
            if (purchasable != null && product.Type == ConfiguredProduct.ProductType.Offer)
            {
                   
                // Both call types stamp the confirmation with the current UTC time and send the
                // price amount as a string.
                call = new AppleConfirmOfferPurchaseCall(
                    System.DateTime.UtcNow, // purchaseTimestamp
                    transaction.receiptInBase64, // receipt
                    product.Quantity,
                    product.StoreProduct.currencyCode, // currencyCode
                    _versionService.CurrentVersionAsString, // game version
                    product.StoreProduct.priceAmount.ToString(), // currencyAmount
                    transaction.productId, // ssProductId
                    transaction.transactionId, // transactionId
                    purchasable.Rewards,
                    purchasable.PackageNumber
                );  
            }
            else
            {
                call = new AppleConfirmPurchaseCall(
                    System.DateTime.UtcNow, // purchaseTimestamp
                    transaction.receiptInBase64, // receipt
                    product.Quantity,
                    product.StoreProduct.currencyCode, // currencyCode
                    _versionService.CurrentVersionAsString, // game version
                    product.StoreProduct.priceAmount.ToString(), // currencyAmount
                    transaction.productId, // ssProductId
                    transaction.transactionId // transactionId
                );
            }
            
            yield return _backend.Request(call);

            // An error is only logged here; the coroutine goes on and lets GetResponseStatus
            // classify the result.
            if (call.IsError)
            {
                WooDebug.LogWarning("[IAP] Confirm payment error: " + call.Response.ResponseCode +
                                 " error: " + call.Response.ErrorDescription);
            }

            var response = call.GetResponseStatus();

            WooDebug.Log("[IAP] Response: " + response);

            // Error and InvalidProduct both count as validation failures, but only Error blocks
            // consumption below.
            if (response == AppleConfirmBaseCall.ResponseStatus.Error ||
                response == AppleConfirmBaseCall.ResponseStatus.InvalidProduct)
            {
                _paymentTrackingCalls.TrackValidationFailed();
            }

            if (response == AppleConfirmBaseCall.ResponseStatus.Accepted)
            {
                _paymentTrackingCalls.TrackValidationSuccess();
                _adjustService.TrackPurchase(product.StoreProduct.priceAmount, product.StoreProduct.currencyCode);
            }

            // Every status other than Error consumes the product, so an InvalidProduct purchase is
            // consumed as well as an accepted one.
            if (response != AppleConfirmBaseCall.ResponseStatus.Error)
            {
                Debug.Log("[IAP] consuming: " + transaction.productId);
                _iapController.ConsumeProduct(transaction.productId);
            }

            // Runs after every request, including one that errored.
            yield return CommandFactory.Get<GameSetupUpdateCommand>().Run(TimeoutBehaviourType.KeepInQueue);
        }
    }
}
