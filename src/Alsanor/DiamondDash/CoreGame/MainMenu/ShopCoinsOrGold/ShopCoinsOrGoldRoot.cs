/*
 * Fills a modal shop scene from a StoreConfigurationModel. It sets the header text and the
 * decoration sprite, then injects and configures one serialized entry controller per package, in
 * matching order. Controllers that received a package are activated and the rest are deactivated.
 * Packages beyond the number of controllers are skipped without any warning.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold.Models;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold
{
    public class ShopCoinsOrGoldRoot : ModalSceneRoot
    {
        /// <summary>
        /// Used in Configure to inject each lane controller before that controller is configured.
        /// </summary>
        [Inject]
        private Injector _injector;

        [SerializeField]
        private TextMeshProUGUI _headerText;

        [SerializeField]
        private Image _decorationImage;

        [SerializeField]
        private GameObject _pandaImage;

        [SerializeField]
        private List<ShopCoinsOrGoldEntryController> goldLaneControllers =
            new List<ShopCoinsOrGoldEntryController>();

        public void Configure(StoreConfigurationModel storeConfigurationModel)
        {
            _headerText.text = storeConfigurationModel.HeaderText;
            _decorationImage.sprite = storeConfigurationModel.DecorationSprite;

            // For example, with 3 packages and 5 controllers, controllers 0 to 2 are configured
            // and shown and controllers 3 and 4 are hidden. With 6 packages and 5 controllers, the
            // sixth package is ignored.
            var sectionCount = storeConfigurationModel.StorePackageModels.Count;
            for (int i = 0; i < storeConfigurationModel.StorePackageModels.Count; i++)
            {
                if (i < goldLaneControllers.Count)
                {
                    // Injection comes before Configure so that the controller's dependencies are
                    // set when it uses them.
                    _injector.Inject(goldLaneControllers[i]);
                    goldLaneControllers[i].Configure(storeConfigurationModel.StorePackageModels[i]);
                }
            }

            for (int i = 0; i < sectionCount; i++)
            {
                if (i < goldLaneControllers.Count)
                {
                    goldLaneControllers[i].gameObject.SetActive(true);
                }
            }
            // When there are at least as many packages as controllers, this loop runs zero times.
            for (int i = sectionCount; i < goldLaneControllers.Count; i++)
            {
                goldLaneControllers[i].gameObject.SetActive(false);
            }
        }
    }
}
