/*
 * Deducts a caller-given gold amount to finish a mission by paying; the player save is flagged by
 * ExecuteTransaction afterwards, and no mission state is changed here.
 */
namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
	using GameResources;
	using UnityEngine;

	public class CompleteMissionByPayingTransaction : MainPlayerModelTransaction
	{
		private readonly int _goldAmount;

		public CompleteMissionByPayingTransaction(int goldAmount)
		{
			_goldAmount = goldAmount;
		}

		public override void Execute(MainPlayer mainPlayer)
		{
			var hadEnoughCurrency = mainPlayer.Gold.HasEnough(_goldAmount);
			Debug.Log(string.Format("Complete mission transaction for {0} gold", _goldAmount));
			mainPlayer.GoldData.Subtract(_goldAmount);
		}
	}
}
