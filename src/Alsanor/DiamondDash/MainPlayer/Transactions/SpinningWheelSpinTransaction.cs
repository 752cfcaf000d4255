/*
 * Records one spin of a wheel. A free or video spin uses up a ticket, and every spin advances the
 * wheel's jackpot bar. The bar wraps to zero once it reaches the configured spin count. For the
 * wooden wheel, the first spin with no free-spin time pending starts the free-spin cooldown and
 * schedules a local notification for when it ends.
 */
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Notifications;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class SpinningWheelSpinTransaction : MainPlayerModelTransaction
    {
        /// <summary>
        /// Must be injected before a wooden wheel spin reaches the scheduling step.
        /// </summary>
        [Inject] private LocalNotifications _localNotifications;

        private readonly WheelType _wheelType;
        private readonly SpinningWheelSpinningType _spinType;

        public SpinningWheelSpinTransaction(WheelType wheelType, SpinningWheelSpinningType spinType)
        {
            _wheelType = wheelType;
            _spinType = spinType;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            Debug.Log("Spin transaction for " + _wheelType);
            SpinningWheelInventory spinningWheelInventoryData = mainPlayer.GetSpinningWheelInventoryData(_wheelType);
            // Other spin types leave the tickets alone. The Max clamp keeps the count at zero, so
            // a spin with 0 tickets stays at 0 instead of going to -1.
            if (_spinType == SpinningWheelSpinningType.FreeSpin ||
                _spinType == SpinningWheelSpinningType.WatchVideo)
            {
                spinningWheelInventoryData.SetSpinTickets(Mathf.Max(spinningWheelInventoryData.GetSpinTickets() - 1, 0));
            }
            spinningWheelInventoryData.JackpotBarCounter++;
            if (_wheelType == WheelType.WoodenWheel)
            {
                SpinningWheelWoodInventory spinningWheelWoodInventoryData = mainPlayer.GetSpinningWheelWoodInventoryData();
                // A pending free-spin time is left as it is, so repeated spins do not restart the
                // cooldown or schedule duplicate notifications.
                if (spinningWheelWoodInventoryData.GetNextFreeSpinTime() == null)
                {
                    var timeToNextFreeSpin = System.DateTime.UtcNow.AddSeconds(DdConfiguration.Menu.SpinningWheel.FreeSpinResetDurationInSeconds);
                    spinningWheelWoodInventoryData.NextFreeSpinTime = timeToNextFreeSpin;
                    _localNotifications.Schedule(LocalNotifications.Type.FreeWoodenSpin, timeToNextFreeSpin);
                }
            }
            // Checked after the increment. With a threshold of N, a counter at N-1 becomes N and
            // then wraps to 0, and any value already above N wraps as well.
            if (spinningWheelInventoryData.JackpotBarCounter >= DdConfiguration.Menu.SpinningWheel.JackpotSpinsCount)
            {
                spinningWheelInventoryData.JackpotBarCounter = 0;
            }
        }
    }
}
