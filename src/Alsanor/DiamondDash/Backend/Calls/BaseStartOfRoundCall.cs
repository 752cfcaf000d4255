using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.Backend.Calls
{
    /// <summary>
    /// Starts a round and reports the boosts in use. In a merge, each base boost costs one charge,
    /// plus one round, and one life unless it is a tutorial round.
    /// </summary>
    public abstract class BaseStartOfRoundCall : BackendCall
    {
        [JsonProperty("tutorial_round")]
        private bool _isTutorialRound;

        [JsonProperty("used_boosts")]
        private List<string> _usedBoosts;

        private readonly List<BoostType> _originalBoosts;

        protected BaseStartOfRoundCall(List<BoostType> enabledBoosts, bool shouldSubtractLives)
        {
            // No life is taken in a tutorial round. The flag is the reverse of the subtract-lives
            // argument.
            _isTutorialRound = !shouldSubtractLives;
            _originalBoosts = enabledBoosts;
            // Holds up to one server code for each of the five base boost types, added in a fixed
            // order.
            _usedBoosts = new List<string>(5);

            if (BoostType.ContainsBaseBoost(enabledBoosts, BoostType.BaseType.MysticBomb))
            {
                _usedBoosts.Add("bomb");
            }

            if (BoostType.ContainsBaseBoost(enabledBoosts, BoostType.BaseType.TimeBonus))
            {
                _usedBoosts.Add("time");
            }

            if (BoostType.ContainsBaseBoost(enabledBoosts, BoostType.BaseType.ColorSplash))
            {
                _usedBoosts.Add("color");
            }

            if (BoostType.ContainsBaseBoost(enabledBoosts, BoostType.BaseType.BlackHole))
            {
                _usedBoosts.Add("hole");
            }

            if (BoostType.ContainsBaseBoost(enabledBoosts, BoostType.BaseType.SuperCube))
            {
                _usedBoosts.Add("sort");
            }
        }

        public override Boolean Mergable
        {
            get { return true; }
        }

        /// <summary>
        /// Returns null when the response has no "gamestate" key, rather than throwing.
        /// </summary>
        public GameStateResponse ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }
            JToken gameState = Response.JsonObject["gamestate"];
            return gameState == null ? null : gameState.ToObject<GameStateResponse>();
        }

        /// <summary>
        /// Counts down one of each base boost found in the original list. The round count changes
        /// every time; a life only when the round takes one.
        /// </summary>
        public override void Merge(MergeCall mergeCall)
        {
            if (BoostType.ContainsBaseBoost(_originalBoosts, BoostType.BaseType.MysticBomb))
            {
                mergeCall.BombBoostsDelta--;
            }
            if (BoostType.ContainsBaseBoost(_originalBoosts, BoostType.BaseType.TimeBonus))
            {
                mergeCall.TimeBoostsDelta--;
            }
            if (BoostType.ContainsBaseBoost(_originalBoosts, BoostType.BaseType.ColorSplash))
            {
                mergeCall.ColorBoostsDelta--;
            }
            if (BoostType.ContainsBaseBoost(_originalBoosts, BoostType.BaseType.BlackHole))
            {
                mergeCall.BlackHoleBoostsDelta--;
            }
            if (BoostType.ContainsBaseBoost(_originalBoosts, BoostType.BaseType.SuperCube))
            {
                mergeCall.SuperCubeBoostsDelta--;
            }
            // A life is taken only where the round takes one (not in a tutorial round), as the player and the server do.
            if (!_isTutorialRound) mergeCall.LivesDelta--;
            mergeCall.RoundsPlayedDelta++;
        }

        public class GameStateResponse
        {
            [JsonProperty("lifes")]
            public int Lives;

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
