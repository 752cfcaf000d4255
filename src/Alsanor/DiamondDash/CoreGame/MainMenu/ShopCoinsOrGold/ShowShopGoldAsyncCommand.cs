/*
 * Gold counterpart of the coins shop command. When the in-app purchase store is available it loads
 * the ShopGoldRoot scene additively, and otherwise it shows the store-unavailable error popup.
 * After loading, a null root ends Run. Otherwise the gold payment flow is tracked as opened, the
 * root is configured with four gold packages and a localized header, and the coroutine waits for
 * the modal to show.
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
    public class ShowShopGoldAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        private IAPController _iapController;
        [Inject]
        private PaymentTrackingCalls _paymentTrackingCalls;

        public Coroutine ExecuteAsync()
        {
            return StartCoroutine(Run());
        }

        private IEnumerator Run()
        {
            if (_iapController.StoreAvailable)
            {
                LoadModalSceneCommand<ShopGoldRoot> getGoldCommand = CommandFactory.Get<LoadModalSceneCommand<ShopGoldRoot>>();
                // Waits for the additive scene load to finish before LoadedSceneRoot is read.
                yield return getGoldCommand.ExecuteAsync(LoadSceneMode.Additive, null);

                ShopGoldRoot shopGoldRoot = getGoldCommand.LoadedSceneRoot;
                if (shopGoldRoot == null)
                {
                    yield break;
                }

                _paymentTrackingCalls.TrackOpen(PaymentFlow.Gold);
                // The root must be configured before ShowModal so the modal opens already
                // populated; the four packages fill at most four lane controllers.
                shopGoldRoot.Configure(GetStoreConfigurationModel());

                yield return getGoldCommand.ShowModal(true);
            }
            else
            {
                CommandFactory.Get<ShowPopupAsyncCommand>().ExecuteAsync(L.Format("label_store_unavailable"), PopupType.ErrorCrying);
            }
        }

        /// <summary>
        /// Package order here sets lane order, since ShopGoldRoot pairs packages and controllers by
        /// index.
        /// </summary>
        private StoreConfigurationModel GetStoreConfigurationModel()
        {
            var storePackages = new System.Collections.Generic.List<StorePackageModel>();
            storePackages.Add(new StorePackageModel("gold_1", SpriteDatabase.Instance.PackageGold1));
            storePackages.Add(new StorePackageModel("gold_2", SpriteDatabase.Instance.PackageGold2));
            storePackages.Add(new StorePackageModel("gold_3", SpriteDatabase.Instance.PackageGold3));
            storePackages.Add(new StorePackageModel("gold_4", SpriteDatabase.Instance.PackageGold4));

            return new StoreConfigurationModel(L.Format("headerPackages"), storePackages, SpriteDatabase.Instance.DecorationGold);
        }
    }
}
