/*
 * Fills a modal shop screen from a StoreConfigurationModel by setting the header text and
 * decoration sprite, then pairing the i-th package model with the i-th serialized lane controller.
 * Each paired controller is injected before it is configured, so its injected dependencies are set
 * when Configure runs, and is then activated. Controllers beyond the package count are
 * deactivated, and packages beyond the controller count are ignored.
 */
using System.Collections.Generic;
using TMPro;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold
{
    public class ShopGoldRoot : ModalSceneRoot
    {
        [Inject]
        protected Injector _injector;

        [SerializeField]
        protected TextMeshProUGUI _headerText;
        [SerializeField]
        protected Image _decorationImage;

        /// <summary>
        /// Lane controllers wired in the scene and matched to packages by list index; the list
        /// length caps how many packages can appear.
        /// </summary>
        [SerializeField]
        protected List<ShopCoinsOrGoldEntryController> goldLaneControllers = new List<ShopCoinsOrGoldEntryController>();

        public void Configure(StoreConfigurationModel storeConfigurationModel)
        {
            _headerText.text = storeConfigurationModel.HeaderText;
            _decorationImage.sprite = storeConfigurationModel.DecorationSprite;

            int itemCount = storeConfigurationModel.StorePackageModels.Count;

            for (var i = 0; i < storeConfigurationModel.StorePackageModels.Count; i++)
            {
                if (i < goldLaneControllers.Count)
                {
                    _injector.Inject(goldLaneControllers[i]);
                    goldLaneControllers[i].Configure(storeConfigurationModel.StorePackageModels[i]);
                }
            }

            for (int i = 0; i < itemCount; i++)
            {
                if (i < goldLaneControllers.Count)
                {
                    goldLaneControllers[i].gameObject.SetActive(true);
                }
            }

            // With 4 packages and 6 controllers, lanes 4 and 5 are hidden; with no packages every
            // lane is hidden; with more packages than controllers this loop does not run.
            for (int i = itemCount; i < goldLaneControllers.Count; i++)
            {
                goldLaneControllers[i].gameObject.SetActive(false);
            }
        }
    }
}
