/*
 * Applies a purchased reward of one type to the main player when the transaction executes. Counted
 * rewards such as currency, lives, boosts and spin tickets are narrowed to int and added to the
 * matching store. Unlimited rewards extend an end date measured from the current time. The stored
 * type picks exactly one branch, and types without a branch are only logged.
 */
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class UpdateResourcesAfterIapTransaction : MainPlayerModelTransaction
    {
        private readonly RewardType _resType;
        /// <summary>
        /// Held as long because the unlimited branches pass it unchanged to AddToUnlimitedEndDate.
        /// The counted branches narrow it to int first.
        /// </summary>
        private readonly long _quantity;

        public UpdateResourcesAfterIapTransaction(RewardType resType, long quantity)
        {
            _resType = resType;
            _quantity = quantity;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            // Read once before the switch, but only the unlimited branches use it, as the base
            // passed to AddToUnlimitedEndDate together with the quantity.
            var timeNow = DateTimeUtils.GetSecondsSince1970();
            switch (_resType)
            {
                case RewardType.Gold:
                    mainPlayer.GoldData.Add((int) _quantity);
                    break;
                case RewardType.Coins:
                    mainPlayer.CoinsData.Add((int) _quantity);
                    break;
                case RewardType.Lives:
                    mainPlayer.LivesData.Add((int) _quantity);
                    break;
                case RewardType.Bomb:
                    mainPlayer.GetBoostData(BoostType.BaseType.MysticBomb).Add((int) _quantity);
                    break;
                case RewardType.Time:
                    mainPlayer.GetBoostData(BoostType.BaseType.TimeBonus).Add((int) _quantity);
                    break;
                // The plain and enhanced variants of a boost fall into the same branch, so both
                // add to one boost counter. A purchase of 3 EnhancedColor and one of 3 Color each
                // raise ColorSplash by 3.
                case RewardType.EnhancedColor:
                case RewardType.Color:
                    mainPlayer.GetBoostData(BoostType.BaseType.ColorSplash).Add((int) _quantity);
                    break;
                case RewardType.EnhancedHole:
                case RewardType.Hole:
                    mainPlayer.GetBoostData(BoostType.BaseType.BlackHole).Add((int) _quantity);
                    break;
                case RewardType.Sort:
                case RewardType.EnhancedSort:
                    mainPlayer.GetBoostData(BoostType.BaseType.SuperCube).Add((int) _quantity);
                    break;
                // Spin tickets go directly into the wheel inventory's SpinTickets property instead
                // of through an Add call. The wood and diamond wheels keep separate inventories.
                case RewardType.WoodSpin:
                    mainPlayer.GetSpinningWheelWoodInventoryData().SpinTickets += (int) _quantity;
                    break;
                case RewardType.DiamondSpin:
                    mainPlayer.GetSpinningWheelDiamondInventoryData().SpinTickets += (int) _quantity;
                    break;
                // Unlimited rewards leave the boost or lives count untouched. They only change the
                // unlimited end date, computed from timeNow and the quantity.
                case RewardType.UnlimitedBomb:
                    mainPlayer.GetBoostData(BoostType.BaseType.MysticBomb).AddToUnlimitedEndDate(timeNow, _quantity);
                    break;
                case RewardType.UnlimitedColor:
                    mainPlayer.GetBoostData(BoostType.BaseType.ColorSplash).AddToUnlimitedEndDate(timeNow, _quantity);
                    break;
                case RewardType.UnlimitedHole:
                    mainPlayer.GetBoostData(BoostType.BaseType.BlackHole).AddToUnlimitedEndDate(timeNow, _quantity);
                    break;
                case RewardType.UnlimitedLife:
                    mainPlayer.LivesData.AddToUnlimitedEndDate(timeNow, _quantity);
                    break;
                case RewardType.UnlimitedSort:
                    mainPlayer.GetBoostData(BoostType.BaseType.SuperCube).AddToUnlimitedEndDate(timeNow, _quantity);
                    break;
                case RewardType.UnlimitedTime:
                    mainPlayer.GetBoostData(BoostType.BaseType.TimeBonus).AddToUnlimitedEndDate(timeNow, _quantity);
                    break;
                // Reward types without a branch change nothing and produce only an error log.
                default:
                    UnityEngine.Debug.LogError("No definition how to update the RewardResource: " + _resType);
                    break;
            }
        }
    }
}
