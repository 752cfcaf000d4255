/*
 * Starts a double-XP window that ends 120 minutes after the current UTC time. Running it again
 * restarts the window from now rather than extending it.
 */
using System;
using Alsanor.DiamondDash.Utils;
using TC = Alsanor.DiamondDash.TrackingCalls.TrackingCalls;
using D = Alsanor.DiamondDash.Utils.WooDebug;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class SetDoubleXpDateTransaction : MainPlayerModelTransaction
    {
        public override void Execute(MainPlayer mainPlayer)
        {
            mainPlayer.DoubleXpEndDateTime = DateTime.UtcNow.AddMinutes(120);
        }
    }
}
