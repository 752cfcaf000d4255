/*
 * Charges the wheel's gold price through GrantSpinningWheelRewardsAsyncCommand, passing the same
 * negative gold delta as both the local and the backend reward.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash.SpinningWheel
{
	public class PayGoldToSpinAsyncCommand : BaseAsyncCommand
	{
		[Inject]
		[UsedImplicitly]
		private CommandFactory _commandFactory;

		public bool Successful { get; private set; }

		public IEnumerator Run(WheelType spinningWheelType, TimeoutBehaviourType timeoutBehaviourType)
		{
			GrantSpinningWheelRewardsAsyncCommand subtractGoldCommand = _commandFactory.Get<GrantSpinningWheelRewardsAsyncCommand>();

			int requiredGold = SpinningWheelRoot.GetRequiredGoldToSpin(spinningWheelType);

			// Both sides get the same delta: for a price of 5 both carry -5, so the inner command
			// computes a cost of 0 and tracks nothing, and this command tracks the spend itself.
			MissionEoRCall.RewardsDelta reward = new MissionEoRCall.RewardsDelta
												 {
													 GoldDelta = -requiredGold
												 };

			yield return subtractGoldCommand.Run(reward, reward, spinningWheelType, timeoutBehaviourType);

			TrackingCalls.TrackingCalls.TrackSpend("spin", spinningWheelType.ToString(), 1, ResourceType.Gold, requiredGold);
			Successful = subtractGoldCommand.Successful;
		}
	}
}
