/*
 * Computes the experience a player earns per round and the cumulative XP thresholds for each
 * level. Initialize must run first, because every per-round method looks up the player's current
 * level in the overrides it loads from the Resources JSON Settings/OverridenExperienceCalculation.
 * If the level has an override, CalculateXp returns the override value for the rounds played at
 * this level. Otherwise it takes a base amount and scales it by the event and double-XP
 * multiplier. The base comes from a fixed table for the first eight games, and after that from the
 * number of gems removed. The static level helpers convert between total experience and levels
 * using a piecewise formula.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using NUnit.Framework;
using UnityEngine;
using Alsanor.DiamondDash.Cheats;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;

namespace Alsanor.DiamondDash.Services
{
    public class ExperienceCalculator
    {
        [Inject]
        private CommandFactory _commandFactory;
        [Inject]
        private IMainPlayer _mainPlayer;
        [Inject]
        private IRegularEventsModel _events;

        /// <summary>
        /// Base XP for each of the first eight games, picked by GamesCount 0 to 7 in
        /// GetXpForInitialGames.
        /// </summary>
        private const int RoundInitialXpp = 230;
        private const int Round1XpP = 160;
        private const int Round2XpP = 160;
        private const int Round3XpP = 170;
        private const int Round4XpP = 180;
        private const int Round5XpP = 180;
        private const int Round6XpP = 190;
        private const int Round7XpP = 200;

        /// <summary>
        /// Maps a level to a list of XP amounts, one per round played at that level. A level with
        /// no key uses the normal calculation.
        /// </summary>
        private Dictionary<int, List<int>> _overridenExperienceCalculationEntries;

        public void Initialize()
        {
            TextAsset overridenExperienceCalculationJson = Resources.Load<TextAsset>("Settings/OverridenExperienceCalculation");
            // NUnit's Assert throws here when the asset is missing, so Initialize stops before
            // deserializing.
            Assert.IsNotNull(overridenExperienceCalculationJson);
            
            _overridenExperienceCalculationEntries = 
                JsonConvert.DeserializeObject<Dictionary<int, List<int>>>(overridenExperienceCalculationJson.text);
        }

        public int CalculateXp(int gemsRemovedAmount)
        {
            if (Cheating.IsEnabled(Cheating.Cheat.FastFlow))
            {
                Debug.LogWarning("Fast level up enabled");
                // The FastFlow cheat grants the XP still missing to reach the next level, capped
                // at 2000 per round. A level-3 player at 510 experience gets 300, since level 4
                // needs 810.
                return Mathf.Min(2000, CalculateXpNeededForLevel(_mainPlayer.Level + 1) - (int) _mainPlayer.Experience);
            }

            List<int> overridenEntry = GetOverridenExperienceCalculationEntry(_mainPlayer.Level);
            if (overridenEntry != null)
            {
                return GetOverridenExperienceAmount(overridenEntry);
            }
            return CalculateXpWithoutOverride(gemsRemovedAmount);
        }

        /// <summary>
        /// For an overridden level, returns what the normal calculation would have given, so both
        /// amounts are available; for any other level it returns null.
        /// </summary>
        public int? GetFakeExperienceToShow(int gemsRemovedAmount)
        {
            List<int> overridenEntry = GetOverridenExperienceCalculationEntry(_mainPlayer.Level);
            return overridenEntry != null ? CalculateXpWithoutOverride(gemsRemovedAmount) : (int?)null;
        }

        public int CalculateXpWithoutOverride(int gemsRemovedAmount)
        {
            float xpMultiplier = GetXpMultiplier(_events, _mainPlayer);

            // Games 0 to 7 use the fixed table regardless of gems; from the ninth game on, the gem
            // count decides.
            int currentXp = _mainPlayer.GamesCount < 8
                ? GetXpForInitialGames(_mainPlayer.GamesCount)
                : CalculateXpWithXpByGemAmount(gemsRemovedAmount);
            // The multiplier is applied to the base amount and the result rounded: 185 XP with a
            // multiplier of 2 gives 370.
            currentXp = Mathf.RoundToInt(currentXp * xpMultiplier);
            
            return currentXp;
        }

        /// <summary>
        /// Extra XP that depends only on the level, scaled by the same multiplier; overridden
        /// levels get none.
        /// </summary>
        public int CalculateBonusXp()
        {
            List<int> overridenEntry = GetOverridenExperienceCalculationEntry(_mainPlayer.Level);
            if (overridenEntry != null)
            {
                return 0;
            }
            float xpMultiplier = GetXpMultiplier(_events, _mainPlayer);
            int currentXp = Mathf.RoundToInt(GetExtraBalancingXp(_mainPlayer.Level) * xpMultiplier);
            return currentXp;
        }

        /// <summary>
        /// Returns a fraction, not a percentage. 500 experience falls in level 3 (450 to 810), so
        /// the result is 50 / 360, about 0.139. Once GetLevelForXp caps the level at MaxLevel,
        /// experience is at or past xpForLevelEnd, so the result is 1 or more.
        /// </summary>
        public static float CalculateLevelProgressPercentage(long experience)
        {
            int currentLevel = GetLevelForXp(experience);
            int xpForLevelStart = CalculateXpNeededForLevel(currentLevel);
            int xpForLevelEnd = CalculateXpNeededForLevel(currentLevel + 1);

            // The Max calls keep the divisor at least 1 and keep progress from going negative.
            float levelRange = Mathf.Max(1, xpForLevelEnd - xpForLevelStart);
            float amountIntoLevel = Mathf.Max(0, experience - xpForLevelStart);

            float progress = amountIntoLevel / levelRange;
            return progress;
        }

        #region Helpers

        /// <summary>
        /// Walks up from level 1 while the experience reaches the next level's threshold. For
        /// example, 500 passes 200 and 450 but not 810, giving level 3. The MaxLevel cap is applied
        /// only after the walk.
        /// </summary>
        public static int GetLevelForXp(long xp)
        {
            int level = 1;
            while (xp >= CalculateXpNeededForLevel(level + 1))
            {
                level++;
            }

            return Mathf.Min(level, DdConfiguration.MainPlayerConsts.MaxLevel);
        }

        /// <summary>
        /// Cumulative experience needed to reach a level. Each band starts from a fixed base and
        /// adds a linear term plus a triangular or geometric series.
        /// </summary>
        public static int CalculateXpNeededForLevel(int level)
        {
            if (level == 1)
            {
                return 0;
            }

            if (level == 2)
            {
                return 200;
            }

            if (level <= 3)
            {
                return 450;
            }

            if (level <= 10) // 4 - 10
            {
                // Level 6: 810 + 600 * 2 + 75 * SumToN(2) = 810 + 1200 + 75 = 2085.
                return 810 + 600 * (level - 4) + 75 * SumToN(level-4);
            }

            if (level <= 50) // 11 - 50
            {
                // Level 12: 6585 + 1200 * 1 + 150 * 0 = 7785.
                return 6585 + 1200 * (level - 11) + 150 * SumToN(level-11);
            }

            if (level <= 70) // 51 - 70
            {
                return 171585 + 7350 * (level - 51) + 300 * SumToN(level-51);
            }

            if (level <= 80) // 71 - 80
            {
                return 375585 + 13500 * (level - 71) + 450 * SumToN(level-71);
            }

            if (level <= 89) // 81 - 89
            {
                return 530835 + 18300 * (level - 81) + 750 * SumToN(level-81);
            }

            if (level <= 98) // 90 - 98
            {
                return 722535 + 25350 * (level - 90) + 1050 * SumToN(level-90);
            }

            if (level <= 150) // 99 - 150
            {
                // SumXToN gives 1 + 1.015 + ... + 1.015^(level - 99). So level 99 needs 954735 +
                // 33750 = 988485, and level 100 needs 954735 + 68006 = 1022741.
                int answer = 954735 + Mathf.RoundToInt(33750 * SumXToN(1.015f, level-99));

                // From level 108 on the threshold is one lower, and the levels listed next lose
                // one more.
                if (level > 107)
                    --answer; 

                if (level == 115 || level == 131 || (level >= 133 && level <= 143) || level == 147 || level == 148)
                    --answer;

                return answer;
            }

            // Above 150 each level adds a flat 75000, so level 151 needs 3659698.
            return 3584698 + (level - 150) * 75000;
        }

        /// <summary>
        /// Clamps the rounds played at this level to the list's range, so rounds past its end reuse
        /// the last value: with [100, 150, 200] and five rounds played, index 2 gives 200.
        /// </summary>
        private int GetOverridenExperienceAmount(List<int> overridenExperiencesPerRound)
        {
            int currentRound = Mathf.Clamp(_mainPlayer.RoundsPlayedThisLevel, 0, overridenExperiencesPerRound.Count - 1);
            int overridenExperience = overridenExperiencesPerRound[currentRound];
            return overridenExperience;
        }

        private List<int> GetOverridenExperienceCalculationEntry(int level)
        {
            return _overridenExperienceCalculationEntries.ContainsKey(level) ? _overridenExperienceCalculationEntries[level] : null;
        }

        /// <summary>
        /// Returns n(n - 1) / 2, the sum 0 + 1 + ... + (n - 1): SumToN(4) is 6.
        /// </summary>
        private static int SumToN(int n)
        {
            return n * (n-1)/2;
        }

        /// <summary>
        /// Geometric sum 1 + x + ... + x^n, computed as (x^(n+1) - 1) / (x - 1).
        /// </summary>
        private static float SumXToN(float x, float n)
        {
            return (Mathf.Pow(x, n + 1) - 1) / (x - 1);
        }

        /// <summary>
        /// Maps gems removed to base XP in bands. 250 gems give 90 + 150 / 50 * 10 = 120, and 750
        /// give 180 + 150 / 100 * 5 = 185. 500 to 599 give a flat 170, and 1000 or more give 200.
        /// Integer division rounds each step down, and zero or fewer gems give 0.
        /// </summary>
        private static int CalculateXpWithXpByGemAmount(int gemsRemovedAmount)
        {
            if (gemsRemovedAmount >= 1000)
            {
                return 200;
            }

            if (gemsRemovedAmount >= 600)
            {
                return 180 + (gemsRemovedAmount - 600)/100 * 5;
            }

            if (gemsRemovedAmount >= 500)
            {
                return 170;
            }
            if (gemsRemovedAmount >= 100)
            {
                return 90 + (gemsRemovedAmount - 100)/50 * 10;
            }

            if (gemsRemovedAmount >= 50)
            {
                return 75;
            }

            if (gemsRemovedAmount >= 1)
            {
                return 50;
            }

            return 0;
        }

        /// <summary>
        /// Linear bonus per level band, 0 below level 75: level 80 gives 45, 98 gives 240, 131
        /// gives 500, and 150 or above gives 750.
        /// </summary>
        private static int GetExtraBalancingXp(int level)
        {
            if (level >= 75 && level <= 80)
            {
                return (level - 75) * 7 + 10;
            }

            if (level >= 81 && level <= 87)
            {
                return (level - 81) * 9 + 50;
            }

            if (level >= 88 && level <= 98)
            {
                return (level - 88) * 13 + 110;
            }

            if (level >= 99 && level <= 130)
            {
                return (level - 99) * 8 + 240;
            }

            if (level >= 131 && level <= 149)
            {
                return (level - 131) * 11 + 500;
            }

            if (level >= 150)
            {
                return 750;
            }

            return 0;
        }

        private static int GetXpForInitialGames(int round)
        {
            switch (round)
            {
                case 0:
                    return RoundInitialXpp;
                case 1:
                    return Round1XpP;
                case 2:
                    return Round2XpP;
                case 3:
                    return Round3XpP;
                case 4:
                    return Round4XpP;
                case 5:
                    return Round5XpP;
                case 6:
                    return Round6XpP;
                case 7:
                    return Round7XpP;
                default:
                    // Only 0 to 7 are handled; CalculateXpWithoutOverride calls this only when
                    // GamesCount is below 8.
                    throw new System.ArgumentOutOfRangeException(nameof(round), "invalid round value to calculate XP: " + round);
            }
        }

        /// <summary>
        /// Combines the XP events with the player's own double-XP state. TripleXp plus personal
        /// double gives 6, DoubleXp plus personal double gives 4, TripleXp alone gives 3, and
        /// DoubleXp or personal double alone gives 2; otherwise the result is 1. TripleXp wins when
        /// both events are active. The personal state counts whenever DoubleXpEndDateTime is set.
        /// </summary>
        private static float GetXpMultiplier(IRegularEventsModel eventsModel, IMainPlayer mainPlayer)
        {
            float xpMultiplier = 1f;

            if (eventsModel.IsEventActive(RegularEventType.TripleXp) && mainPlayer.DoubleXpEndDateTime != null)
            {
                xpMultiplier = 2 * 3; // 6
            }
            else if (eventsModel.IsEventActive(RegularEventType.DoubleXp) && mainPlayer.DoubleXpEndDateTime != null)
            {
                xpMultiplier = 2 * 2; // 4
            }
            else if (eventsModel.IsEventActive(RegularEventType.TripleXp))
            {
                xpMultiplier = 3;
            }
            else if (eventsModel.IsEventActive(RegularEventType.DoubleXp) || mainPlayer.DoubleXpEndDateTime != null)
            {
                xpMultiplier = 2;
            }

            return xpMultiplier;
        }

        #endregion
    }
}
