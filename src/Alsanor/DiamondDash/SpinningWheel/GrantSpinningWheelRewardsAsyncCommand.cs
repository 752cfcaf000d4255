/*
 * Sends a spin's reward delta to the backend. Only when that call succeeds does it apply the local
 * delta to the player, track the spin and track any gold spend.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash.SpinningWheel
{
	public class GrantSpinningWheelRewardsAsyncCommand : BaseAsyncCommand
	{
		[Inject]
		[UsedImplicitly]
		private IBackend _backend;

		[Inject]
		[UsedImplicitly]
		private IMainPlayer _mainPlayer;

		public bool Successful;

		/// <summary>
		/// Send the reward to the BE but yield on a "reward" value provided by the FE.
		/// </summary>
		public IEnumerator Run(MissionEoRCall.RewardsDelta reward, MissionEoRCall.RewardsDelta rewardBE, WheelType wheelType, TimeoutBehaviourType timeoutBehaviourType)
		{
			MissionEoRCall grantCall = new MissionEoRCall(rewardBE);

			yield return _backend.Request(grantCall, timeoutBehaviourType);

			// On a backend error nothing is applied and Successful stays false.
			if (grantCall.IsError)
			{
				Debug.LogWarning("Spinning wheel: error sending backend call");
				yield break;
			}

			_mainPlayer.ExecuteTransaction(new SpinningWheelRewardsTransaction(reward));
			TrackingCalls.TrackingCalls.TrackSpin(_mainPlayer, reward, wheelType);
			
			// Cost is the local gold minus the backend gold. Local 3 and backend -2 give 5, which
			// is tracked as a gold spend; equal deltas give 0 and nothing is tracked.
			var goldBE = rewardBE.GoldDelta.GetValueOrDefault(0);
			var gold = reward.GoldDelta.GetValueOrDefault(0);
			var cost = gold - goldBE;
			if (cost > 0)
			{
				TrackingCalls.TrackingCalls.TrackSpend("spin", wheelType.ToString(), 1, GameResources.ResourceType.Gold, cost);
			}

			Successful = true;
		}
	}
}
