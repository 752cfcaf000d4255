/*
 * Shows the in-game countdown as text, a progress bar and a looping warning sound. Init caches the
 * time settings. UpdateTimeRounded sets the whole seconds that choose the text and the bar sprite,
 * and UpdateTimePrecise sets the fractional time that drives the bar width and the sound. The
 * sprite comes from the first configured state whose TimeRange holds the whole seconds, and the
 * state at index 1 also sets when the countdown sound plays. When the time system is unavailable
 * the object is deactivated; when it is endless the bar stays full.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.TimeBasedFlow
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using CoreGame.Ingame.Features.Core.ObjectiveSystem;
    using DG.Tweening;
    using PuzzleCore;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Debug = UnityEngine.Debug;

    [RegisterAs(typeof(ITimerView))]
    public class TimerView : View, ITimerView
    {
        [SerializeField] private TextMeshProUGUI _timeText;

        [SerializeField]
        private RectTransform _progressBarRect;

        [SerializeField]
        private Image _progressSprite;

        [SerializeField]
        private Sprite _defaultProgressSprite;

        [SerializeField] private AudioSource _countdownAudioSource;


        [System.NonSerialized] private Tweener _animation;

        private bool isTimeInfinite;
        private bool isTimeSystemAvailable;
        /// <summary>
        /// -1 until Init runs; this is the divisor in Progress.
        /// </summary>
        private int timeLimitInSeconds = -1;


        /// <summary>
        /// Fractional seconds from UpdateTimePrecise; they drive the bar width and the sound.
        /// </summary>
        private float timePrecise;
        /// <summary>
        /// Whole seconds from UpdateTimeRounded; they choose the text and the bar sprite.
        /// </summary>
        private int timeProgressInSeconds;

        /// <summary>
        /// Ordered list in which the first match wins; the entry at index 1 also defines the
        /// countdown-sound window.
        /// </summary>
        [SerializeField] private List<ProgressBarViewState> _progressStates = new List<ProgressBarViewState>();

        /// <summary>
        /// Bar fraction clamped to 0..1; for example, 15 s of a 60 s limit gives 0.25.
        /// </summary>
        private float Progress => Mathf.Clamp(timePrecise / timeLimitInSeconds, 0f, 1f);

        private int TimeProgress => timeProgressInSeconds;

        public void Init(bool available, IngameTimeInfo timeInfo)
        {
            isTimeSystemAvailable = available;
            isTimeInfinite = timeInfo.IsEndless;
            timeLimitInSeconds = timeInfo.TimeLimitInSeconds;
            timeProgressInSeconds = timeInfo.CountdownAndBonusTimeInSeconds;
            timePrecise = timeInfo.CountdownAndBonusTimePrecise;

            // The bar starts full whatever time Init was given, and the next UpdateTimePrecise
            // sets the real width.
            UpdateProgressInternal(1f);

            gameObject.SetActive(isTimeSystemAvailable);
            if (isTimeSystemAvailable)
            {
                if (!isTimeInfinite)
                    UpdateText(TimeProgress);
                else
                    UpdateText(-1); // Set text to something invalid
            }
        }

        public void UpdateTimeRounded(int timeInSeconds)
        {
            timeProgressInSeconds = timeInSeconds;

            if (isTimeSystemAvailable)
            {
                if (!isTimeInfinite)
                    UpdateText(TimeProgress);
                else
                    UpdateText(-1);
            }
        }

        public void UpdateTimePrecise(float time)
        {
            timePrecise = time;

            if (isTimeSystemAvailable && !isTimeInfinite)
            {
                UpdateProgressInternal(Progress);

                if (time > 0 && Foundation.AudioManager.IsAudioEnabled()) UpdateAudio(time);
            }
            else
            {
                // Unavailable or endless timers keep the bar full.
                UpdateProgressInternal(1f);
            }
        }

        public void GamePaused(bool paused)
        {
            if (paused)
            {
                // Pausing happens only when audio is enabled, while resuming always calls UnPause.
                if (_countdownAudioSource.isPlaying && Foundation.AudioManager.IsAudioEnabled())
                    _countdownAudioSource.Pause();
            }
            else
            {
                _countdownAudioSource.UnPause();
            }
        }

        private void UpdateProgressInternal(float progress)
        {
            // Progress bar animation
            var anchorMax = new Vector2(progress, _progressBarRect.anchorMax.y);
            // The width follows progress by moving the right anchor's x; the left anchor is not
            // touched.
            _progressBarRect.anchorMax = anchorMax;

            // Progress sprite alteration
            Sprite newSprite = null;
            if (_progressStates != null)
            {
                // Ranges are inclusive at both ends. With ranges 0–60 then 0–10, a value of 5 s
                // still picks the first state.
                foreach (var state in _progressStates)
                    if (TimeProgress >= state.TimeRange.x && TimeProgress <= state.TimeRange.y)
                    {
                        newSprite = state.ProgressBarStateSprite;
                        break;
                    }

                // Falls back to the default sprite when no range matches.
                if (newSprite == null) newSprite = _defaultProgressSprite;
            }
            else
            {
                newSprite = _defaultProgressSprite;
            }

            // The sprite is assigned only when it changes.
            if (newSprite != _progressSprite.sprite) _progressSprite.sprite = newSprite;
        }

        private void UpdateText(int time)
        {
            // Negative values stand for endless mode.
            _timeText.text = time >= 0 ? time.ToString() : "INFINITE MODE";
        }

        /// <summary>
        ///     Will play a sound when to low time for the state time range.
        /// </summary>
        private void UpdateAudio(float secondsLeft)
        {
            // Rounded up to whole seconds; 4.2 rounds up to 5.
            var timeInSeconds = Mathf.CeilToInt(secondsLeft);

            // The window is everything up to the second state's upper bound, judged by the
            // rounded-up seconds. With TimeRange.y = 10, the sound starts once 10 s or fewer
            // remain.
            if (_progressStates.Count > 1 && timeInSeconds <= _progressStates[1].TimeRange.y)
            {
                // Seeks the clip to match the time left: with y = 10 and 4.2 s left, playback is
                // set to 5.8 s.
                var lowTime = _progressStates[1].TimeRange.y - secondsLeft;
                if (!_countdownAudioSource.isPlaying)
                {
                    _countdownAudioSource.time = lowTime;
                    _countdownAudioSource.Play();
                }

                // Re-seeks whenever drift reaches 0.1 s, keeping the clip in step with the game
                // clock.
                if (_countdownAudioSource.isPlaying && Mathf.Abs(_countdownAudioSource.time - lowTime) >= 0.1f)
                    _countdownAudioSource.time = lowTime;
            }
            else if (_countdownAudioSource.isPlaying)
            {
                // Leaving the window stops any playing sound.
                _countdownAudioSource.Stop();
            }
        }

        [Conditional("UNITY_EDITOR")]
        private void OnValidate()
        {
            // Editor-only checks. The range check logs once and stops at the first entry whose x
            // is not below y, which includes equal bounds.
            if (_progressStates != null)
            {
                // Check for missing sprite attachment
                if (_progressStates.Any(x => x.ProgressBarStateSprite == null))
                    Debug.LogError(
                        "Found ProgressBarViewState element with empty/unassigned/missing progress sprite");

                foreach (var state in _progressStates)
                {
                    if (state.TimeRange.x >= state.TimeRange.y)
                    {
                        Debug.LogError("Incorrect TimeRange! Time(x >= y)");
                        break;
                    }
                }
            }
        }

        [System.Serializable]
        private class ProgressBarViewState
        {
            [Tooltip("The range from X -> Y in seconds, where the state will be applied.")]
            [SerializeField]
            public IntVector2 TimeRange = new IntVector2(0, 60);

            [Tooltip("A sprite, which will be applied to the progress bar as soon as its TimeRange is in scope.")]
            [SerializeField]
            public Sprite ProgressBarStateSprite;
        }
    }
}
