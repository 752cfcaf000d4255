/*
 * Drives a modal sales screen that shows either a promotion or a level-up offer and lets the
 * player buy it. Configure runs after the scene is loaded: it stores the sale type, fills texts,
 * decoration and reward items, starts the optional countdown and wires the buy button. A buy press
 * runs a coroutine that checks the sale end time, executes the purchase command for the current
 * promotion or offer, and then dismisses the modal. Dismiss rejects an offer that was not bought
 * and is still available, and the countdown calls Dismiss when it runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Commands.IAP;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Sales
{
    public class SalesRoot : ModalSceneRoot
    {
        public enum SalesType
        {
            Invalid = -1,
            Promotion,
            Offer
        }

        /// <summary>
        /// Data passed to Configure. A zero EndTimeSpan means the sale has no time limit, and
        /// Rewards is read through its Rewards dictionary to fill the item slots.
        /// </summary>
        public class Configuration
        {
            public SalesType Type;

            public Sprite DecorationSprite;
            public string HeaderText;
            public string SubHeaderText;
            public TimeSpan EndTimeSpan;

            public SalesRewards Rewards;
            public string RealPriceText;
            public string DiscountText;
            public string BuyButtonText;
        }


        [SerializeField] private Image _decorationImage;
        [SerializeField] private TextMeshProUGUI _headerText;
        [SerializeField] private TextMeshProUGUI _subHeaderText;
        [SerializeField] private GameObject _subHeaderContainer;
        [SerializeField] private CountdownTimerNew _countdownTimer;

        [SerializeField] private TextMeshProUGUI _normalPriceText;
        [SerializeField] private TextMeshProUGUI _discountBadgeText;
        [SerializeField] private Button _buyButton;
        [SerializeField] private TextMeshProUGUI _buyButtonText;

        [SerializeField] private RectTransform _contentContainerRectTransform;
        [SerializeField] private List<SalesItemController> _salesItemControllerList;

        [Inject] private CommandFactory _commandFactory;
        [Inject] private IPromotionManager _promotionManager;
        [Inject] private IOfferManager _offerManager;
        [Inject] private CoroutineRunner _coroutineRunner;
        [Inject] private PaymentTrackingCalls _paymentTrackingCalls;

        /// <summary>
        /// _acceptedOffer is set after the offer purchase finishes so that the following Dismiss
        /// does not reject the offer; _salesEndUtcTime stays null when the sale has no end.
        /// </summary>
        private SalesType _salesType;
        private bool _acceptedOffer;
        private DateTime? _salesEndUtcTime;


        /// <summary>
        /// The sub header container is hidden before the countdown setup, which re-enables it only
        /// for sales without an end time, so a timed sale never shows the sub header. Each call
        /// registers another click listener; OnDestroy removes all of them.
        /// </summary>
        public void Configure(Configuration configuration)
        {
            _salesType = configuration.Type;


            // Decoration (optional)
            _decorationImage.gameObject.SetActive(configuration.DecorationSprite != null);
            
            if (configuration.DecorationSprite != null)
            {
                _decorationImage.sprite = configuration.DecorationSprite;
            }

            _headerText.gameObject.SetActive(!string.IsNullOrEmpty(configuration.HeaderText));
            _headerText.text = configuration.HeaderText;

            _subHeaderContainer.SetActive(false);

            SetupCountdownTimerAndSubHeadline(configuration);
            SetupSalesItems(configuration);

            _normalPriceText.text = configuration.RealPriceText;
            _discountBadgeText.text = configuration.DiscountText;
            _buyButton.onClick.AddListener(OnBuyButtonClicked);
            _buyButtonText.text = configuration.BuyButtonText;

            // Items were just activated or hidden, so the layout is rebuilt immediately to size
            // the content container in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_contentContainerRectTransform);
        }

        protected override void OnDestroy()
        {
            _buyButton.onClick.RemoveAllListeners();
            base.OnDestroy();
        }

        /// <summary>
        /// Only the offer type has anything to undo: the current offer is rejected when it was not
        /// bought and the manager still reports it as available. The base dismissal runs in every
        /// case.
        /// </summary>
        public override void Dismiss()
        {
            if (_salesType == SalesType.Offer)
            {
                if (!_acceptedOffer && _offerManager.IsOfferAvailable())
                {
                    // reject the offer, if it still exists
                    _offerManager.RejectLevelUpOffer(_offerManager.CurrentOffer);
                }
            }

            base.Dismiss();
        }

        private void OnBuyButtonClicked()
        {
            _coroutineRunner.StartRoutine(BuyButtonHandlingEnumerator());
        }

        /// <summary>
        /// The press is tracked first, so it is recorded even when the sale has ended. Example: an
        /// EndTimeSpan of 10 minutes configured at 12:00 UTC gives an end of 12:10; a press at
        /// 12:09 goes to the purchase, while a press at 12:11 only logs an error and dismisses.
        /// </summary>
        private IEnumerator BuyButtonHandlingEnumerator()
        {
            _paymentTrackingCalls.TrackBuyPressed();
            
            // Check if sales time didnt end
            if (_salesEndUtcTime == null || DateTime.UtcNow <= _salesEndUtcTime)
            {
                switch (_salesType)
                {
                    case SalesType.Promotion:
                        {
                            var payCommand = _commandFactory.Get<PerformIapPurchaseAsyncCommand>();
                            yield return payCommand.ExecuteAsync(_promotionManager.CurrentPromotion);
                            break;
                        }
                    case SalesType.Offer:
                        {
                            var payCommand = _commandFactory.Get<PerformIapPurchaseAsyncCommand>();
                            yield return payCommand.ExecuteAsync(_offerManager.CurrentOffer);
                            // Set after the purchase coroutine returns, whatever its outcome,
                            // which keeps the Dismiss below from rejecting the offer.
                            _acceptedOffer = true;
                            break;
                        }
                    default:
                        WooDebug.LogError("Found invalid sales type: " + _salesType + "!");
                        break;
                }
            }
            else
            {
                WooDebug.LogError("Sale ended! (" + _salesEndUtcTime + " / " + DateTime.UtcNow + ")");
            }

            // Reached on every path, including an ended sale or an invalid type, so the modal
            // closes after each completed press.
            Dismiss();
        }

        private void SetupCountdownTimerAndSubHeadline(Configuration configuration)
        {
            _salesEndUtcTime = null;

            // The end time is now plus the remaining span, so it counts from the moment Configure
            // runs.
            if (configuration.EndTimeSpan != TimeSpan.Zero)
            {
                _salesEndUtcTime = DateTime.UtcNow + configuration.EndTimeSpan;
            }

            if (configuration.EndTimeSpan != TimeSpan.Zero)
            {
                _countdownTimer.gameObject.SetActive(true);
                // The countdown gets Dismiss as its completion callback, closing the modal when
                // time runs out.
                _countdownTimer.StartCounting(configuration.EndTimeSpan, Dismiss);
            }
            else
            {
                _countdownTimer.gameObject.SetActive(false);
                _subHeaderContainer.SetActive(!string.IsNullOrEmpty(configuration.SubHeaderText));
                _subHeaderText.text = configuration.SubHeaderText;
            }
        }

        private void SetupSalesItems(Configuration configuration)
        {
            // clear
            for (int i = 0; i < _salesItemControllerList.Count; i++)
            {
                _salesItemControllerList[i].gameObject.SetActive(false);
            }

            // set
            var currentSalesItem = 0;
            // Slots are filled in the dictionary's enumeration order, and rewards beyond the
            // number of controllers are dropped: five rewards with four controllers show four
            // items and the loop breaks on the fifth. Unused controllers stay hidden from the
            // clearing loop above.
            foreach (var rewardPair in configuration.Rewards.Rewards)
            {
                if (currentSalesItem < _salesItemControllerList.Count)
                {
                    _salesItemControllerList[currentSalesItem].Configure(rewardPair.Key, rewardPair.Value);
                    _salesItemControllerList[currentSalesItem].gameObject.SetActive(true);
                }
                else
                {
                    break;
                }

                ++currentSalesItem;
            }
        }
    }
}
