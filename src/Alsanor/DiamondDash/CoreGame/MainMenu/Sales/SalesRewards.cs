/*
 * Turns a backend rewards delta into a map from reward type to amount for the sales screen. The
 * constructor stores the delta and immediately fills Rewards, so both properties are set as soon
 * as an instance exists and can only be changed from inside the class. Only fields of the delta
 * that have a value produce an entry, and absent fields are left out rather than stored as zero.
 * For the color, black hole and super cube boosts, the events model is queried once, at
 * construction, and decides whether the plain or the enhanced reward type is used.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Sales
{
    public class SalesRewards
    {
        public SalesRewards(MissionEoRCall.RewardsDelta rewardsDelta, IRegularEventsModel regularEventsModel)
        {
            RewardsDelta = rewardsDelta;
            Initialize(regularEventsModel);
        }

        public MissionEoRCall.RewardsDelta RewardsDelta { get; private set; }
        public Dictionary<RewardType, int> Rewards { get; private set; }


        /// <summary>
        /// Checks each nullable field of the delta in turn and adds an entry only when it HasValue,
        /// so a delta with no values yields an empty but non-null dictionary.
        /// </summary>
        private void Initialize(IRegularEventsModel regularEventsModel)
        {
            Rewards = new Dictionary<RewardType, int>();

            if (RewardsDelta.LivesDelta.HasValue)
            {
                Rewards.Add(RewardType.Lives, RewardsDelta.LivesDelta.Value);
            }

            if (RewardsDelta.GoldDelta.HasValue)
            {
                Rewards.Add(RewardType.Gold, RewardsDelta.GoldDelta.Value);
            }

            if (RewardsDelta.CoinsDelta.HasValue)
            {
                Rewards.Add(RewardType.Coins, RewardsDelta.CoinsDelta.Value);
            }

            if (RewardsDelta.BombBoostsDelta.HasValue)
            {
                Rewards.Add(RewardType.Bomb, RewardsDelta.BombBoostsDelta.Value);
            }

            if (RewardsDelta.TimeBoostsDelta.HasValue)
            {
                Rewards.Add(RewardType.Time, RewardsDelta.TimeBoostsDelta.Value);
            }

            if (RewardsDelta.ColorBoostsDelta.HasValue)
            {
                // The key depends on event state at construction: with EmpoweredColor active, an
                // amount of 3 is stored under EnhancedColor instead of Color. A later change of
                // event state does not alter an existing instance.
                var colorRewardType = RewardType.Color;
                if (regularEventsModel.IsEventActive(RegularEventType.EmpoweredColor))
                {
                    colorRewardType = RewardType.EnhancedColor;
                }

                Rewards.Add(colorRewardType, RewardsDelta.ColorBoostsDelta.Value);
            }

            if (RewardsDelta.BlackHoleBoostsDelta.HasValue)
            {
                var holeRewardType = RewardType.Hole;
                // Either of the two hole events switches the key to EnhancedHole, and with both
                // active there is still a single entry.
                if (regularEventsModel.IsEventActive(RegularEventType.EmpoweredHoleBinary) ||
                    regularEventsModel.IsEventActive(RegularEventType.EmpoweredHoleSuperNova))
                {
                    holeRewardType = RewardType.EnhancedHole;
                }

                Rewards.Add(holeRewardType, RewardsDelta.BlackHoleBoostsDelta.Value);
            }

            if (RewardsDelta.SuperCubeBoostsDelta.HasValue)
            {
                var cubeRewardType = RewardType.Sort;
                if (regularEventsModel.IsEventActive(RegularEventType.EmpoweredCube))
                {
                    cubeRewardType = RewardType.EnhancedSort;
                }

                Rewards.Add(cubeRewardType, RewardsDelta.SuperCubeBoostsDelta.Value);
            }

            // The unlimited entries carry the seconds values from the delta as their amounts, in
            // the same int-valued map as the count rewards.
            if (RewardsDelta.UnlimitedSecondsLife.HasValue)
            {
                Rewards.Add(RewardType.UnlimitedLife, RewardsDelta.UnlimitedSecondsLife.Value);
            }

            if (RewardsDelta.UnlimitedSecondsBomb.HasValue)
            {
                Rewards.Add(RewardType.UnlimitedBomb, RewardsDelta.UnlimitedSecondsBomb.Value);
            }

            if (RewardsDelta.UnlimitedSecondsTime.HasValue)
            {
                Rewards.Add(RewardType.UnlimitedTime, RewardsDelta.UnlimitedSecondsTime.Value);
            }

            if (RewardsDelta.UnlimitedSecondsColor.HasValue)
            {
                Rewards.Add(RewardType.UnlimitedColor, RewardsDelta.UnlimitedSecondsColor.Value);
            }

            if (RewardsDelta.UnlimitedSecondsBlackHole.HasValue)
            {
                Rewards.Add(RewardType.UnlimitedHole, RewardsDelta.UnlimitedSecondsBlackHole.Value);
            }

            if (RewardsDelta.UnlimitedSecondsSuperCube.HasValue)
            {
                Rewards.Add(RewardType.UnlimitedSort, RewardsDelta.UnlimitedSecondsSuperCube.Value);
            }

            if (RewardsDelta.WoodSpinDelta.HasValue)
            {
                Rewards.Add(RewardType.WoodSpin, RewardsDelta.WoodSpinDelta.Value);
            }

            if (RewardsDelta.DiamondSpinDelta.HasValue)
            {
                Rewards.Add(RewardType.DiamondSpin, RewardsDelta.DiamondSpinDelta.Value);
            }
        }
    }
}
