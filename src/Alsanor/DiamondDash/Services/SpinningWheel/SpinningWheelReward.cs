/*
 * Describes one spinning-wheel slot as read from JSON: a rarity plus a rewards delta in which one
 * nullable field is expected to be set. GetRewardValue and the static GetRewardType walk the same
 * fixed order of those fields and stop at the first one that has a value, so the amount and the
 * type they report refer to the same field. The type lookup also consults a regular-events model,
 * upgrading color, black hole and super cube rewards to their enhanced types while a matching
 * event is active.
 */
using Newtonsoft.Json;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;

namespace Alsanor.DiamondDash.Services.SpinningWheel
{
    public class SpinningWheelReward
    {
        [JsonProperty("rarity")]
        public SpinningWheelRewardRarity Rarity;

        /// <summary>
        /// Filled from the "rewards" key; GetRewardValue and GetRewardType dereference it without a
        /// null check, so a slot must carry this key before either is called.
        /// </summary>
        [JsonProperty("rewards")]
        public MissionEoRCall.RewardsDelta RewardsDelta;

        public SpinningWheelReward() { }
        /// <summary>
        /// Copy constructor: the rarity is assigned directly, and a new delta object is built from
        /// the other's delta instead of sharing its reference.
        /// </summary>
        public SpinningWheelReward(SpinningWheelReward other)
        {
            Rarity = other.Rarity;
            RewardsDelta = new MissionEoRCall.RewardsDelta(other.RewardsDelta);
        }

        /// <summary>
        /// Returns the amount of the first set field in priority order: lives, gold, coins, the
        /// boost counts, the unlimited-second fields, then wood and diamond spins. Example:
        /// LivesDelta null and GoldDelta 50 gives 50 even if CoinsDelta is also set. When no field
        /// is set the result stays 0.
        /// </summary>
        public int GetRewardValue()
        {
            int rewardvalue = 0;
            if (RewardsDelta.LivesDelta.HasValue)
            {
                rewardvalue = RewardsDelta.LivesDelta.Value;
            }
            else if (RewardsDelta.GoldDelta.HasValue)
            {
                rewardvalue = RewardsDelta.GoldDelta.Value;
            }
            else if (RewardsDelta.CoinsDelta.HasValue)
            {
                rewardvalue = RewardsDelta.CoinsDelta.Value;
            }
            else if (RewardsDelta.BombBoostsDelta.HasValue)
            {
                rewardvalue = RewardsDelta.BombBoostsDelta.Value;
            }
            else if (RewardsDelta.TimeBoostsDelta.HasValue)
            {
                rewardvalue = RewardsDelta.TimeBoostsDelta.Value;
            }
            else if (RewardsDelta.ColorBoostsDelta.HasValue)
            {
                rewardvalue = RewardsDelta.ColorBoostsDelta.Value;
            }
            else if (RewardsDelta.BlackHoleBoostsDelta.HasValue)
            {
                rewardvalue = RewardsDelta.BlackHoleBoostsDelta.Value;
            }
            else if (RewardsDelta.SuperCubeBoostsDelta.HasValue)
            {
                rewardvalue = RewardsDelta.SuperCubeBoostsDelta.Value;
            }
            else if (RewardsDelta.UnlimitedSecondsLife.HasValue)
            {
                rewardvalue = RewardsDelta.UnlimitedSecondsLife.Value;
            }
            else if (RewardsDelta.UnlimitedSecondsBomb.HasValue)
            {
                rewardvalue = RewardsDelta.UnlimitedSecondsBomb.Value;
            }
            else if (RewardsDelta.UnlimitedSecondsTime.HasValue)
            {
                rewardvalue = RewardsDelta.UnlimitedSecondsTime.Value;
            }
            else if (RewardsDelta.UnlimitedSecondsColor.HasValue)
            {
                rewardvalue = RewardsDelta.UnlimitedSecondsColor.Value;
            }
            else if (RewardsDelta.UnlimitedSecondsBlackHole.HasValue)
            {
                rewardvalue = RewardsDelta.UnlimitedSecondsBlackHole.Value;
            }
            else if (RewardsDelta.UnlimitedSecondsSuperCube.HasValue)
            {
                rewardvalue = RewardsDelta.UnlimitedSecondsSuperCube.Value;
            }
            else if (RewardsDelta.WoodSpinDelta.HasValue)
            {
                rewardvalue = RewardsDelta.WoodSpinDelta.Value;
            }
            else if (RewardsDelta.DiamondSpinDelta.HasValue)
            {
                rewardvalue = RewardsDelta.DiamondSpinDelta.Value;
            }

            return rewardvalue;
        }

