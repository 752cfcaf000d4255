/*
 * Turns one charm's JSON level list into level lookups. Each LevelEntry holds a count goal and the
 * bonus that goes with it. GetLevel counts how many goals a count has reached, and the other
 * methods build on that for the bonus, the goal band around a count and the progress inside that
 * band.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core {
    public class TeamBattleCharmConfiguration {
        private readonly List<LevelEntry> _charmLevelEntries;

        public TeamBattleCharmConfiguration(JToken charmConfigSection) {
            _charmLevelEntries = charmConfigSection.ToObject<List<LevelEntry>>();
        }

        /// <summary>
        /// Stops at the first entry whose goal is above count. With goals 10, 30, 60, a count of 25
        /// gives 1, a count of 30 gives 2, and 60 or more gives 3, the maximum; an empty list gives
        /// 0.
        /// </summary>
        public int GetLevel(int count) {
            var maxLevel = GetMaxLevel();
            int level;
            for (level = 0; level < maxLevel; level++) {
                if (count < _charmLevelEntries[Mathf.Min(maxLevel-1, level)].Goal) break;
            }

            return level;
        }

        public int GetMaxCount()
        {
            var maxGoal = 0;

            for (var i = 0; i < _charmLevelEntries.Count; i++)
            {
                var level = _charmLevelEntries[i];
                if (level.Goal > maxGoal)
                {
                    maxGoal = level.Goal;
                }
            }

            return maxGoal;
        }

        public int GetMaxLevel() {
            return _charmLevelEntries.Count;
        }

        public bool IsMaxedOut(int count) {
            var level = GetLevel(count);
            var maxLevel = GetMaxLevel();

            return level >= maxLevel;
        }

        public float GetBonus(int count) {
            var level = GetLevel(count);
            // The bonus for level N is read from entry N-1, so level 0 gives no bonus.
            return level > 0 ? _charmLevelEntries[level-1].Bonus : 0;
        }

        public int GetCurrentGoal(int count) {
            var maxLevel = GetMaxLevel();
            var level = GetLevel(count);

            return _charmLevelEntries[Mathf.Min(maxLevel-1, level)].Goal;
        }
        
        public int GetLastGoal(int count) {
            var maxLevel = GetMaxLevel();
            var level = GetLevel(count);

            return level == 0 ? 0 : _charmLevelEntries[Mathf.Min(maxLevel-2, level-1)].Goal;
        }

        /// <summary>
        /// Example with goals 10, 30, 60: a count of 25 lies between 10 and 30 and gives 15/20 =
        /// 0.75. At the top level the band is the last two goals, so a count of 60 gives 1.
        /// </summary>
        public float GetLevelProgress(int count) {
            var lastGoal = GetLastGoal(count);
            var currentGoal = GetCurrentGoal(count);
            var relativeCount = count - lastGoal;
            
            return (float) relativeCount / (currentGoal - lastGoal);
        }

        public class LevelEntry {
            public int Goal;
            public float Bonus;
        }  

    }
}
