/*
 * Regenerates player lives on a timer and keeps a local notification scheduled for the moment
 * lives are full again. Initialize hooks the player's DateTimeOfNewLife change signal and starts a
 * coroutine that checks state once per second. The handler cancels and reschedules the
 * notification whenever that time changes. Injected fields must be filled before Initialize runs.
 */
using System;
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services
{
	public class LifeRefillManager
	{
		[Inject]
		private IMainPlayer _mainPlayer;

		[Inject]
		private Alsanor.DiamondDash.Backend.IBackend _backend;

		[Inject]
		private LocalNotifications _localNotifications;

		[Inject]
		private CommandFactory _commandFactory;

		[Inject]
		private GameFeatures _gameFeatures;

		private Coroutine _refillRoutine;

		/// <summary>
		///     A simple loop that runs every second to verify if the player can get a life
		/// </summary>
		private IEnumerator MainLoop()
		{
			// One WaitForSeconds instance is reused, so each pass waits one second before reading
			// the player's state.
			var wait = new WaitForSeconds(1);
			while (true)
			{
				yield return wait;

				var lives = _mainPlayer.Lives.Amount;
				if (lives < DdConfiguration.Menu.Shop.MaxLivesForRegeneration)
				{
					if (_mainPlayer.DateTimeOfNewLife != null)
					{
						// Once the due time has passed, one life is granted and the cooldown
						// reset, so only one life is added per pass.
						if (_mainPlayer.DateTimeOfNewLife < DateTime.UtcNow)
						{
							WooDebug.Log("Lives refilling to: " + (lives + 1));
							_mainPlayer.ExecuteTransaction(new RefillOneLifeAndResetCooldownTransaction());
							_commandFactory.Get<GetLivesCommand>().ExecuteAsync(1);
						}
					}
					else
					{
						// Being below the cap with no due time means no cooldown is running, so a
						// fresh one is started and the game setup is refreshed.
						_mainPlayer.ExecuteTransaction(new SetLifeRefillOriginalCooldownTransaction());
						_commandFactory.Get<GameSetupUpdateCommand>().ExecuteAsync(TimeoutBehaviourType.Wait);
					}
				}
				else
				{
					//Player might be at full lives and with a DateTimeOfNewLife refill
					//we need to cleanup this state

					if (_mainPlayer.DateTimeOfNewLife != null)
					{
						_mainPlayer.ExecuteTransaction(new EmptyLifeRefillCooldownTransaction());
					}
				}
			}
		}

		public void Initialize()
		{
			_mainPlayer.DateTimeOfNewLifeChangedSignal.AddListener(OnDateTimeOfNewLifeChanged);
			_refillRoutine = Coroutines.CoroutineRunner.StartRoutine(MainLoop());
		}

		public void Reset()
		{
			if (_refillRoutine != null)
			{
				Coroutines.CoroutineRunner.StopRoutine(_refillRoutine);
			}
		}

		private void OnDateTimeOfNewLifeChanged(DateTime? newDateTime)
		{
			var time = GetTimeTillFullRefill();

			_localNotifications.Cancel(LocalNotifications.Type.LivesRefilled);

			if (time != null)
			{
				_localNotifications.Schedule(LocalNotifications.Type.LivesRefilled, time.Value.ToLocalTime());
			}
		}

		/// <summary>
		/// Returns when the last missing life arrives: the first comes at DateTimeOfNewLife and
		/// each further one a full interval later. With a cap of 5, 2 lives and due time T, three
		/// lives are missing, so it returns T plus two intervals. At or above the cap, or with no
		/// due time, it returns null and the caller schedules nothing.
		/// </summary>
		private DateTime? GetTimeTillFullRefill()
		{
			int numberOfLivesToRefill = DdConfiguration.Menu.Shop.MaxLivesForRegeneration - _mainPlayer.Lives.Amount;

			if (numberOfLivesToRefill <= 0 || _mainPlayer.DateTimeOfNewLife == null)
			{
				return null;
			}

			var livesNotificationsDate = _mainPlayer.DateTimeOfNewLife.Value;

			double lifeRefillSeconds = DdConfiguration.Menu.Shop.SecondsUntilNewLifeTotal;
			for (int i = 0; i < numberOfLivesToRefill - 1; i++)
			{
				livesNotificationsDate = livesNotificationsDate.AddSeconds(lifeRefillSeconds);
			}

			return livesNotificationsDate;
		}
	}
}
