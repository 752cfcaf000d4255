/*
 * Adds one life and moves the next-life time forward by the full configured interval. It counts
 * from the pending time if one is set, otherwise from now.
 */
namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    using System;
    using UnityEngine;
    using Alsanor.DiamondDash.Foundation;

    public class RefillOneLifeAndResetCooldownTransaction : MainPlayerModelTransaction
    {
        public override void Execute(MainPlayer mainPlayer)
        {
            Debug.Log("[Lives] Refilling one life and resetting cooldown");
            mainPlayer.LivesData.Add(1);
            // If a refill was already due at some time T, the new time is T plus the interval, not
            // now plus the interval.
            DateTime dateTime = mainPlayer.DateTimeOfNewLife ?? DateTime.UtcNow;
            mainPlayer.SetDateTimeOfNewLife(dateTime.AddSeconds(DdConfiguration.Menu.Shop.SecondsUntilNewLifeTotal));
        }
    }
}
