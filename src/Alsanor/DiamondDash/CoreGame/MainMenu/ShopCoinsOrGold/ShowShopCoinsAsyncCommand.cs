/*
 * Opens the coins shop as an additive modal scene when the in-app purchase store is available, and
 * otherwise shows an error popup with a store-unavailable message. Run loads the ShopCoinsRoot
 * scene and stops if no root comes back. Otherwise it records the coins payment-flow open,
 * configures the root with four fixed coin packages, and then waits for the modal to be shown.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold.Models;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.TrackingCalls;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold
{
    public class ShowShopCoinsAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        private IAPController _iapController;
        [Inject]
        private PaymentTrackingCalls _paymentTrackingCalls;

        /// <summary>
        /// Starts Run as a coroutine; callers can yield the returned Coroutine to wait until the
        /// shop modal has been shown.
        /// </summary>
        public Coroutine ExecuteAsync()
        {
            return StartCoroutine(Run());
        }

        private IEnumerator Run()
        {
            if (_iapController.StoreAvailable)
            {
                LoadModalSceneCommand<ShopCoinsRoot> getCoinCommand = CommandFactory.Get<LoadModalSceneCommand<ShopCoinsRoot>>();
                yield return getCoinCommand.ExecuteAsync(LoadSceneMode.Additive, null);

                ShopCoinsRoot shopCoinsRoot = getCoinCommand.LoadedSceneRoot;
                // A missing root ends the coroutine quietly, with no tracking and no modal shown.
                if (shopCoinsRoot == null)
                {
                    yield break;
                }

                _paymentTrackingCalls.TrackOpen(PaymentFlow.Coins);
                // Configure runs before ShowModal so the lanes and header are filled in before the
                // modal appears.
                shopCoinsRoot.Configure(GetStoreConfigurationModel());

                yield return getCoinCommand.ShowModal(true);
            }
            else
            {
                // The popup command is started but not yielded, so Run finishes without waiting
                // for it.
                CommandFactory.Get<ShowPopupAsyncCommand>().ExecuteAsync(L.Format("label_store_unavailable"), PopupType.ErrorCrying);
            }
        }

        private StoreConfigurationModel GetStoreConfigurationModel()
        {
            var storePackages = new System.Collections.Generic.List<StorePackageModel>();
            storePackages.Add(new StorePackageModel("coins_1", SpriteDatabase.Instance.PackageCoin1));
            storePackages.Add(new StorePackageModel("coins_2", SpriteDatabase.Instance.PackageCoin2));
            storePackages.Add(new StorePackageModel("coins_3", SpriteDatabase.Instance.PackageCoin3));
            storePackages.Add(new StorePackageModel("coins_4", SpriteDatabase.Instance.PackageCoin4));

            return new StoreConfigurationModel(L.Format("headerBuyCoins"), storePackages, SpriteDatabase.Instance.DecorationCoin);
        }
    }
}
