/*
 * Base class for a popup that the pending-notification queue may show. CanBeDisplayed requires a
 * passed cooldown check and a subclass-reported notification. RunNotification starts the cooldown
 * before handing over the subclass's coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Services.Notifications
{
	public abstract class NotificationProvider
	{
		[Inject]
		protected Cooldowns Cooldowns;
		
		public abstract bool IsMandatory { get; }
		
		public abstract string TrackingPopupName { get; }
		
		protected virtual Cooldowns.Type? CooldownType => null;
		
		public virtual void Initialize() { }
		/// <summary>
		/// The cooldown is checked first, so HasNotification is not called while the cooldown is
		/// still running.
		/// </summary>
		public bool CanBeDisplayed() => MeetsCooldownRequirement() && HasNotification();

		protected abstract bool HasNotification();
		
		private DateTime? _lastDateDisplayed;

		public IEnumerator RunNotification(List<IEnumerator> postActionsToRun)
		{
			// RunNotification contains no yield, so these steps happen as soon as it is called,
			// before the returned coroutine shows anything.
			UpdateLastDateDisplayed();

			if (CooldownType != null)
			{
				Cooldowns.Trigger(CooldownType.Value);
			}

			return RunNotificationInternal(postActionsToRun);
		}

		private bool MeetsCooldownRequirement()
		{
			// Mandatory providers and those without a cooldown type always pass this check.
			if (!IsMandatory && CooldownType != null)
			{
				var canTrigger = Cooldowns.CanTrigger(CooldownType.Value);
				if (!canTrigger)
				{
					var remainingSeconds = Cooldowns.GetRemainingSeconds(CooldownType.Value);
					Debug.Log($"Cooldown for notification {GetType()} not expired, {remainingSeconds} seconds remaining");
				}

				return canTrigger;
			}

			return true;
		}
		
		private void UpdateLastDateDisplayed()
		{
			_lastDateDisplayed = DateTime.UtcNow;
		}
		
		protected abstract IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun);
	}
}
