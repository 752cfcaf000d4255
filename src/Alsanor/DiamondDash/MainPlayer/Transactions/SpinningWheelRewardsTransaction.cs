/*
 * Applies a spinning wheel reward delta to the player. Resource deltas come from
 * RewardsDeltaHelper, which pairs each affected player resource with its delta. Spin ticket deltas
 * are added to the wooden and diamond wheels. Unlimited durations then extend the end times of
 * five boost kinds and of lives. Every optional part of the delta that is null is skipped, so a
 * delta with only coins touches nothing else.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    using RewardRD = RewardsDeltaHelper.RewardResourceDataEntry;

    public class SpinningWheelRewardsTransaction : MainPlayerModelTransaction
    {
        private readonly MissionEoRCall.RewardsDelta _rewardsDelta;

        public SpinningWheelRewardsTransaction(MissionEoRCall.RewardsDelta rewardsDelta)
        {
            _rewardsDelta = rewardsDelta;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            Debug.Log("Updating with spinning wheel rewards");
            // The helper decides which resources appear. Each listed entry gets its delta added,
            // so a delta of 0 changes nothing and a negative delta lowers the amount.
            List<RewardRD> entries = RewardsDeltaHelper.GetRewardResourceDataEntries(mainPlayer, _rewardsDelta);
            foreach (var entry in entries)
            {
                entry.MainPlayerResourceData.Add(entry.Delta);
            }
            // Tickets are read, summed and written back. For example, 3 wooden tickets with a
            // delta of 2 become 5.
            if (_rewardsDelta.WoodSpinDelta != null)
            {
                SpinningWheelInventory spinningWheelData =
                    mainPlayer.GetSpinningWheelInventoryData(WheelType.WoodenWheel);
                spinningWheelData.SetSpinTickets(spinningWheelData.GetSpinTickets() + _rewardsDelta.WoodSpinDelta.Value);
            }
            // Handled separately from the wooden wheel, so a delta can change one wheel's tickets
            // without the other's.
            if (_rewardsDelta.DiamondSpinDelta != null)
            {
                SpinningWheelInventory spinningWheelData =
                    mainPlayer.GetSpinningWheelInventoryData(WheelType.DiamondWheel);
                spinningWheelData.SetSpinTickets(spinningWheelData.GetSpinTickets() +
                                                 _rewardsDelta.DiamondSpinDelta.Value);
            }

            // Taken once, so every unlimited extension below is measured from the same instant.
            long secondsSince1970 = DateTimeUtils.GetSecondsSince1970();
            if (_rewardsDelta.UnlimitedSecondsBomb != null)
            {
                // Receives both the current epoch seconds and the duration, so the resource itself
                // decides how the duration combines with any existing end date.
                mainPlayer.GetBoostData(BoostType.BaseType.MysticBomb)
                    .AddToUnlimitedEndDate(secondsSince1970, _rewardsDelta.UnlimitedSecondsBomb.Value);
            }

            if (_rewardsDelta.UnlimitedSecondsTime != null)
            {
                mainPlayer.GetBoostData(BoostType.BaseType.TimeBonus)
                    .AddToUnlimitedEndDate(secondsSince1970, _rewardsDelta.UnlimitedSecondsTime.Value);
            }

            if (_rewardsDelta.UnlimitedSecondsColor != null)
            {
                mainPlayer.GetBoostData(BoostType.BaseType.ColorSplash)
                    .AddToUnlimitedEndDate(secondsSince1970, _rewardsDelta.UnlimitedSecondsColor.Value);
            }

            if (_rewardsDelta.UnlimitedSecondsBlackHole != null)
            {
                mainPlayer.GetBoostData(BoostType.BaseType.BlackHole)
                    .AddToUnlimitedEndDate(secondsSince1970, _rewardsDelta.UnlimitedSecondsBlackHole.Value);
            }

            if (_rewardsDelta.UnlimitedSecondsSuperCube != null)
            {
                mainPlayer.GetBoostData(BoostType.BaseType.SuperCube)
                    .AddToUnlimitedEndDate(secondsSince1970, _rewardsDelta.UnlimitedSecondsSuperCube.Value);
            }

            if (_rewardsDelta.UnlimitedSecondsLife != null)
            {
                // Lives use the same unlimited end-date mechanism as boosts, but through LivesData
                // rather than GetBoostData.
                mainPlayer.LivesData.AddToUnlimitedEndDate(secondsSince1970, _rewardsDelta.UnlimitedSecondsLife.Value);
            }
        }
    }
}
