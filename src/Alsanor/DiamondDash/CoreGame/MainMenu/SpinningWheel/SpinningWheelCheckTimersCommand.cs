/*
 * Refreshes the wooden spinning wheel timers for the main player against the current UTC time. It
 * resets the videos-watched-today count once its reset time has passed. It grants a spin ticket
 * when the next free spin time has been reached and cancels the pending free wooden spin
 * notification.
 */
using System;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services.Notifications;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    public class SpinningWheelCheckTimersCommand : BaseCommand
    {
        [Inject]
        private IMainPlayer _mainPlayer;
        [Inject]
        private LocalNotifications _localNotifications;

        public void Execute()
        {
            ISpinningWheelWoodInventory woodInventory = _mainPlayer.SpinningWheelWoodInventory;

            //Check videos watched today
            if (woodInventory.GetVideosWatchedToday() > 0 && woodInventory.GetNextVideosWatchedResetTime() <= DateTime.UtcNow)
            {
                // Skipped when the count is already zero, so an expired reset time on its own
                // triggers nothing.
                _mainPlayer.ExecuteTransaction(new SpinningWheelVideosWatchedTodayResetTransaction());
            }

            //Check spin tickets
            if (woodInventory.GetNextFreeSpinTime() != null)
            {
                DateTime? nextSpin = woodInventory.GetNextFreeSpinTime();
                if (nextSpin.HasValue && nextSpin.Value <= DateTime.UtcNow)
                {
                    _mainPlayer.ExecuteTransaction(new WoodSpinningWheelIncrementSpinTicketsTransaction());
                    // The notification is cancelled only when a ticket was just granted in this
                    // call.
                    _localNotifications.Cancel(LocalNotifications.Type.FreeWoodenSpin);
                }
            }
        }
    }
}
