/*
 * Modal popup for refilling lives with gold or asking Facebook friends. Configure shows the ask
 * section only when the player is logged in to Facebook, wires both buttons and listens for
 * network changes. It also starts a once-per-second loop that shows a countdown to the next life
 * while lives are below five. A purchase costs 3 gold for 5 lives. While _buyCoroutine is set, buy
 * and ask presses are ignored and Dismiss does nothing. Network listening ends in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.GetLives
{
    public class GetLivesRoot : ModalSceneRoot
    {
        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private IMainPlayer _mainPlayer;

        [Inject]
        private NetworkStateChangeManager _networkStateChangeManager;

        [Inject]
        private EffectManager _effectManager;

        [Inject]
        private IFacebookManager _facebookManager;

        [SerializeField]
        private Image _buyHeartImage;

        [SerializeField]
        private TextMeshProUGUI _livePurchaseGoldAmountText;

        [SerializeField]
        private TextMeshProUGUI _livePurchaseGoldCostText;

        [SerializeField]
        private Button _buyButton;

        [SerializeField]
        private Button _askFriendsButton;

        [SerializeField]
        private CountdownTimerJoined _countdownTimer;

        [SerializeField]
        private Image _goldBarImage;

        [SerializeField]
        private GameObject _waitTimerContainer;

        [SerializeField]
        private GameObject _askFriendsContainer;

        /// <summary>
        /// Non-null from the moment a purchase starts until BuyEnumerator ends after the reward
        /// popup.
        /// </summary>
        private Coroutine _buyCoroutine;

        public void Configure()
        {
            var isFacebookLoggedIn = _facebookManager.IsLoggedIn;

            _askFriendsContainer.SetActive(isFacebookLoggedIn);
            _askFriendsButton.onClick.AddListener(OnAskFriendsButtonPressed);

            // The cost of 3 and amount of 5 shown here match the price in OnBuyButtonPressed and
            // the counts animated and rewarded in BuyEnumerator, so change them together.
            _livePurchaseGoldCostText.text = L.FormatNumber(3);
            _livePurchaseGoldAmountText.text = "x" + 5;
            _buyButton.onClick.AddListener(OnBuyButtonPressed);

            _networkStateChangeManager.OnNetworkReachabilityChange.AddListener(OnNetworkStateChanged);

            StartCoroutine(MainLoop());
        }

        public override void Dismiss()
        {
            // Closing is ignored while a purchase runs; the popup can close only after
            // BuyEnumerator has cleared _buyCoroutine.
            if(_buyCoroutine == null)
                base.Dismiss();
        }

        private void OnDisable()
        {
            _networkStateChangeManager.OnNetworkReachabilityChange.RemoveListener(OnNetworkStateChanged);
        }

        private IEnumerator MainLoop()
        {
            var wait = new WaitForSeconds(1);

            while(true)
            {
                // This is re-evaluated every second, so the timer shows at 4 lives and hides as
                // soon as lives reach 5.
                var shouldDisplayTimer = _mainPlayer.Lives.Amount < 5;
                _waitTimerContainer.SetActive(shouldDisplayTimer);
                
                if(shouldDisplayTimer)
                {
                    // The timer restarts each second from the player's current next-life time, so
                    // it follows any change to that time.
                    _countdownTimer.StartCounting(_mainPlayer.DateTimeOfNewLife.Value);
                }

                yield return wait;
            }
        }

        private void OnBuyButtonPressed()
        {
            // Repeat presses are dropped while a purchase is running.
            if(_buyCoroutine != null)
            {
                return;
            }

            var price = 3;
            var hasEnoughGold = _mainPlayer.GetResource(ResourceType.Gold).HasEnough(price);

            // With less than 3 gold, the gold shop opens instead and no purchase starts.
            if(!hasEnoughGold)
            {
                _commandFactory.Get<ShowShopGoldAsyncCommand>().ExecuteAsync();
            }
            else
            {
                _buyCoroutine = StartCoroutine(BuyEnumerator());
            }
        }

        private void OnAskFriendsButtonPressed()
        {
            // The same guard applies here, so asking friends is blocked during a purchase.
            if(_buyCoroutine != null)
            {
                return;
            }

            _commandFactory.Get<ShowMultiFriendSelectorAsyncCommand>().ExecuteAsync(MultiFriendSelectorType.Ask);
        }

        private IEnumerator BuyEnumerator()
        {
            var buyLifeCommand = _commandFactory.Get<BuyLifeAsyncCommand>();
            var buyLifeCoroutine = buyLifeCommand.ExecuteAsync();
            // The animations start only after the buy command's coroutine has finished.
            yield return buyLifeCoroutine;

            // Both animations run in parallel; yielding on each in turn waits until both have
            // ended.
            var goldAnimationCoroutine = StartCoroutine(_effectManager.AnimateResourceFromHudTo(
                ResourceType.Gold, _goldBarImage.transform, 3));
            var livesAnimationCoroutine = StartCoroutine(_effectManager.AnimateResourceToHudFrom(
                ResourceType.Live, _buyHeartImage.transform, 5));
            yield return goldAnimationCoroutine;
            yield return livesAnimationCoroutine;

            var showPopupCommand = _commandFactory.Get<ShowSalesRewardPopupAsyncCommand>();
            yield return showPopupCommand.ExecuteAsync(
                L.Format("headerRefillConfirmation"),
                L.Format("textRefillConfirmation"),
                new Dictionary<RewardType, int> { { RewardType.Lives, 5 } },
                true,
                true);

            // Cleared last, after the reward popup, which lets Dismiss and the buttons work again.
            _buyCoroutine = null;
        }

        private void OnNetworkStateChanged(NetworkStateChangeManager.OnlineState state)
        {
            // The ask-friends button is interactable only while online. The state is applied only
            // on change events, not in Configure.
            _askFriendsButton.interactable = state == NetworkStateChangeManager.OnlineState.Online;
        }
    }
}
