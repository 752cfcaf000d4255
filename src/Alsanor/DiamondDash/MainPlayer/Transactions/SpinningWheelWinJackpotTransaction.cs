/*
 * Counts one jackpot win on the given wheel by incrementing its jackpots-won counter. No resources
 * are granted and the jackpot bar is not touched here; the spin transaction resets the bar.
 */
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.Models;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class SpinningWheelWinJackpotTransaction : MainPlayerModelTransaction
    {
        private readonly WheelType _wheelType;

        public SpinningWheelWinJackpotTransaction(WheelType wheelType)
        {
            _wheelType = wheelType;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            Debug.Log("AdWheelWinJackpotTransaction");
            SpinningWheelInventory spinningWheelInventoryData = mainPlayer.GetSpinningWheelInventoryData(_wheelType);
            spinningWheelInventoryData.JackpotsWonCounter++;
        }
    }
}
