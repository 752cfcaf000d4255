/*
 * Drives the HUD level badge and experience bar from the view model's experience and level values.
 * Configure injects dependencies, publishes the level anchor to the HUD controller, subscribes to
 * both change signals and paints the current state; OnDestroy undoes the anchor and the
 * subscriptions. Experience changes flow through UpdateExperience. It converts total experience
 * into a 0–1 level progress, animates or sets the fill, and then refreshes the multiplier label
 * and the double-XP timer.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud
{
    public class ExperienceView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _levelText;
        [SerializeField] private TextMeshProUGUI _experiencePercentage;
        [SerializeField] private TextMeshProUGUI _experienceModifierText;
        [SerializeField] public CountdownTimerNew _doubleXpTimer;
        [SerializeField] public RectTransform levelPosition;
        [SerializeField] ImageCacheSpriteBehaviour UserImageCache;

        [Header("Progressbar Settings")]
        [SerializeField] private Image _progressSprite;
        [SerializeField] private float _progressStartPadding;
        [SerializeField] private float _progressEndPadding;

        [Inject] private ViewModelController _viewModel;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IRegularEventsModel _regularEventsModel;
        [Inject] private IBackend _backend;
        [Inject] private IImageCacheService _imageCacheService;
        [Inject] private HudControllerService _hudController;

        private float _experienceFill;
        private Coroutine _xpRoutine;

        public void Configure(Injector injector)
        {
            // Injection has to come first because every line after it uses injected fields.
            injector.Inject(this);
            
            // The level anchor rect is handed to the HUD controller here and cleared again in
            // OnDestroy.
            _hudController.experienceStar = levelPosition;

            _viewModel.Experience.ChangedSignal.AddListener(OnExperienceChanged);
            _viewModel.Level.ChangedSignal.AddListener(OnLevelChanged);
            
            UserImageCache.Configure(_imageCacheService, 
                FacebookManager.GetImageCacheIdForUser(_backend.GetUserId()));
            
            UpdateView();
        }

        public void UpdateView()
        {
            UpdateExperience(_viewModel.Experience.Value, false);
            SetLevel(_viewModel.Level.Value);
        }

        private void OnDestroy()
        {
            // A null view model means Configure never injected this view, so there is nothing to
            // unregister.
            if (_viewModel != null)
            {
                _hudController.experienceStar = null;
                
                _viewModel.Experience.ChangedSignal.RemoveListener(OnExperienceChanged);
                _viewModel.Level.ChangedSignal.RemoveListener(OnLevelChanged);
            }
        }

        private void OnLevelChanged(int from, int to)
        {
            SetLevel(to);
        }

        private void OnExperienceChanged(long from, long to)
        {
            // The bar animates only when the value actually changed; an unchanged notification
            // just snaps the bar.
            UpdateExperience(to, from != to);
        }

        private void SetLevel(int level)
        {
            _levelText.text = level.ToString();
        }

        private void UpdateExperienceModifierText()
        {
            // Personal double XP (a non-null end time) stacks with the event bonus. A triple event
            // plus double XP gives x6, a double event plus double XP gives x4, a lone triple event
            // gives x3, and a lone double event or lone double XP gives x2. With none of these
            // active the text stays null, which hides the label and shows the level number
            // instead.
            string xpMultiplierText = null;

            if (_regularEventsModel.IsEventActive(RegularEventType.TripleXp) &&
                _mainPlayer.DoubleXpEndDateTime != null)
            {
                xpMultiplierText = "x6";
            }
            else if (_regularEventsModel.IsEventActive(RegularEventType.DoubleXp) &&
                     _mainPlayer.DoubleXpEndDateTime != null)
            {
                xpMultiplierText = "x4";
            }
            else if (_regularEventsModel.IsEventActive(RegularEventType.TripleXp))
            {
                xpMultiplierText = "x3";
            }
            else if (_regularEventsModel.IsEventActive(RegularEventType.DoubleXp) ||
                     _mainPlayer.DoubleXpEndDateTime != null)
            {
                xpMultiplierText = "x2";
            }

            var showModifierText = !string.IsNullOrEmpty(xpMultiplierText);
            _experienceModifierText.text = xpMultiplierText;
            _experienceModifierText.gameObject.SetActive(showModifierText);
            _levelText.gameObject.SetActive(!showModifierText);

            if (_mainPlayer.DoubleXpEndDateTime != null)
            {
                _doubleXpTimer.gameObject.SetActive(true);
                // The method passes itself as the timer's callback, so each time the timer invokes
                // it the multiplier and the timer's visibility are derived again.
                _doubleXpTimer.StartCounting((DateTime) _mainPlayer.DoubleXpEndDateTime, UpdateExperienceModifierText);
            }
            else
            {
                _doubleXpTimer.gameObject.SetActive(false);
            }
        }

        private void UpdateExperience(long newValue, bool animated)
        {
            var newFill = ExperienceCalculator.CalculateLevelProgressPercentage(newValue);

            if (animated)
            {
                var xpAnim = DOTween.Sequence();
                var offset = 0f;
                // A target lower than the current fill means a level was crossed. For example,
                // going from 0.8 to 0.3, the bar first tweens 0.8→1.0. The appended callback then
                // resets it to 0 and refreshes the level, and the second tween, inserted at 1.6 s,
                // runs 0→0.3.
                if (_experienceFill > newFill)
                {
                    xpAnim.Insert(offset, DOTween.To(() => _experienceFill, val => SetExperienceFill(val), 1.0f, DdConfiguration.Menu.ExperiencePercentageChangeAnimationDuration));
                    xpAnim.AppendCallback(() =>
                    {
                        SetExperienceFill(0.0f);
                        _viewModel.Level.Update(true);
                    });
                    offset = 1.6f;
                }

                xpAnim.Insert(offset, DOTween.To(() => _experienceFill, val => SetExperienceFill(val), newFill, DdConfiguration.Menu.ExperiencePercentageChangeAnimationDuration));
            }
            else
            {
                SetExperienceFill(newFill);
            }
            UpdateExperienceModifierText();
        }

        private void SetExperienceFill(float newFill)
        {
            _experienceFill = newFill;
            // The shown percentage is floored, so 0.999 displays 99% and only a full bar shows
            // 100%.
            _experiencePercentage.text = Mathf.FloorToInt(newFill * 100f) + "%";
            UpdateExperienceProgress(newFill);
        }
        
        private void UpdateExperienceProgress(float percentage)
        {
            // Maps 0–1 progress into the padded sprite range: with start 0.05 and end 0.95,
            // progress 0.5 gives 0.05 + 0.5 × 0.9 = 0.5.
            var totalPadding = _progressEndPadding - _progressStartPadding;
            var fillAmount = _progressStartPadding + percentage * totalPadding;
            _progressSprite.fillAmount = fillAmount;
        }
    }
}
