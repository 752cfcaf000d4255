/*
 * Modal popup that shows a header, a subheader and a set of rewards. Configure picks the layout
 * that matches the number of rewards, spawns one reward prefab in place of each placeholder slot,
 * hides the placeholders and enables the layout. Dismiss refreshes the main menu HUD before the
 * base dismissal.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.SpinningWheel;
using TMPro;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup
{
    public class RewardPopupRoot : ModalSceneRoot
    {
        [Inject]
        protected CommandFactory _commandFactory;

        [SerializeField]
        private GameObject _rewardItemPrefab;

        #region Reward States
        [Header("Reward States")]
        [SerializeField]
        private ItemState[] rewardStates;
        #endregion

        #region Text Objects        
        [Header("Text Objects")]
        [SerializeField]
        private TextMeshProUGUI _header;
        [SerializeField]
        private TextMeshProUGUI _subheader;
        #endregion

        public void Configure(string headerTxt, string subHeaderTxt, Dictionary<RewardType, int> rewards, bool playIntroSound = true, bool playOutroSound = true)
        {
            // Neither text may be null, because Length is read. An empty string hides its text
            // object.
            var hasHeader    = headerTxt.Length    > 0 ? true : false;
            var hasSubheader = subHeaderTxt.Length > 0 ? true : false;

            _header.text = headerTxt;
            _subheader.text = subHeaderTxt;
            _header.gameObject.SetActive(hasHeader);
            _subheader.gameObject.SetActive(hasSubheader);

            // get correct cointainer for reward count
            ItemState rewardState = rewardStates[rewards.Count-1];

            // i indexes the slots of the chosen layout. There must be at least one reward, because
            // the layout index is the count minus one (3 rewards use rewardStates[2]), and that
            // layout needs at least as many items as there are rewards.
            var i = 0;
            foreach (var reward in rewards)
            {
                // get placeholder info 
                Transform rewardPlaceholder = rewardState.items[i];
                // spawn and configure reward prefab 
                GameObject go = Instantiate(_rewardItemPrefab, rewardPlaceholder.position, rewardPlaceholder.rotation, rewardPlaceholder.parent);
                // Taking the placeholder's sibling index keeps the new item at the placeholder's
                // place in its parent's child order.
                go.transform.SetSiblingIndex(rewardPlaceholder.GetSiblingIndex());
                RewardItemController rewardController = go.GetComponent<RewardItemController>();
                rewardController.Configure(reward.Key, reward.Value);

                // toggle off placeholder and enable correct reward container
                rewardPlaceholder.gameObject.SetActive(false);
                // The dictionary's enumeration order decides which slot each reward lands in.
                ++i;
            }
            // The layout is enabled only after every slot has been filled.
            rewardState.gameObject.SetActive(true);
        }

        public override void Dismiss()
        {
            // Sends the HUD update with true before the base dismissal runs.
            _commandFactory.Get<UpdateMainMenuHudCommand>().Execute(true);
            base.Dismiss();
        }
    }
}
