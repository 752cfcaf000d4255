/*
 * Fills one IngameStatisticsModel during a game from event handlers for score, gold and coin
 * totals, boost use, diamonds, gem groups and fire mode. Handlers only add to counters or
 * overwrite totals, and no handler here resets the model. The stored color of the last group ties
 * consecutive valid groups together for the ordered color pair counts. Dissolving a diamond or
 * playing an invalid group breaks that chain.
 */
using PuzzleCore;
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking {
    public class IngameStatisticsTracker : Feature {
        #region Injected Dependencies
        [Inject] BoostSystem _boostSystem;
        [Inject] ScoreSystem _scoreSystem;
        #endregion Injected Dependencies

        /// <summary>
        /// Color of the last valid group; None means the next group starts no pair.
        /// </summary>
        EntityColor _prevColor = EntityColor.None;

        public IngameStatisticsTracker() : base() {
            // All five colors start at 0 so that the += on magnet extras and the mission tracker's
            // indexer find their keys.
            Model = new IngameStatisticsModel() { GemsRemoved = new Dictionary<EntityColor, int>() { { EntityColor.Blue, 0 }, { EntityColor.Green, 0 }, { EntityColor.Purple, 0 }, { EntityColor.Red, 0 }, { EntityColor.Yellow, 0 } } };
        }

        public IngameStatisticsModel Model { get; private set; }


        /// <summary>
        /// The three total handlers overwrite, so the model keeps the last value received rather
        /// than a sum.
        /// </summary>
        public void OnScoreChanged(int newScore) {
            Model.Score = newScore;
        }

        public void OnGoldChanged(int newGoldBars) {
            Model.SpecialMissionRewardGold = newGoldBars;
        }

        public void OnExtraCoinsChanged(int newCoins) {
            Model.SpecialMissionRewardCoins = newCoins;
        }

        /// <summary>
        /// Independent checks on the base type; each click raises at most one counter, and a type
        /// outside these six changes nothing.
        /// </summary>
        public void OnBoostClicked(BoostType clickedBoostType) {
            if (clickedBoostType.Base == BoostType.BaseType.MysticBomb) {
                Model.BombsDissolved++;
            }

            if (clickedBoostType.Base == BoostType.BaseType.TimeBonus) {
                Model.TimeDissolved++;
            }

            if (clickedBoostType.Base == BoostType.BaseType.ColorSplash) {
                Model.ColorsDissolved++;
            }

            if (clickedBoostType.Base == BoostType.BaseType.SuperCube) {
                Model.SuperCubesDissolved++;
            }

            if (clickedBoostType.Base == BoostType.BaseType.BlackHole) {
                Model.BlackHolesDissolved++;
            }

            if (clickedBoostType.Base == BoostType.BaseType.Lucky) {
                Model.LuckyGemsDissolved++;
            }
        }

        /// <summary>
        /// Adds the gems the boost removed to the matching counter; unknown base types are ignored.
        /// </summary>
        public void OnBoostDissolvedGems(BoostType boostType, int gemsDissolved) {
            if (boostType.Base == BoostType.BaseType.MysticBomb) {
                Model.BombsDissolvedGemCount += gemsDissolved;
            }

            if (boostType.Base == BoostType.BaseType.TimeBonus) {
                Model.TimeDissolvedGemCount += gemsDissolved;
            }
            if (boostType.Base == BoostType.BaseType.ColorSplash) {
                Model.ColorsDissolvedGemCount += gemsDissolved;
            }
            if (boostType.Base == BoostType.BaseType.SuperCube) {
                Model.SuperCubesDissolvedGemCount += gemsDissolved;
            }
            if (boostType.Base == BoostType.BaseType.BlackHole) {
                Model.BlackHolesDissolvedGemCount += gemsDissolved;
            }
            if (boostType.Base == BoostType.BaseType.Lucky) {
                Model.LuckyGemsDissolvedGemCount += gemsDissolved;
            }
        }

        public void OnDiamondDissolved(SpawnDiamondsSystem.DiamondTypes diamondType, Entity diamond) {
            // A diamond between two groups breaks the ordered color pair.
            _prevColor = EntityColor.None;
            switch (diamondType) {
                case SpawnDiamondsSystem.DiamondTypes.MagicDiamond:
                    Model.MagicDiamondsDissolved += 1;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.PlasmaDiamond:
                    Model.PlasmaDiamondsDissolved++;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.LaserDiamond:
                    Model.LaserDiamondsDissolved++;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.GoldDiamond:
                    Model.GoldDamondsDissolved++;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.TripleFireDiamond:
                    // Triple fire diamonds are counted as magic diamonds, here and in the gem
                    // count below.
                    Model.MagicDiamondsDissolved += 1;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.LoveBurstDiamond:
                    Model.LoveBurstDiamondsDissolved++;
                    break;
                default:
                    // Any diamond type not listed throws, so a new type must be added here and in
                    // OnDiamondDissolvedGems.
                    throw new ArgumentOutOfRangeException("diamondType", diamondType, null);
            }
        }

        /// <summary>
        /// Unlike OnDiamondDissolved, this does not reset the previous group color.
        /// </summary>
        public void OnDiamondDissolvedGems(SpawnDiamondsSystem.DiamondTypes diamondType, int gemsDissolved) {
            switch (diamondType) {
                case SpawnDiamondsSystem.DiamondTypes.MagicDiamond:
                    Model.MagicDiamondsDissolvedGemCount += gemsDissolved;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.PlasmaDiamond:
                    Model.PlasmaDiamondsDissolvedGemCount += gemsDissolved;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.LaserDiamond:
                    Model.LaserDiamondsDissolvedGemCount += gemsDissolved;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.GoldDiamond:
                    Model.GoldDamondsDissolvedGemCount += gemsDissolved;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.TripleFireDiamond:
                    Model.MagicDiamondsDissolvedGemCount += gemsDissolved;
                    break;
                case SpawnDiamondsSystem.DiamondTypes.LoveBurstDiamond:
                    Model.LoveBurstDiamondsDissolvedGemCount += gemsDissolved;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("diamondType", diamondType, null);
            }
        }

        public void OnProcessValidGemGroup(Entity item, GemGroup group, HashSet<Entity> additionalGems) {
            int groupSize = group.Items.Length;
            // The group counts under the clicked item's color; a color without an entry, such as
            // None, adds nothing.
            if (Model.GemsRemoved.ContainsKey(item.color)) {
                Model.GemsRemoved[item.color] += groupSize;
            }
            // Magnet extras add 1 each under their own color, with no key check, so they must
            // carry one of the five seeded colors.
            foreach (Entity entity in additionalGems) {
                //count +1 for magnet additionals
                Model.GemsRemoved[entity.color] += 1;
            }

            // The pair is judged before the stored color moves on. For example, a green group then
            // a red group adds one to GreenRed, while red then green adds nothing.
            EntityColor prevLastItemColor = _prevColor;
            _prevColor = item.color;
            if (prevLastItemColor == EntityColor.Green && item.color == EntityColor.Red) {
                Model.GemsRemovedOrderedGreenRed++;
            } else if (prevLastItemColor == EntityColor.Green && item.color == EntityColor.Yellow) {
                Model.GemsRemovedOrderedGreenYellow++;
            } else if (prevLastItemColor == EntityColor.Red && item.color == EntityColor.Yellow) {
                Model.GemsRemovedOrderedRedYellow++;
            } else if (prevLastItemColor == EntityColor.Blue && item.color == EntityColor.Red) {
                Model.GemsRemovedOrderedBlueRed++;
            } else if (prevLastItemColor == EntityColor.Blue && item.color == EntityColor.Yellow) {
                Model.GemsRemovedOrderedBlueYellow++;
            }

            // Sizes include magnet extras: 3 gems plus 1 extra is small, 5 counts as five, 9 or
            // more counts as big, and 6 to 8 count in none.
            int groupWithAdditionalsSize = group.Items.Length + additionalGems.Count;
            Model.SmallGroupsDissolved += groupWithAdditionalsSize < 5 ? 1 : 0;
            Model.FiveGroupsDissolved += groupWithAdditionalsSize == 5 ? 1 : 0;
            Model.BigGroupsDissolved += groupWithAdditionalsSize > 8 ? 1 : 0;
        }

        /// <summary>
        /// A mistaken click clears the pair chain and marks the game as having a misplay, which
        /// later reports the no-mistake mission as 0.
        /// </summary>
        public void OnProcessInvalidGemGroup(Entity item, GemGroup group) {
            _prevColor = EntityColor.None;
            Model.MisplayDetected = true;
        }

        public void OnMagicFireModeStarted() {
            // Counts each start of fire mode.
            Model.FireModeActivations++;
        }
    }
}
