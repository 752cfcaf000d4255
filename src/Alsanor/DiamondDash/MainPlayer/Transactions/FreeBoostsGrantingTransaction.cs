/*
 * Adds the boost deltas from a mission end-of-round reward to the player's boost Resources.
 * Execute copies the five boost deltas into a new RewardsDelta, asks RewardsDeltaHelper to pair
 * them with the player's matching resource data, and adds each delta to its resource.
 */
namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
	using Backend.Calls;
	using Utils;
	using UnityEngine;

	/// <summary>
	/// FreeBoostsGrantingTransaction
	/// Applies changes to free boost values based on the given rewards delta.
	/// </summary>
	public class FreeBoostsGrantingTransaction : MainPlayerModelTransaction
	{
		/// -------------------------------------------------------------------
		/// Private Properties
		/// -------------------------------------------------------------------

		private readonly MissionEoRCall.RewardsDelta _rewardsDelta;

		/// -------------------------------------------------------------------
		/// Public Methods
		/// -------------------------------------------------------------------

		public FreeBoostsGrantingTransaction(MissionEoRCall.RewardsDelta rewardsDelta)
		{
			_rewardsDelta = rewardsDelta;
		}

		public override void Execute(MainPlayer mainPlayer)
		{
			Debug.Log("Updating / granting free boosts rewards.");

			// The copy carries only the five boost deltas from the given object, so the helper
			// sees no other reward values from it.
			var rewardsDelta = new MissionEoRCall.RewardsDelta();
			rewardsDelta.BombBoostsDelta = _rewardsDelta.BombBoostsDelta;
			rewardsDelta.TimeBoostsDelta = _rewardsDelta.TimeBoostsDelta;
			rewardsDelta.ColorBoostsDelta = _rewardsDelta.ColorBoostsDelta;
			rewardsDelta.BlackHoleBoostsDelta = _rewardsDelta.BlackHoleBoostsDelta;
			rewardsDelta.SuperCubeBoostsDelta = _rewardsDelta.SuperCubeBoostsDelta;

			var resourceDataEntries = RewardsDeltaHelper.GetRewardResourceDataEntries(mainPlayer, rewardsDelta);

			foreach (var rewardResourceDataEntry in resourceDataEntries)
			{
				rewardResourceDataEntry.MainPlayerResourceData.Add(rewardResourceDataEntry.Delta);
			}
		}
	}
}
