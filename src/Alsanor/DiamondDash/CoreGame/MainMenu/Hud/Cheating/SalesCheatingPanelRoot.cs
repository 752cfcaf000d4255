/*
 * Debug panel of button handlers that drive the offer, promotion and in-app purchase systems and
 * write each outcome into one output text field. Handlers that must wait on a manager hand a
 * coroutine to the injected runner. The coroutine yields on the manager's own routine before
 * reading its state and, where an offer or promotion exists, yields on the sale command that shows
 * it. The consume handler instead works synchronously over the store product list.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.MainMenu.Sales;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.Services.Payment;
using Object = System.Object;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud.Cheating
{
    public class SalesCheatingPanelRoot : ModalSceneRoot
    {
        [SerializeField] private Text _outputText;
        
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IOfferManager _offerManager;
        [Inject] private IPromotionManager _promoManager;
        [Inject] private CoroutineRunner _coroutineRunner;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IAPController _iapController;
        [Inject] private IAPModel _iapModel;

        public void OnGenerateOfferButtonClicked()
        {
            _coroutineRunner.StartRoutine(GenerateOffer());
        }

        public void OnRejectOfferButtonClicked()
        {
            _coroutineRunner.StartRoutine(RejectOffer());
        }

        public void OnPromotionAvailableButtonClicked()
        {
            // CurrentPromotion is read only after IsPromotionAvailable returns true, so the
            // message names the promotion that was just reported.
            if (_promoManager.IsPromotionAvailable())
            {
                _outputText.text = "Promotion " + _promoManager.CurrentPromotion.BuyIdentifier + " available";
            }
            else
            {
                _outputText.text = "No Promotion available atm!";
            }
        }

        public void OnPromotionCheatButtonClicked()
        {
            _coroutineRunner.StartRoutine(CreateCheatPromotion());
        }
        
        public void OnConsumeAllProducts()
        {
            // Only products of type Offer are consumed; the ids are copied into a list first, so
            // ConsumeProduct runs over a fixed snapshot rather than the live product sequence.
            _iapModel.AvailableStoreProducts.Where(x => x.Type == ConfiguredProduct.ProductType.Offer).Select(x => x.Id).ToList().ForEach(x =>
            {
                _iapController.ConsumeProduct(x);
            });
        }

        private IEnumerator CreateCheatPromotion()
        {
            // Mock data replaces the normal refresh, and the result is checked only after that
            // routine finishes.
            yield return _promoManager.RefreshFromMockData();

            if (_promoManager.CurrentPromotion != null)
            {
                var getSalesAsyncCommand = _commandFactory.Get<ShowSaleAsyncCommand>();

                yield return getSalesAsyncCommand.ExecuteAsync(_promoManager.CurrentPromotion);
            }
            else
            {
                _outputText.text = "No promotion available!";
            }
        }


        private IEnumerator RejectOffer()
        {
            if (_offerManager.IsOfferAvailable())
            {
                // The id is captured before rejecting so the message still names this offer after
                // RejectLevelUpOffer has run.
                var offerId = _offerManager.CurrentOffer.BuyIdentifier;
                
                yield return _offerManager.RejectLevelUpOffer(_offerManager.CurrentOffer);

                _outputText.text = "Offer: " + offerId + " successfully rejected";
            }
            else
            {
                _outputText.text = "No Offer to reject!";
            }
        }

        private IEnumerator GenerateOffer()
        {
            yield return _offerManager.GenerateLevelUpOffer();

            if (_offerManager.IsOfferAvailable())
            {
                _outputText.text = "Offer found AND AVAILABLE: " + _offerManager.CurrentOffer.BuyIdentifier;
            }
            else
            {
                _outputText.text = "No Offer found!";
            }

            // This is independent of the availability check above: any non-null CurrentOffer is
            // shown, so an offer reported as unavailable is still displayed.
            if (_offerManager.CurrentOffer != null)
            {
                var getSalesAsyncCommand = _commandFactory.Get<ShowSaleAsyncCommand>();

                yield return getSalesAsyncCommand.ExecuteAsync(_offerManager.CurrentOffer);
            }
        }
    }
}
