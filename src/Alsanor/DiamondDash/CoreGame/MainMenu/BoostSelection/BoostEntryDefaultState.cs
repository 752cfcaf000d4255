/*
 * Default view of a boost entry: it shows either the owned amount with a buy price or, for an
 * unlimited boost, a badge with a countdown. Configure picks between these layouts and sets the
 * coin or gold icon. Buying checks the player's balance first. Too little opens the matching shop;
 * enough buys the boost, marks it selected and animates both the resources flying in and the
 * amount badge.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection
{
    public class BoostEntryDefaultState : BoostEntryState
    {
        [SerializeField]
        private Image _badgeIconImg;

        [SerializeField]
        private Image _resourceImg;

        [SerializeField]
        private TextMeshProUGUI _costsTxt;

        [SerializeField]
        private TextMeshProUGUI _badgeTxt;

        [SerializeField]
        private Image _badgeUnlimitedImg;

        [SerializeField]
        private CountdownTimerJoined _countdown;

        [SerializeField]
        private Color _badgeAvaiableColor = Color.green;

        [SerializeField]
        private Color _badgeNotAvaiableColor = Color.red;

        [Inject]
        private EffectManager _effectManager;


        public override void Configure()
        {
            // The base configuration runs before any of this view's widgets are set.
            base.Configure();

            // Unlimited and counted boosts use opposite sets of widgets: an unlimited boost shows
            // only the unlimited badge and the countdown, and hides the count, price, buy button
            // and resource icon.
            _badgeTxt.gameObject.SetActive(!Boost.IsUnlimited());
            _badgeUnlimitedImg.gameObject.SetActive(Boost.IsUnlimited());
            _buyBtn.gameObject.SetActive(!Boost.IsUnlimited());
            _costsTxt.gameObject.SetActive(!Boost.IsUnlimited());
            _countdown.gameObject.SetActive(Boost.IsUnlimited());
            _resourceImg.gameObject.SetActive(!Boost.IsUnlimited());

            if (Boost.IsUnlimited())
            {
                _badgeIconImg.color = _badgeAvaiableColor;
                // Configure itself is passed as the countdown callback, so when the countdown
                // calls back, the view rebuilds from the boost's current state.
                _countdown.StartCounting(Boost.UnlimitedEndDate.Value, Configure);
            }
            else
            {
                _costsTxt.text = BoostConfiguration.Price.ToString();
                _badgeTxt.text = Boost.Amount.ToString ();
                // With the default serialized colors, the badge is green when at least one boost
                // is owned and red at zero.
                _badgeIconImg.color = Boost.Amount > 0 ? _badgeAvaiableColor : _badgeNotAvaiableColor;
            }

            switch (BoostConfiguration.ResourceType)
            {
                case ResourceType.Coins:
                    _resourceImg.sprite = SpriteDatabase.Instance.ResourceCoin;
                    break;
                case ResourceType.Gold:
                    _resourceImg.sprite = SpriteDatabase.Instance.ResourceGold;
                    break;
                // Any other resource type keeps the current sprite and logs an error.
                default:
                    Debug.LogError("The required ressourcetype " + BoostConfiguration.ResourceType + " not defined.");
                    break;
            }
        }

        private void AnimateBoostAmount()
        {
            EffectManager.AnimatePunch(_badgeTxt.rectTransform);
        }

        protected override void OnBuyPressed()
        {
            AudioManager.Play(AudioManager.AvailableSounds.Click);

            var notEnough = !MainPlayer.GetResource(BoostConfiguration.ResourceType).HasEnough(BoostConfiguration.Price);

            if (notEnough)
            {
                // Any resource type other than coins opens the gold shop.
                if (BoostConfiguration.ResourceType == ResourceType.Coins)
                {
                    SelectionRoot
                        .CommandFactory
                        .Get<ShowShopCoinsAsyncCommand>()
                        .ExecuteAsync();
                }
                else
                {
                    SelectionRoot
                        .CommandFactory
                        .Get<ShowShopGoldAsyncCommand>()
                        .ExecuteAsync();
                }
            }
            else
            {
                // Buys this entry's own boost: BoostType is the entry's type, Base its base type.
                var boostType = BoostType.Base;

                // Started on SelectionRoot rather than on this component, so it keeps running if a
                // state change deactivates this object.
                SelectionRoot.StartCoroutine(AnimateResourceConsumption());

                var buyBoost = SelectionRoot.CommandFactory.Get<BuyBoostAsyncCommand>();
                // The purchase uses the selection root's tournament mode, and the boost is then
                // reported to the root as selected.
                buyBoost.BuyBoost(SelectionRoot.TournamentMode, boostType);
				
                SelectionRoot.OnSelectionChanged(boostType, SelectionChangeType.Select);

                AnimateBoostAmount();
            }
        }

        /// <summary>
        /// Spawns one flying resource per step of the price, the first before any wait. Example: a
        /// price of 500 with a step of 100 runs at i = 0, 100, 200, 300, 400, so five animations
        /// start, one per ConsumptionSpawnSpeed interval; a price of 0 spawns none.
        /// </summary>
        private IEnumerator AnimateResourceConsumption()
        {
            var isCoinsConsumption = BoostConfiguration.ResourceType == ResourceType.Coins;
            // Coins and gold use separate step sizes taken from the menu configuration.
            var typeMultiplier = isCoinsConsumption ? DdConfiguration.Menu.BoostSelection.ConsumptionStepCoins : DdConfiguration.Menu.BoostSelection.ConsumptionStepGold;

            var waitObj = new WaitForSeconds(DdConfiguration.Menu.BoostSelection.ConsumptionSpawnSpeed);
            for (var i = 0; i < BoostConfiguration.Price; i += typeMultiplier)
            {
                SelectionRoot.StartCoroutine(
                    _effectManager.AnimateResourceFromHudTo(BoostConfiguration.ResourceType, _resourceImg.transform));
                yield return waitObj;
            }
        }
    }
}
