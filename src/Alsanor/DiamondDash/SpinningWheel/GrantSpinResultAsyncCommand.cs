/*
 * Applies a rolled spin result. The reward goes to the backend and to the player through
 * GrantSpinningWheelRewardsAsyncCommand. On success, a won jackpot also advances the matching
 * jackpot mission and is applied locally. Successful mirrors the backend outcome, and Finished
 * marks the end for callers that poll instead of yielding.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash.SpinningWheel
{
	public class GrantSpinResultAsyncCommand : BaseAsyncCommand
	{
		[Inject]
		[UsedImplicitly]
		private CommandFactory _commandFactory;

		[Inject]
		[UsedImplicitly]
		private IMainPlayer _mainPlayer;

		[Inject]
		[UsedImplicitly]
		private IMissionsManager _missionsManager;

		public bool Successful;

		public bool Finished { get; private set; }

		public Coroutine ExecuteAsync(SpinningWheelSpinResult spinResult, WheelType wheelType)
		{
			return StartCoroutine(Run(spinResult, wheelType));
		}
		
		public IEnumerator Run(SpinningWheelSpinResult spinResult, WheelType wheelType)
		{
			GrantSpinningWheelRewardsAsyncCommand grantRewardCommand = _commandFactory.Get<GrantSpinningWheelRewardsAsyncCommand>();
			// The local and backend deltas differ when a jackpot was won, because the backend one
			// already holds it. Timed-out calls are discarded from the queue.
			yield return grantRewardCommand.Run(spinResult.Reward.RewardsDelta, spinResult.RewardBE.RewardsDelta, wheelType, TimeoutBehaviourType.DiscardFromQueue);

			Successful = grantRewardCommand.Successful;

			// A failed grant skips the jackpot entirely, so mission progress and jackpot
			// transactions happen only after a backend success.
			if (Successful && spinResult.JackpotDelta != null)
			{
				_missionsManager.ProgressTracker.TrackProgress((wheelType == WheelType.DiamondWheel ? MissionType.MissionSpinDiamondJackpot : MissionType.MissionSpinWoodJackpot), 1);
				_missionsManager.SaveIfDirty();

				_mainPlayer.ExecuteTransaction(new SpinningWheelRewardsTransaction(spinResult.JackpotDelta));
				_mainPlayer.ExecuteTransaction(new SpinningWheelWinJackpotTransaction(wheelType));
			}

			// Set on success and failure alike.
			Finished = true;
		}
	}
}
