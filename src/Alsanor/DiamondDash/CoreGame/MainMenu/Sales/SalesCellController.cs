/*
 * A sales list cell for one promotion. Configure stores the promotion, shows a countdown variant
 * when the promotion is in its time range and ends within the configured window, and fills both
 * variants' discount label and button sprite. When the countdown ends, the cell dispatches
 * PromotionUpdated with its promotion. Clicks on either button, wired in Start, play a click sound
 * and run ShowSaleAsyncCommand on the global coroutine runner.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Coroutines;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Sales
{
    public class SalesCellController : NewBaseCellController
    {
        #region Injections
        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private IBackend _backend;

        [Inject]
        private IPromotionManager _promoManager;
        #endregion

        [SerializeField]
        private GameObject _noTimeRootGameObject;
        [SerializeField]
        private GameObject _withTimeRootGameObject;

        [SerializeField]
        private TextMeshProUGUI _buttonTxt;
        [SerializeField]
        private TextMeshProUGUI _button2Txt;
        
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Button _button2;
        
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Image _image2;
        [SerializeField]
        private CountdownTimerNew _countdownTimer;

        private PromotionModel _promotionData;

        public virtual void Configure(PromotionModel promotionData)
        {
            _promotionData = promotionData;
            // The remaining time, which is negative once the end time has passed.
            System.TimeSpan endTime = _promotionData.EndsAtUtc - System.DateTime.UtcNow;
            
            System.TimeSpan timeUntilCellExpires = DdConfiguration.Promotions.ShouldShowTimerForCellTime;
            // If the window were 24 hours, 5 hours left would show the countdown and 30 hours left
            // would not. A negative remainder is also below the window, so IsInTimeRange is what
            // keeps an ended promotion off the timer.
            bool showsCountdown = _promotionData.IsInTimeRange && endTime < timeUntilCellExpires;

            _noTimeRootGameObject.SetActive(!showsCountdown);
            _withTimeRootGameObject.SetActive(showsCountdown);

            // Both variants are filled, so whichever one is active shows the same label and
            // sprite.
            _buttonTxt.text = L.Format("labelDiscountPercentage", _promotionData.Discount);
            _button2Txt.text = L.Format("labelDiscountPercentage", _promotionData.Discount);
            _image.sprite = _promotionData.GetSpriteByKey("button");
            _image2.sprite = _promotionData.GetSpriteByKey("button");
            
            if (showsCountdown)
            {
                // The timer runs only for the countdown variant, and OnTimeFinished is its expiry
                // callback.
                _countdownTimer.StartCounting(endTime, OnTimeFinished);
            }
        }

        private void OnTimeFinished()
        {
            // Passes this promotion to PromotionUpdated listeners once its countdown has run out.
            _promoManager.PromotionUpdated.Dispatch(_promotionData);
        }

        private void Start()
        {
            // Handlers are added once in Start, so running Configure again does not add more.
            _button.onClick.AddListener(OnButtonClicked);
            _button2.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
            // Running on the global runner means that destroying this cell does not stop the sale
            // routine.
            CoroutineRunner.Instance.StartCoroutine(OpenPromotionRoutine());
        }

        private IEnumerator OpenPromotionRoutine()
        {
            var getSalesAsyncCommand = _commandFactory.Get<ShowSaleAsyncCommand>();
            // Waits until the sale command's coroutine has finished.
            yield return getSalesAsyncCommand.ExecuteAsync(_promotionData);
        }
    }
}
