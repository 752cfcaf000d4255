/*
 * Plain data holder for one game's statistics, written by IngameStatisticsTracker and read by
 * mission tracking, with a few sums computed on demand from its fields.
 */
using System;
using System.Collections.Generic;
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking {
    public class IngameStatisticsModel {
        public GameConfigurationModel GameConfigurationModel;

        public int BaseExperience;
        public int GainedBonusExperience;
        public int? FakeExperienceToShow;
        public float ScoreLevelBonus;
        public int Score;
        public int ScoreWithLevelBonus;
        public int ScoreWithTBCharmAndTeamBonus;
        public int ObtainedCoins;
        public int SpecialMissionRewardCoins;
        public int SpecialMissionRewardGold;

        /// <summary>
        /// Boost counters count uses, one per click, as set by OnBoostClicked.
        /// </summary>
        public int BombsDissolved;
        public int TimeDissolved;
        public int ColorsDissolved;
        public int BlackHolesDissolved;
        public int SuperCubesDissolved;
        public int LuckyGemsDissolved;

        /// <summary>
        /// Gem counters add how many gems each boost kind removed.
        /// </summary>
        public int BombsDissolvedGemCount;
        public int TimeDissolvedGemCount;
        public int ColorsDissolvedGemCount;
        public int BlackHolesDissolvedGemCount;
        public int SuperCubesDissolvedGemCount;
        public int LuckyGemsDissolvedGemCount;

        public int MagicDiamondsDissolved;
        public int PlasmaDiamondsDissolved;
        public int LaserDiamondsDissolved;
        public int LoveBurstDiamondsDissolved;
        public int GoldDamondsDissolved;

        public int MagicDiamondsDissolvedGemCount;
        public int PlasmaDiamondsDissolvedGemCount;
        public int LaserDiamondsDissolvedGemCount;
        public int LoveBurstDiamondsDissolvedGemCount;
        public int GoldDamondsDissolvedGemCount;

        public int FireModeActivations;
        /// <summary>
        /// Starts empty here; IngameStatisticsTracker replaces it with a map that already holds
        /// zero for the five gem colors.
        /// </summary>
        public Dictionary<EntityColor, int> GemsRemoved = new Dictionary<EntityColor, int>();
        public int GemsRemovedOrderedGreenRed;
        public int GemsRemovedOrderedGreenYellow;
        public int GemsRemovedOrderedRedYellow;
        public int GemsRemovedOrderedBlueRed;
        public int GemsRemovedOrderedBlueYellow;
        /// <summary>
        /// Group size buckets are under 5, exactly 5 and over 8 gems; sizes 6 to 8 fall in none.
        /// </summary>
        public int SmallGroupsDissolved;
        public int FiveGroupsDissolved;
        public int BigGroupsDissolved;
        public bool MisplayDetected;

        public int TotalExperience {
            get {
                return BaseExperience + GainedBonusExperience;
            }
        }

        /// <summary>
        /// Sums every color entry. For example, blue 12 and red 8 with the rest at 0 gives 20, and
        /// an empty map gives 0.
        /// </summary>
        public int TotalGemsRemoved {
            get {
                int sum = 0;
                foreach (int count in GemsRemoved.Values) {
                    sum += count;
                }
                return sum;
            }
        }

        /// <summary>
        /// Counts how many of five boost types were used at least once, adding 1 per type through
        /// Convert.ToInt32 on the comparison; lucky gems are not included. Example: 3 bombs and 1
        /// time boost give 2.
        /// </summary>
        public int GetUniqueBoostsUsedCount() {
            int boostsUsed = 0;
            boostsUsed += Convert.ToInt32(BombsDissolved > 0);
            boostsUsed += Convert.ToInt32(TimeDissolved > 0);
            boostsUsed += Convert.ToInt32(ColorsDissolved > 0);
            boostsUsed += Convert.ToInt32(BlackHolesDissolved > 0);
            boostsUsed += Convert.ToInt32(SuperCubesDissolved > 0);
            return boostsUsed;
        }

        /// <summary>
        /// Totals the five diamond kinds; triple fire diamonds already land in the magic counter.
        /// </summary>
        public int GetDissolvedDiamonds() {
            return MagicDiamondsDissolved + GoldDamondsDissolved + LaserDiamondsDissolved + LoveBurstDiamondsDissolved + PlasmaDiamondsDissolved;
        }

        /// <summary>
        /// Covers the same five kinds, but sums the gems removed by them rather than the diamonds
        /// dissolved.
        /// </summary>
        public int GetDissolvedGemCountByDiamonds() {
            return MagicDiamondsDissolvedGemCount + GoldDamondsDissolvedGemCount + LaserDiamondsDissolvedGemCount + LoveBurstDiamondsDissolvedGemCount + PlasmaDiamondsDissolvedGemCount;
        }
    }
}
