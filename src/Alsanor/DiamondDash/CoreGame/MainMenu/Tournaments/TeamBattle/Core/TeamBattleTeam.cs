/*
 * Holds one colored team's player list and derives its ranking, score and shared bonus. The team
 * score is the rounded-up average of member highscores. Each maxed charm of any member adds 0.05
 * to the team bonus.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TeamBattleTeam
    {
        [JsonConverter(typeof(JsonEnumStringConverter))]
        public enum Color
        {
            /// <summary>
            /// Serialized as lowercase strings through the enum-string converter.
            /// </summary>
            [EnumMember(Value = ("blue"))] Blue,
            [EnumMember(Value = ("red"))] Red
        }

        [JsonProperty]
        public List<TeamBattlePlayer> Players = new List<TeamBattlePlayer>();

        /// <summary>
        /// Players must be injected again after deserialization so their charm methods can read the
        /// configuration.
        /// </summary>
        public void Inject(Injector injector)
        {
            foreach (TeamBattlePlayer player in Players)
            {
                injector.Inject(player);
            }
        }

        public List<TeamBattlePlayer> GetSortedPlayers()
        {
            // Sorts the stored list in place by highscore, highest first, and returns that same
            // list.
            Players.Sort((p1, p2) => p2.Highscore - p1.Highscore);
            return Players;
        }

        public float GetTeamBonus()
        {
            return Players.Sum(p => p.GetMaxedCharmsCount()) * 0.05f;
        }

        public int GetScore()
        {
            // Highscores are summed as long, and the divisor is at least 1 so an empty team scores
            // 0. For example, 100 and 201 give 150.5, rounded up to 151.
            float unmodifiedTeamAverage = Players.Sum(p => (long) p.Highscore) / (float) Mathf.Max(Players.Count, 1);
            return Mathf.CeilToInt(unmodifiedTeamAverage);
        }

        public int GetPlayerRank(TeamBattlePlayer player)
        {
            List<TeamBattlePlayer> sortedPlayers = GetSortedPlayers();
            // Compared by reference, so 0 means the player is not in this team.
            return sortedPlayers.FindIndex(p => p == player) + 1;
        }
    }
}