        /// <summary>
        /// Instance form that classifies this reward's own delta through the static overload.
        /// </summary>
        public RewardType GetRewardType(IRegularEventsModel regularEventsModel)
        {
            return GetRewardType(regularEventsModel, RewardsDelta);
        }

        /// <summary>
        /// Static so any rewards delta can be classified without a wheel reward instance. Its
        /// branch order must match GetRewardValue; reordering one without the other would pair an
        /// amount with the wrong type whenever several fields are set. The events model is only
        /// dereferenced in the color, black hole and super cube branches.
        /// </summary>
        public static RewardType GetRewardType(IRegularEventsModel regularEventsModel, MissionEoRCall.RewardsDelta rewardsDelta)
        {
            // None is returned when no field is set, matching the 0 from GetRewardValue.
            RewardType rewardType = RewardType.None;
            if (rewardsDelta.LivesDelta.HasValue)
            {
                rewardType = RewardType.Lives;
            }
            else if (rewardsDelta.GoldDelta.HasValue)
            {
                rewardType = RewardType.Gold;
            }
            else if (rewardsDelta.CoinsDelta.HasValue)
            {
                rewardType = RewardType.Coins;
            }
            else if (rewardsDelta.BombBoostsDelta.HasValue)
            {
                rewardType = RewardType.Bomb;
            }
            else if (rewardsDelta.TimeBoostsDelta.HasValue)
            {
                rewardType = RewardType.Time;
            }
            else if (rewardsDelta.ColorBoostsDelta.HasValue)
            {
                rewardType = RewardType.Color;
                // With the empowered color event active a color boost is reported as
                // EnhancedColor; the amount from GetRewardValue is unchanged.
                if (regularEventsModel.IsEventActive(RegularEventType.EmpoweredColor))
                    rewardType = RewardType.EnhancedColor;
            }
            else if (rewardsDelta.BlackHoleBoostsDelta.HasValue)
            {
                rewardType = RewardType.Hole;
                // Either of the two empowered hole events is enough to upgrade the type to
                // EnhancedHole.
                if (regularEventsModel.IsEventActive(RegularEventType.EmpoweredHoleBinary) ||
                    regularEventsModel.IsEventActive(RegularEventType.EmpoweredHoleSuperNova))
                    rewardType = RewardType.EnhancedHole;
            }
            else if (rewardsDelta.SuperCubeBoostsDelta.HasValue)
            {
                rewardType = RewardType.Sort;
                // Same upgrade rule for super cube boosts, which map to the Sort types.
                if (regularEventsModel.IsEventActive(RegularEventType.EmpoweredCube))
                    rewardType = RewardType.EnhancedSort;
            }
            else if (rewardsDelta.UnlimitedSecondsLife.HasValue)
            {
                rewardType = RewardType.UnlimitedLife;
            }
            else if (rewardsDelta.UnlimitedSecondsBomb.HasValue)
            {
                rewardType = RewardType.UnlimitedBomb;
            }
            else if (rewardsDelta.UnlimitedSecondsTime.HasValue)
            {
                rewardType = RewardType.UnlimitedTime;
            }
            else if (rewardsDelta.UnlimitedSecondsColor.HasValue)
            {
                rewardType = RewardType.UnlimitedColor;
            }
            else if (rewardsDelta.UnlimitedSecondsBlackHole.HasValue)
            {
                rewardType = RewardType.UnlimitedHole;
            }
            else if (rewardsDelta.UnlimitedSecondsSuperCube.HasValue)
            {
                rewardType = RewardType.UnlimitedSort;
            }
            else if (rewardsDelta.WoodSpinDelta.HasValue)
            {
                rewardType = RewardType.WoodSpin;
            }
            else if (rewardsDelta.DiamondSpinDelta.HasValue)
            {
                rewardType = RewardType.DiamondSpin;
            }

            return rewardType;
        }
    }
}
