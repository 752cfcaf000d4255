/*
 * Sends a team battle round result on top of the shared end-of-round data, adding the battle id
 * and the round's total score including charm bonuses. The reply parses into BackendResponse,
 * whose end-of-tournament time is not in the JSON: it is derived after deserialization from the
 * response's receive timestamp and remaining_time. Merge folds this round into a MergeCall,
 * counting the round, keeping the best score and adding the boosts used, but only when a battle id
 * was given.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Backend.Calls.TeamBattle {
    public class TeamBattleEndOfRoundCall : BaseEndOfRoundCall<TeamBattleEndOfRoundCall.BackendResponse> {
        public class BackendResponse {
            public class User {
                [JsonProperty("user_id")] public string UserId;

                [JsonProperty("score")] public long Score;
                
                [JsonProperty("round_count")] public int RoundCharmCount;
                
                [JsonProperty("boost_count")] public int BoostCharmCount;
                
                [JsonProperty("daily_count")] public int DailyCharmCount;
            }

            [JsonProperty("battle_id")] public string BattleId;

            [JsonIgnore] public DateTime EndOfTournamentDateTime;

            /// <summary>
            /// Defaults to -1 when the reply has no remaining_time, and that -1 is still passed to
            /// DateTimeUtils.FromRemainingSeconds.
            /// </summary>
            [JsonProperty("remaining_time")] public int RemainingTime = -1;

            [JsonProperty("users")]
            public Dictionary<TeamBattleTeam.Color, List<User>> TeamPlayers =
                new Dictionary<TeamBattleTeam.Color, List<User>>();
        }

        /// <summary>
        /// This private constructor is the one Json.NET uses when it creates this call from JSON.
        /// </summary>
        [JsonConstructor]
        private TeamBattleEndOfRoundCall() { }
        
        public TeamBattleEndOfRoundCall(IngameStatisticsModel statisticsModel,
            int level,
            int averageScore,
            string battleId,
            int totalScoreWithCharmsBonus)
            : base(statisticsModel, level, averageScore) {
            _battleId = battleId;
            _totalScoreWithCharmsBonus = totalScoreWithCharmsBonus;
        }

        [JsonProperty("battle_id", NullValueHandling = NullValueHandling.Ignore)]
        private string _battleId;

        [JsonProperty("total_score")] private int _totalScoreWithCharmsBonus;

        public override string BasePath {
            get { return "/tb/eor"; }
        }

        public override BackendResponse ParseResponse() {
            if (IsError) {
                throw new System.Exception("Response can't be parsed if errors are present");
            }

            var response = Response.JsonObject.ToObject<BackendResponse>();
            response.EndOfTournamentDateTime =
                DateTimeUtils.FromRemainingSeconds(Response.TimestampReceivedSecondsSince1970, response.RemainingTime);
            return response;
        }

        /// <summary>
        /// The base merge always runs first, and a null or empty battle id stops everything
        /// team-specific. Otherwise rounds played grows by exactly one per merged call, and boosts
        /// used adds this round's unique boost count. TbScore keeps the maximum: a stored 1200
        /// becomes 1500 after a round of 1500, but stays 1200 after a round of 900.
        /// </summary>
        public override void Merge(MergeCall mergeCall) {
            base.Merge(mergeCall);
            if (string.IsNullOrEmpty(_battleId)) {
                return;
            }

            mergeCall.TbBattleId = _battleId;
            mergeCall.TbRoundsPlayedDelta += 1;

            if (_totalScoreWithCharmsBonus > mergeCall.TbScore) {
                mergeCall.TbScore = _totalScoreWithCharmsBonus;
            }

            mergeCall.TbBoostsUsed += StatisticsModel.GetUniqueBoostsUsedCount();
        }
    }
}
