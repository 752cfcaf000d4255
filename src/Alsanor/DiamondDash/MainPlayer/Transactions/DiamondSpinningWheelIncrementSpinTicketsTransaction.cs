/*
 * Grants one diamond-wheel spin ticket by reading the current count and writing it back increased
 * by one, so 2 becomes 3.
 */
namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
	using CoreGame.MainMenu.SpinningWheel;
	using UnityEngine;

	public class DiamondSpinningWheelIncrementSpinTicketsTransaction : MainPlayerModelTransaction
	{
		public DiamondSpinningWheelIncrementSpinTicketsTransaction() { }

		public override void Execute(MainPlayer mainPlayer)
		{
			Debug.Log("DiamondSpinningWheelIncrementSpinTicketsTransaction");
			var inventory = mainPlayer.GetSpinningWheelDiamondInventoryData();
			inventory.SetSpinTickets(inventory.GetSpinTickets() + 1);
		}
	}
}
