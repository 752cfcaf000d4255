/*
 * Rewards one watched video on the wooden wheel. It grants one spin ticket, increments the
 * videos-watched-today count, and stores the next video spin time and the next daily reset time
 * exactly as the caller computed them.
 */
using System;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.Models;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class SpinningWheelVideoRewardTransaction : MainPlayerModelTransaction
    {
        private readonly DateTime _nextVideoSpinTime;
        private readonly DateTime _nextVideosWatchedResetTime;

        public SpinningWheelVideoRewardTransaction(DateTime nextVideoSpinTime, DateTime nextVideosWatchedResetTime)
        {
            _nextVideoSpinTime = nextVideoSpinTime;
            _nextVideosWatchedResetTime = nextVideosWatchedResetTime;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            Debug.Log("AdWheelVideoRewardTransaction");
            SpinningWheelWoodInventory spinningWheelWoodInventoryData = mainPlayer.GetSpinningWheelWoodInventoryData();
            // The ticket is added as read-plus-one, so 2 tickets become 3.
            spinningWheelWoodInventoryData.SetSpinTickets(spinningWheelWoodInventoryData.GetSpinTickets() + 1);
            spinningWheelWoodInventoryData.NextVideosWatchedResetTime = _nextVideosWatchedResetTime;
            spinningWheelWoodInventoryData.VideosWatchedToday++;
            spinningWheelWoodInventoryData.NextVideoSpinTime = _nextVideoSpinTime;
        }
    }
}
