/*
 * Gathers the player's game-state changes into one request for the merge gamestate path and reads
 * the resulting game state back. Other calls, such as the currency spend and tournament
 * end-of-round calls, fold into a MergeCall through their Merge overrides. MergeCall's own Merge
 * folds one MergeCall into another: lives, coins, gold, rounds and boost counters are summed,
 * scores and level keep the maximum, and xp takes the incoming value. IsEmpty tells whether all
 * nine summed resource deltas are zero, and the reply's "gamestate" object maps onto GameState.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Backend.Calls {
    public class MergeCall : BackendCall {
        [JsonProperty("level")]
        public int CurrentLevel;

        /// <summary>
        /// An absolute value rather than a delta; Merge replaces it with the incoming call's value
        /// instead of summing it or taking a maximum.
        /// </summary>
        [JsonProperty("xp")]
        public long CurrentXp;

        [JsonProperty("lifes_delta")]
        public int LivesDelta;

        [JsonProperty("coins_delta")]
        public int CoinsDelta;

        [JsonProperty("gold_delta")]
        public int GoldDelta;

        [JsonProperty("rounds_played")]
        public int RoundsPlayedDelta;

        [JsonProperty("bomb_boosts_delta")]
        public int BombBoostsDelta;

        [JsonProperty("time_boosts_delta")]
        public int TimeBoostsDelta;

        [JsonProperty("color_boosts_delta")]
        public int ColorBoostsDelta;

        [JsonProperty("sort_boosts_delta")]
        public int SuperCubeBoostsDelta;

        [JsonProperty("hole_boosts_delta")]
        public int BlackHoleBoostsDelta;

        [JsonProperty("highscore")]
        public int WeeklyScore;

        /// <summary>
        /// Written through ToStringJsonConverter, so that converter decides its JSON form instead
        /// of the default number output.
        /// </summary>
        [JsonProperty("gt_score")]
        [JsonConverter(typeof(ToStringJsonConverter))]
        public int GtScore;

        [JsonProperty("tb_battle_id")]
        public string TbBattleId;

        [JsonProperty("tb_score")]
        public int TbScore;

        [JsonProperty("tb_boosts_used")]
        public int TbBoostsUsed;

        [JsonProperty("tb_rounds_played")]
        public int TbRoundsPlayedDelta;

        public MergeCall() {
        }

        public override string BasePath {
            get {
                return "/ios/merge_gamestate";
            }
        }

        public override bool Mergable { get { return true; } }

        public GameState ParseResponse() {
            if (IsError) {
                throw new Exception("Response can't be parsed if errors are present");
            }

            return Response.JsonObject["gamestate"].ToObject<GameState>();
        }

        /// <summary>
        /// Checks only the lives, coins, gold, rounds and five boost deltas. Level, xp, the score
        /// fields and the Tb fields are not considered, so a call that only raised WeeklyScore from
        /// 0 to 500 still counts as empty.
        /// </summary>
        public bool IsEmpty() {
            return LivesDelta == 0 && CoinsDelta == 0 && GoldDelta == 0 && RoundsPlayedDelta == 0 && BombBoostsDelta == 0 &&
                   TimeBoostsDelta == 0 && ColorBoostsDelta == 0 && SuperCubeBoostsDelta == 0 && BlackHoleBoostsDelta == 0;
        }

        /// <summary>
        /// Folds this call into resultingMergeCall in place. If the result holds level 5,
        /// LivesDelta 2 and WeeklyScore 300, and this call holds level 4, LivesDelta -1 and
        /// WeeklyScore 450, the result becomes level 5, LivesDelta 1 and WeeklyScore 450.
        /// </summary>
        public override void Merge(MergeCall resultingMergeCall) {
            resultingMergeCall.CurrentLevel = Mathf.Max(resultingMergeCall.CurrentLevel, CurrentLevel);
            resultingMergeCall.CurrentXp = CurrentXp; // overwrite cause of issues with loss and recovery

            // Sums and maximums give the same result in any merge order; only CurrentXp and a
            // non-empty TbBattleId depend on which call is merged last.
            resultingMergeCall.LivesDelta += LivesDelta;
            resultingMergeCall.CoinsDelta += CoinsDelta;
            resultingMergeCall.GoldDelta += GoldDelta;
            resultingMergeCall.RoundsPlayedDelta += RoundsPlayedDelta;
            resultingMergeCall.BombBoostsDelta += BombBoostsDelta;
            resultingMergeCall.TimeBoostsDelta += TimeBoostsDelta;
            resultingMergeCall.ColorBoostsDelta += ColorBoostsDelta;
            resultingMergeCall.SuperCubeBoostsDelta += SuperCubeBoostsDelta;
            resultingMergeCall.BlackHoleBoostsDelta += BlackHoleBoostsDelta;
            resultingMergeCall.WeeklyScore = Mathf.Max(resultingMergeCall.WeeklyScore, WeeklyScore);
            resultingMergeCall.GtScore = Mathf.Max(resultingMergeCall.GtScore, GtScore);

            // A null or empty battle id leaves the earlier id in place, so a later call without a
            // battle does not erase it.
            if (!String.IsNullOrEmpty(TbBattleId)) {
                resultingMergeCall.TbBattleId = TbBattleId;
            }

            resultingMergeCall.TbScore = Mathf.Max(resultingMergeCall.TbScore, TbScore);
            resultingMergeCall.TbBoostsUsed += TbBoostsUsed;
            resultingMergeCall.TbRoundsPlayedDelta += TbRoundsPlayedDelta;
        }

        /// <summary>
        /// The reply's game state, read from the "gamestate" object; any field the reply lacks
        /// keeps its zero default.
        /// </summary>
        public class GameState {
            [JsonProperty("level")]
            public int CurrentLevel;

            [JsonProperty("lifes")]
            public int CurrentLives;

            [JsonProperty("xp")]
            public int CurrentXp;

            [JsonProperty("coins")]
            public int CurrentCoins;

            [JsonProperty("gold")]
            public int CurrentGold;

            [JsonProperty("week_highscore")]
            public int WeekHighscore;

            [JsonProperty("all_time_highscore")]
            public int AllTimeHighscore;

            [JsonProperty("bomb_boosts")]
            public int BombBoosts;

            [JsonProperty("time_boosts")]
            public int TimeBoosts;

            [JsonProperty("color_boosts")]
            public int ColorBoosts;

            [JsonProperty("hole_boosts")]
            public int BlackHoleBoosts;

            [JsonProperty("sort_boosts")]
            public int SuperCubeBoosts;
        }

    }
}
