/*
 * Shows the time left until a UTC target as days, hours, minutes and seconds, each through its own
 * optional digit group. Starting the timer stores the target and draws at once. Update then
 * redraws after each second of accumulated frame time while a target is set. Once the remaining
 * time drops below zero, the finish callback runs and the target returns to default, which Update
 * treats as stopped.
 */
using System;
using UnityEngine;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.UiElements.Timers
{
	public class CountdownTimer : MonoBehaviour
	{
		[IgnoreReferenceCheck] [SerializeField] private CountdownTimerDigitGroup
			_daysDigitGroup;

		[IgnoreReferenceCheck] [SerializeField] private CountdownTimerDigitGroup
			_hoursDigitGroup;

		[IgnoreReferenceCheck] [SerializeField] private CountdownTimerDigitGroup
			_minutesDigitGroup;

		[IgnoreReferenceCheck] [SerializeField] private CountdownTimerDigitGroup
			_secondsDigitGroup;

		private DateTime _targetDateTime = default(DateTime);
		public void StartCounting(TimeSpan remainingTime, Action onTimeFinished = null)
		{
			_onTimeFinished = onTimeFinished;
			SetRemainingTime(remainingTime);
		}

		public void StartCounting(DateTime endDateTime, Action onTimeFinished = null)
		{
			// The end time is compared with DateTime.UtcNow, so it must be given in UTC.
			StartCounting(endDateTime.Subtract(DateTime.UtcNow), onTimeFinished);
		}

		public void StopCounting()
		{
			_targetDateTime = default(DateTime);
			_onTimeFinished = null;
		}

		public void SetRemainingTime(TimeSpan remainingTimeSpan)
		{
			_targetDateTime = (DateTime.UtcNow + remainingTimeSpan);
			UpdateView();
		}

		void UpdateView()
		{
			TimeSpan remainingTime = _targetDateTime - DateTime.UtcNow;
			if (remainingTime.TotalSeconds < 0)
			{
				if (_onTimeFinished != null) _onTimeFinished();
				StopCounting();
				return;
			}

			if (_daysDigitGroup != null)
			{
				// Days are not capped, so 100 days are shown as 100.
				_daysDigitGroup.UpdateText(remainingTime.Days, true);
			}

			if (_hoursDigitGroup != null)
			{
				_hoursDigitGroup.UpdateText(remainingTime.Hours, true);
			}

			if (_minutesDigitGroup != null)
			{
				_minutesDigitGroup.UpdateText(remainingTime.Minutes, true);
			}

			if (_secondsDigitGroup != null)
			{
				_secondsDigitGroup.UpdateText(remainingTime.Seconds, true);
			}
		}

		private float _timeSinceLastUpdateView = 0.0f;
		private Action _onTimeFinished;

		private void Update()
		{
			// default(DateTime) means nothing is being counted.
			if (_targetDateTime == default(DateTime))
			{
				return;
			}

			_timeSinceLastUpdateView += Time.deltaTime;
			if (_timeSinceLastUpdateView >= 1f)
			{
				UpdateView();
				_timeSinceLastUpdateView = 0.0f;
			}
		}
	}
}
