/*
 * Sets the next-life time to now plus the full configured interval, discarding any earlier pending
 * time. The refill-one-life transaction instead counts forward from the pending time.
 */
using System;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Utils;
using D = Alsanor.DiamondDash.Utils.WooDebug;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class SetLifeRefillOriginalCooldownTransaction : MainPlayerModelTransaction
    {
        public override void Execute(MainPlayer mainPlayer)
        {
            D.Log("[Lives] Resetting life refill cooldown to 8 minutes");
            DateTime dateTimeOfNewLife = DateTime.UtcNow.AddSeconds(DdConfiguration.Menu.Shop.SecondsUntilNewLifeTotal);
            mainPlayer.SetDateTimeOfNewLife(dateTimeOfNewLife);
        }
    }
}
