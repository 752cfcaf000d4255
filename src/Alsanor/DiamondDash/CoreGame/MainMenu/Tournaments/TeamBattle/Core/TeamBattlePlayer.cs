/*
 * Holds one tournament participant's highscore and a count of collected charms per charm type.
 * Those counts are turned into levels, bonuses, goals and progress through the injected
 * configuration, with one entry per type. Only Highscore and CharmsCount are serialized, so the
 * configuration must be injected again after loading and before any charm method runs. Team
 * scores, the team bonus and the jackpot total are all derived from these values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TeamBattlePlayer : Player
    {
        [JsonProperty] public int Highscore;

        [Inject]
        private TeamBattleConfiguration _configuration;

        /// <summary>
        /// Raw collected counts, not levels; the configuration maps a count to a level.
        /// </summary>
        [JsonProperty]
        public Dictionary<TeamBattleCharm, int> CharmsCount = new Dictionary<TeamBattleCharm, int>();

        /// <summary>
        /// Fills Round, Boost and Daily, so the single-type getters below find all three keys.
        /// </summary>
        public TeamBattlePlayer(FacebookUserData facebookUserData, int roundCharmCount, int boostCharmCount,
            int dailyCharmCount, int highscore)
        {
            FacebookUserData = facebookUserData;
            CharmsCount[TeamBattleCharm.Round] = roundCharmCount;
            CharmsCount[TeamBattleCharm.Boost] = boostCharmCount;
            CharmsCount[TeamBattleCharm.Daily] = dailyCharmCount;
            Highscore = highscore;
        }

        /// <summary>
        /// Adds the configured level of every charm type; the model uses this sum to grow the
        /// jackpot.
        /// </summary>
        public int GetSumOfCharmLevels()
        {
            int sum = 0;
            foreach (var charmsCount in CharmsCount)
            {
                TeamBattleCharm charmType = charmsCount.Key;
                int count = charmsCount.Value;
                sum += _configuration.CharmConfigurations[charmType].GetLevel(count);
            }

            return sum;
        }

        /// <summary>
        /// Counts charm types whose count has reached the configured maximum; each one adds 0.05 to
        /// the team bonus.
        /// </summary>
        public int GetMaxedCharmsCount()
        {
            int count = 0;
            foreach (var charmsCount in CharmsCount)
            {
                TeamBattleCharm charmType = charmsCount.Key;
                int charmCount = charmsCount.Value;
                if (_configuration.CharmConfigurations[charmType].IsMaxedOut(charmCount))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Sums each type's configured bonus; the model adds this to the team bonus to scale the
        /// player's score.
        /// </summary>
        public float GetCharmBonus()
        {
            float bonus = 0f;
            foreach (var charmsCount in CharmsCount)
            {
                TeamBattleCharm charmType = charmsCount.Key;
                int count = charmsCount.Value;
                bonus += _configuration.CharmConfigurations[charmType].GetBonus(count);
            }

            return bonus;
        }

        public int GetCharmLevel(TeamBattleCharm charmType)
        {
            return GetCharmLevelForCount(charmType, CharmsCount[charmType]);
        }

        public int GetCharmLevelForCount(TeamBattleCharm charmType, int count)
        {
            return _configuration.CharmConfigurations[charmType].GetLevel(count);
        }

        public int GetMaxCharmLevel(TeamBattleCharm charmType)
        {
            return _configuration.CharmConfigurations[charmType].GetMaxLevel();
        }

        public float GetCharmBonus(TeamBattleCharm charmType)
        {
            return _configuration.CharmConfigurations[charmType].GetBonus(CharmsCount[charmType]);
        }

        public int GetCharmsCount(TeamBattleCharm charmType)
        {
            return CharmsCount[charmType];
        }

        /// <summary>
        /// The goal for the current level and the last reached goal give the bounds that the
        /// progress display works between.
        /// </summary>
        public int GetCharmLevelCurrentGoal(TeamBattleCharm charmType)
        {
            return GetCharmLevelCurrentGoalForCount(charmType, CharmsCount[charmType]);
        }

        public int GetCharmLevelCurrentGoalForCount(TeamBattleCharm charmType, int count)
        {
            return _configuration.CharmConfigurations[charmType].GetCurrentGoal(count);
        }

        public int GetCharmLevelLastGoal(TeamBattleCharm charmType)
        {
            return GetCharmLevelLastGoalForCount(charmType, CharmsCount[charmType]);
        }

        public int GetCharmLevelLastGoalForCount(TeamBattleCharm charmType, int count)
        {
            return _configuration.CharmConfigurations[charmType].GetLastGoal(count);
        }

        public float GetCharmLevelProgress(TeamBattleCharm charmType)
        {
            return _configuration.CharmConfigurations[charmType].GetLevelProgress(CharmsCount[charmType]);
        }

        /// <summary>
        /// Used in debug logs before and after a charm level-up.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: Daily {1} | Round {2} | Boost {3}", FacebookUserData.UserId,
                CharmsCount[TeamBattleCharm.Daily],
                CharmsCount[TeamBattleCharm.Round],
                CharmsCount[TeamBattleCharm.Boost]);
        }
    }
}
