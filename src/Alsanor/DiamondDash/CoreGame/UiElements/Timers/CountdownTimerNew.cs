/*
 * Shows a countdown to a UTC target time through day, hour, minute and second digit groups, and
 * runs a callback once that time has passed. StartCounting or SetRemainingTime sets the target and
 * draws at once. Update then redraws each time updateIntervalSeconds of frame time has built up.
 * UpdateView widens that interval to an hour or a minute when the smallest visible unit is coarse,
 * and scales the icon animation to match. A target of default(DateTime) means idle, and
 * StopCounting restores that state.
 */
using UnityEngine;
using System;
using TMPro;

namespace Alsanor.DiamondDash.CoreGame.UiElements.Timers
{
    public class CountdownTimerNew : MonoBehaviour
    {
        [Header("Timer")]
        [SerializeField] private bool ShowTimerIcon;
        [SerializeField] private GameObject _timerIcon;
        [SerializeField] private Animator _timerAnimator;
        [SerializeField] private float _updateClockSpeed = 1f;

        [Header("Days")]
        [SerializeField] private CountdownTimerDigitGroup _daysDigitGroup;

        [Header("Hours")]
        [SerializeField] private CountdownTimerDigitGroup _hoursDigitGroup;

        [Header("Minutes")]
        [SerializeField] private CountdownTimerDigitGroup _minsDigitGroup;

        [Header("Seconds")]
        [SerializeField] private CountdownTimerDigitGroup _secDigitGroup;

        /// <summary>
        /// Frame time built up since the last redraw, compared in Update against
        /// updateIntervalSeconds.
        /// </summary>
        private float _timeSinceLastUpdateView = 0f;
        /// <summary>
        /// default(DateTime) marks the idle state, and Update does nothing while it holds.
        /// </summary>
        private DateTime _targetDateTime = default(DateTime);
        private Action _onTimeFinished;
        private int updateIntervalSeconds = 1;

        private void Start()
        {
            _timerIcon.SetActive(ShowTimerIcon);
        }

        public void StartCounting(TimeSpan remainingTime, Action onTimeFinished = null)
        {
            _onTimeFinished = onTimeFinished;
            SetRemainingTime(remainingTime);
        }

        public void StartCounting(DateTime endDateTime, Action onTimeFinished = null)
        {
            // Turns the absolute end into a span measured from UtcNow, so endDateTime is read as
            // UTC; an end already past gives a negative span that UpdateView finishes at once.
            StartCounting(endDateTime.Subtract(DateTime.UtcNow), onTimeFinished);
        }

        public void StopCounting()
        {
            _targetDateTime = default(DateTime);
            _onTimeFinished = null;
        }

        public void SetRemainingTime(TimeSpan remainingTimeSpan)
        {
            _targetDateTime = DateTime.UtcNow + remainingTimeSpan;
            UpdateView();
        }

        private void UpdateView()
        {
            var timeLeft = _targetDateTime - DateTime.UtcNow;

            // The callback runs before StopCounting clears it, so it fires once per countdown; at
            // exactly zero seconds the view is still drawn.
            if (timeLeft.TotalSeconds < 0)
            {
                _onTimeFinished?.Invoke();
                StopCounting();
                return;
            }

            updateIntervalSeconds = 1;

            // At most two neighbouring units show: days with hours, hours with minutes, or minutes
            // with seconds. For example, 2h 5m 30s shows only hours and minutes. Under one minute
            // every group is hidden, yet the countdown still runs.
            _daysDigitGroup.gameObject.SetActive(timeLeft.Days > 0);
            _hoursDigitGroup.gameObject.SetActive((timeLeft.Days > 0 || timeLeft.Hours > 0));
            _minsDigitGroup.gameObject.SetActive(timeLeft.Hours > 0 && timeLeft.Days == 0 || timeLeft.Minutes > 0 && timeLeft.Hours == 0 && timeLeft.Days == 0);
            _secDigitGroup.gameObject.SetActive(timeLeft.Minutes > 0 && timeLeft.Hours == 0 && timeLeft.Days == 0);


            if (timeLeft.Days > 0)
            {
                _daysDigitGroup.UpdateText(timeLeft.Days, false);
            }

            if (timeLeft.Days > 0 || timeLeft.Hours > 0)
            {
                _hoursDigitGroup.UpdateText(timeLeft.Hours, false);

                // With days showing, the minutes group is hidden, so redraws drop to once an hour
                // and the icon slows.
                if (!_minsDigitGroup.gameObject.activeSelf)
                {
                   updateIntervalSeconds=3600;
                    UpdateClockSpeed(_updateClockSpeed * .02f);
                }
            }  
            if ((timeLeft.Hours > 0 && timeLeft.Days == 0) || (timeLeft.Minutes > 0 && timeLeft.Hours == 0 && timeLeft.Days == 0))
            {
                _minsDigitGroup.UpdateText(timeLeft.Minutes, false);

                // Seconds stay hidden whenever hours are showing, so one redraw a minute is
                // enough.
                if (!_secDigitGroup.gameObject.activeSelf)
                {
                    updateIntervalSeconds = 60;
                    UpdateClockSpeed(_updateClockSpeed * .06f);
                }
            }
            // Seconds show only below one hour; this branch restores one-second redraws and the
            // fastest icon speed.
            if (timeLeft.Minutes > 0 && timeLeft.Hours == 0 && timeLeft.Days == 0)
            {
                _secDigitGroup.UpdateText(timeLeft.Seconds, false);
                updateIntervalSeconds = 1;
                UpdateClockSpeed(_updateClockSpeed * .15f);
            }
        }

        private void UpdateClockSpeed(float speed)
        {
            // The animator speed changes only while the icon is active.
            if (_timerIcon.gameObject.activeSelf)
            {
                _timerAnimator.speed = speed;
            }      
        }
     
        private void Update()
        {
            if (_targetDateTime == default(DateTime))
            {
                return;
            }

            _timeSinceLastUpdateView += Time.deltaTime;

            // After an hourly interval, about 3600 s of deltaTime must build up before the next
            // redraw; the reset drops any overshoot.
            if (_timeSinceLastUpdateView >= updateIntervalSeconds)
            {
                UpdateView();
                _timeSinceLastUpdateView = 0f;
            }
        }
    }
}
