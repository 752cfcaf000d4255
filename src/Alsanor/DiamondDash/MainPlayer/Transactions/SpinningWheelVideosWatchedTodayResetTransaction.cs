/*
 * Zeroes the wooden wheel's count of videos watched today. Tickets, the stored reset time and the
 * next video spin time are left untouched.
 */
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class SpinningWheelVideosWatchedTodayResetTransaction : MainPlayerModelTransaction
    {
        public override void Execute(MainPlayer mainPlayer)
        {
            Debug.Log("SpinningWheelVideosWatchedTodayResetTransaction");
            SpinningWheelWoodInventory spinningWheelWoodInventoryData = mainPlayer.GetSpinningWheelWoodInventoryData();
            spinningWheelWoodInventoryData.VideosWatchedToday = 0;
        }
    }
}
