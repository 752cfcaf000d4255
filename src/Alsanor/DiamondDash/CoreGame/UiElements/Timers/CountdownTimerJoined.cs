/*
 * Shows the time left until an end time as HH:MM:SS, or MM:SS under an hour, redrawing about once
 * a second from Update. StartCounting sets the target and draws at once. When the remaining time
 * turns negative the finish callback runs and StopCounting resets the target to default, which
 * Update treats as idle.
 */
using System;
using TMPro;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.UiElements.Timers
{
    public class CountdownTimerJoined : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _hoursMinutesSecondsText = null;

        private DateTime _targetDateTime = default(DateTime);
        private float _timeSinceLastUpdateView;
        private Action _onTimeFinished;

        public void StartCounting(DateTime endDateTime, Action onTimeFinished = null)
        {
            _onTimeFinished = onTimeFinished;
            _targetDateTime = endDateTime;
            UpdateView();
        }

        public void StopCounting()
        {
            _targetDateTime = default(DateTime);
            _onTimeFinished = null;
        }

        private void UpdateView()
        {
            // Compared with DateTime.UtcNow, so endDateTime is read as UTC.
            TimeSpan timeTillEndDate = _targetDateTime - DateTime.UtcNow;

            if (timeTillEndDate.TotalSeconds < 0)
            {
                // Runs before StopCounting clears it, so it fires once per count.
                _onTimeFinished?.Invoke();
                StopCounting();
                return;
            }

            // 1 h 5 m 3 s shows "01:05:03" and 59 m 7 s shows "59:07"; TotalHours keeps days as
            // hours, so 26 hours shows "26:00:00".
            _hoursMinutesSecondsText.text = (int)timeTillEndDate.TotalHours > 0
                ? String.Format("{0:00}:{1:00}:{2:00}", (int)timeTillEndDate.TotalHours, timeTillEndDate.Minutes,
                    timeTillEndDate.Seconds)
                : String.Format("{0:00}:{1:00}", timeTillEndDate.Minutes, timeTillEndDate.Seconds);
        }

        private void Update()
        {
            if (_targetDateTime == default(DateTime))
                return;

            _timeSinceLastUpdateView += Time.deltaTime;

            if (_timeSinceLastUpdateView >= 1.0f)
            {
                UpdateView();
                // Reset to 0 rather than reduced by one second, so the leftover fraction of a
                // frame is dropped.
                _timeSinceLastUpdateView = 0;
            }
        }
    }
}
