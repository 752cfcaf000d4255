/*
 * Runs one store purchase from start to finish behind a loading screen. One of two entry points
 * starts the purchase, either by product id or by purchasable model, and both feed the same
 * coroutine. The coroutine subscribes to the controller's success and failure events and then
 * waits until one of the handlers records a result. On success it maps the store id back to a
 * configured product and hands it to GrantIapItemCommand. On failure it tracks the cancellation
 * and shows an error popup.
 */
using System;
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Loading;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash.Commands.IAP
{
    public class PerformIapPurchaseAsyncCommand : BaseAsyncCommand
    {
        [Inject] private IAPController _iapController;
        [Inject] private IAPModel      _iapModel;
        [Inject] private IMainPlayer   _mainPlayer;

        [Inject] private PaymentTrackingCalls _paymentTrackingCalls;

        private enum StoreResult { Failed, Succeeded }

        /// <summary>
        /// A nullable value means no answer yet. The WaitUntil in Run polls HasValue, so the
        /// coroutine resumes on the first frame after either handler sets it.
        /// </summary>
        private StoreResult?   _storeResult;
        private string         _productIdPurchased;
        private PurchasableModel _purchasableModel;

        public Coroutine ExecuteAsync(string productId)
        {
            return StartCoroutine(Run(() => _iapController.PurchaseProduct(productId)));
        }
        
        public Coroutine ExecuteAsync(PurchasableModel purchasable)
        {
            // Only this overload stores a purchasable model. The product-id overload leaves the
            // field as it is, and GrantIapItemCommand reads it only for Offer products.
            _purchasableModel = purchasable;
            return StartCoroutine(Run(() => _iapController.PurchasePurchaseableProduct(purchasable)));
        }

        private IEnumerator Run(Action purchaseAction)
        {
            var showLoadingAsyncCommand = CommandFactory.Get<LoadLoadingAsyncCommand>();
            yield return showLoadingAsyncCommand.ExecuteAsync();

            // The listeners are attached before purchaseAction is invoked, so a result raised
            // during the purchase call itself is still caught.
            _iapController.ProductStorePurchaseSuccess.AddListenerOnce(OnStorePurchaseSuccess);
            _iapController.ProductStorePurchaseFailed.AddListenerOnce(OnStorePurchaseFailed);

            purchaseAction();

            // wait until we receive a result
            yield return new WaitUntil(() => _storeResult.HasValue);

            // Only one of the two events fires, so both listeners are removed explicitly to drop
            // whichever one was left attached.
            _iapController.ProductStorePurchaseSuccess.RemoveListener(OnStorePurchaseSuccess);
            _iapController.ProductStorePurchaseFailed.RemoveListener(OnStorePurchaseFailed);

            if (_storeResult.Value == StoreResult.Succeeded)
            {
                // The product id reported by the store, not the one requested, decides which
                // configured product is granted.
                var receivedProduct = _iapModel.GetConfiguredProductFromStoreProductId(_productIdPurchased);
                // The loading screen stays up until the grant and its reward popup have finished.
                yield return CommandFactory.Get<GrantIapItemCommand>().Run(receivedProduct, _purchasableModel);
            }
            else
            {
                _paymentTrackingCalls.TrackCancelled();
                var loadPopupCommand = CommandFactory.Get<ShowPopupAsyncCommand>();
                // This popup is started but not waited on, so the loading screen below is
                // dismissed right away on the failure path.
                loadPopupCommand.ExecuteAsync(L.Format("labelRewardOfferFailed"), PopupType.ErrorCrying);
            }

            showLoadingAsyncCommand.LoadingRoot.Dismiss();
        }

        private void OnStorePurchaseSuccess(string productId)
        {
            _productIdPurchased = productId;
            _storeResult = StoreResult.Succeeded;
        }

        private void OnStorePurchaseFailed()
        {
            _storeResult = StoreResult.Failed;
        }
    }
}
