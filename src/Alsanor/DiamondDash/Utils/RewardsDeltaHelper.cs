/*
 * Turns end-of-round reward data into forms other code consumes.
 * GetRewardsDeltaByRewardTypeDictionary folds a per-RewardType count table into a
 * MissionEoRCall.RewardsDelta, leaving untouched the fields of reward types that were absent.
 * GetRewardResourceDataEntries then reads such a delta against a MainPlayer. It emits one
 * RewardResourceDataEntry per non-null field, pairing a short text key with the player's matching
 * Resource and the delta amount. AddEntryIfHasValue is the shared filter that decides which fields
 * become entries.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.Utils
{
    /// <summary>
    /// Stateless; every method works only on its arguments, so the methods can be called in any
    /// order.
    /// </summary>
    public static class RewardsDeltaHelper
    {
        /// <summary>
        /// Builds the list in a fixed order: lives, gold and coins, then the bomb, time, color,
        /// hole and sort boosts. Only these eight delta fields are read; the unlimited and spin
        /// fields of the delta produce no entries here. A null field is skipped, but a field
        /// holding 0 still yields an entry with Delta 0. With all eight fields null the result is
        /// an empty list, not null.
        /// </summary>
        public static List<RewardResourceDataEntry> GetRewardResourceDataEntries(MainPlayer.MainPlayer mainPlayer,
            MissionEoRCall.RewardsDelta rewardsDelta)
        {
            List<RewardResourceDataEntry> entries = new List<RewardResourceDataEntry>();

            AddEntryIfHasValue(entries, rewardsDelta.LivesDelta, "lives", mainPlayer.LivesData);
            AddEntryIfHasValue(entries, rewardsDelta.GoldDelta, "gold", mainPlayer.GoldData);
            AddEntryIfHasValue(entries, rewardsDelta.CoinsDelta, "coins", mainPlayer.CoinsData);
            // Each GetBoostData call is evaluated as an argument before AddEntryIfHasValue checks
            // the delta, so the player's boost data is looked up even when the delta is null and
            // no entry is made.
            AddEntryIfHasValue(entries, rewardsDelta.BombBoostsDelta, "bomb", mainPlayer.GetBoostData(BoostType.BaseType.MysticBomb));
            AddEntryIfHasValue(entries, rewardsDelta.TimeBoostsDelta, "time", mainPlayer.GetBoostData(BoostType.BaseType.TimeBonus));
            AddEntryIfHasValue(entries, rewardsDelta.ColorBoostsDelta, "color", mainPlayer.GetBoostData(BoostType.BaseType.ColorSplash));
            AddEntryIfHasValue(entries, rewardsDelta.BlackHoleBoostsDelta, "hole", mainPlayer.GetBoostData(BoostType.BaseType.BlackHole));
            // The super cube boost is keyed as sort and the black hole boost above as hole, the
            // same words as the RewardType members Sort and Hole that
            // GetRewardsDeltaByRewardTypeDictionary maps to these fields.
            AddEntryIfHasValue(entries, rewardsDelta.SuperCubeBoostsDelta, "sort", mainPlayer.GetBoostData(BoostType.BaseType.SuperCube));

            return entries;
        }

        /// <summary>
        /// Walks every dictionary entry and adds its count to the RewardsDelta field for that
        /// reward type. Color and EnhancedColor share ColorBoostsDelta, and likewise Hole with
        /// EnhancedHole and Sort with EnhancedSort, so {Color: 2, EnhancedColor: 3} gives
        /// ColorBoostsDelta = 5. Any RewardType value without a case is skipped, values are added
        /// as given including zero or negatives, and an empty dictionary returns the freshly
        /// constructed delta unchanged.
        /// </summary>
        public static MissionEoRCall.RewardsDelta GetRewardsDeltaByRewardTypeDictionary(Dictionary<RewardType, int> rewardTypeDictionary)
        {
            MissionEoRCall.RewardsDelta rewardsDelta = new MissionEoRCall.RewardsDelta();

            foreach (KeyValuePair<RewardType, int> rewardTypeCount in rewardTypeDictionary)
            {
                switch (rewardTypeCount.Key)
                {
                    case RewardType.Lives:
                    {
                        // The null check is needed because the fields are nullable ints: += on a
                        // null int? yields null again, so the first count for a field must be
                        // assigned rather than added.
                        if (rewardsDelta.LivesDelta != null)
                        {
                            rewardsDelta.LivesDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.LivesDelta = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.Gold:
                    {
                        if (rewardsDelta.GoldDelta != null)
                        {
                            rewardsDelta.GoldDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.GoldDelta = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.Coins:
                    {
                        if (rewardsDelta.CoinsDelta != null)
                        {
                            rewardsDelta.CoinsDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.CoinsDelta = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.Bomb:
                    {
                        if (rewardsDelta.BombBoostsDelta != null)
                        {
                            rewardsDelta.BombBoostsDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.BombBoostsDelta = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.Time:
                    {
                        if (rewardsDelta.TimeBoostsDelta != null)
                        {
                            rewardsDelta.TimeBoostsDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.TimeBoostsDelta = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.Color:
                    case RewardType.EnhancedColor:
                    {
                        if (rewardsDelta.ColorBoostsDelta != null)
                        {
                            rewardsDelta.ColorBoostsDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.ColorBoostsDelta = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.Hole:
                    case RewardType.EnhancedHole:
                    {
                        if (rewardsDelta.BlackHoleBoostsDelta != null)
                        {
                            rewardsDelta.BlackHoleBoostsDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.BlackHoleBoostsDelta = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.Sort:
                    case RewardType.EnhancedSort:
                    {
                        if (rewardsDelta.SuperCubeBoostsDelta != null)
                        {
                            rewardsDelta.SuperCubeBoostsDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.SuperCubeBoostsDelta = rewardTypeCount.Value;
                        }
                        break;
                    }

                    // Each unlimited reward type has its own UnlimitedSeconds field with no
                    // enhanced variant merged in, and GetRewardResourceDataEntries does not read
                    // these fields.
                    case RewardType.UnlimitedLife:
                    {
                        if (rewardsDelta.UnlimitedSecondsLife != null)
                        {
                            rewardsDelta.UnlimitedSecondsLife += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.UnlimitedSecondsLife = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.UnlimitedBomb:
                    {
                        if (rewardsDelta.UnlimitedSecondsBomb != null)
                        {
                            rewardsDelta.UnlimitedSecondsBomb += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.UnlimitedSecondsBomb = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.UnlimitedTime:
                    {
                        if (rewardsDelta.UnlimitedSecondsTime != null)
                        {
                            rewardsDelta.UnlimitedSecondsTime += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.UnlimitedSecondsTime = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.UnlimitedColor:
                    {
                        if (rewardsDelta.UnlimitedSecondsColor != null)
                        {
                            rewardsDelta.UnlimitedSecondsColor += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.UnlimitedSecondsColor = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.UnlimitedHole:
                    {
                        if (rewardsDelta.UnlimitedSecondsBlackHole != null)
                        {
                            rewardsDelta.UnlimitedSecondsBlackHole += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.UnlimitedSecondsBlackHole = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.UnlimitedSort:
                    {
                        if (rewardsDelta.UnlimitedSecondsSuperCube != null)
                        {
                            rewardsDelta.UnlimitedSecondsSuperCube += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.UnlimitedSecondsSuperCube = rewardTypeCount.Value;
                        }
                        break;
                    }

                    // Spin counts go to WoodSpinDelta and DiamondSpinDelta, which, like the
                    // unlimited fields, appear only in the returned delta and not in the entry
                    // list.
                    case RewardType.WoodSpin:
                    {
                        if (rewardsDelta.WoodSpinDelta != null)
                        {
                            rewardsDelta.WoodSpinDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.WoodSpinDelta = rewardTypeCount.Value;
                        }
                        break;
                    }

                    case RewardType.DiamondSpin:
                    {
                        if (rewardsDelta.DiamondSpinDelta != null)
                        {
                            rewardsDelta.DiamondSpinDelta += rewardTypeCount.Value;
                        }
                        else
                        {
                            rewardsDelta.DiamondSpinDelta = rewardTypeCount.Value;
                        }
                        break;
                    }
                }
            }

            // The same delta object that was filled is returned; the input dictionary is not
            // modified.
            return rewardsDelta;
        }

        /// <summary>
        /// Filters and appends in one step: a null delta means the reward type was absent, so
        /// nothing is added; any non-null value, including 0 or a negative amount, becomes an entry
        /// holding the key, the given resource and delta.Value.
        /// </summary>
        private static void AddEntryIfHasValue(List<RewardResourceDataEntry> entries, int? delta, string key, Resource resource)
        {
            if (delta != null)
            {
                RewardResourceDataEntry entry = new RewardResourceDataEntry(key, resource, delta.Value);
                entries.Add(entry);
            }
        }

        /// <summary>
        /// Plain holder of one reward line: the key string, the player's Resource the key refers
        /// to, and the amount from the delta. Its public fields are set by the constructor and stay
        /// writable afterwards.
        /// </summary>
        public class RewardResourceDataEntry
        {
            public string Key;
            public Resource MainPlayerResourceData;
            public int Delta;

            public RewardResourceDataEntry(string key, Resource mainPlayerResourceData, int delta)
            {
                Key = key;
                MainPlayerResourceData = mainPlayerResourceData;
                Delta = delta;
            }
        }
    }
}
