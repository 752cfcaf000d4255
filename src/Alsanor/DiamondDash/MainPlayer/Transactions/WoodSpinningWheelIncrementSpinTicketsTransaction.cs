/*
 * Grants one wood spinning wheel ticket and clears the inventory's next free spin time in a single
 * transaction.
 */
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;

namespace Alsanor.DiamondDash.MainPlayer.Transactions {
	public class WoodSpinningWheelIncrementSpinTicketsTransaction : MainPlayerModelTransaction {
		public override void Execute (MainPlayer mainPlayer) {
			SpinningWheelWoodInventory inventory = mainPlayer.GetSpinningWheelWoodInventoryData ();

			inventory.NextFreeSpinTime = null;
			inventory.SetSpinTickets(inventory.GetSpinTickets() + 1);
		}
	}
}
