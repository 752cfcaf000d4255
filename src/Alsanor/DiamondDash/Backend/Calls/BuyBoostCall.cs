/*
 * Buys one boost of a given base type. The constructor turns the type into the server's item code
 * and keeps the boost configuration, so that Merge can later book the boost gain and the price
 * against the shared MergeCall deltas. The reply's gamestate object carries boost counts and
 * currency balances.
 */
using System;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class BuyBoostCall : BackendCall
    {
        [JsonProperty("item_type")]
        private String _itemType;

        /// <summary>
        /// Fixed packet name that no constructor changes, so each call asks for a single item.
        /// </summary>
        [JsonProperty("packet")]
        private String _packet = "single_buy";

        private readonly BoostType.BaseType _boostBaseType;
        private readonly BoostConfiguration _boostConfiguration;

        public BuyBoostCall(BoostType.BaseType boostBaseType, BoostConfiguration boostConfiguration)
        {
            _boostBaseType = boostBaseType;
            _boostConfiguration = boostConfiguration;

            // Maps each base type to the code the server uses. Any other value throws
            // ArgumentOutOfRangeException, so no call is built without an item type.
            switch (boostBaseType)
            {
                case BoostType.BaseType.MysticBomb:
                    _itemType = "bomb";
                    break;
                case BoostType.BaseType.TimeBonus:
                    _itemType = "time";
                    break;
                case BoostType.BaseType.ColorSplash:
                    _itemType = "color";
                    break;
                case BoostType.BaseType.BlackHole:
                    _itemType = "hole";
                    break;
                case BoostType.BaseType.SuperCube:
                    _itemType = "sort";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("boostBaseType", boostBaseType, null);
            }
        }

        public override String BasePath
        {
            get { return "/game/buy_boost"; }
        }

        public override Boolean Mergable
        {
            get { return true; }
        }

        public GameState ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }
            // Expects the body to hold a gamestate object. If that key is missing, ToObject is
            // called on null and throws.
            return Response.JsonObject["gamestate"].ToObject<GameState>();
        }

        public override void Merge(MergeCall mergeCall)
        {
            // Only the delta that matches this call's boost type rises, and only by one.
            if (_boostBaseType == BoostType.BaseType.MysticBomb)
            {
                mergeCall.BombBoostsDelta++;
            }
            if (_boostBaseType == BoostType.BaseType.TimeBonus)
            {
                mergeCall.TimeBoostsDelta++;
            }
            if (_boostBaseType == BoostType.BaseType.ColorSplash)
            {
                mergeCall.ColorBoostsDelta++;
            }
            if (_boostBaseType == BoostType.BaseType.BlackHole)
            {
                mergeCall.BlackHoleBoostsDelta++;
            }
            if (_boostBaseType == BoostType.BaseType.SuperCube)
            {
                mergeCall.SuperCubeBoostsDelta++;
            }
            // The price comes off gold or off coins, depending on the configured resource. For
            // example, a black hole priced at 30 gold gives BlackHoleBoostsDelta +1 and GoldDelta
            // -30. A resource type other than these two changes no currency delta.
            if (_boostConfiguration.ResourceType == GameResources.ResourceType.Gold)
            {
                mergeCall.GoldDelta -= _boostConfiguration.Price;
            }
            if (_boostConfiguration.ResourceType == GameResources.ResourceType.Coins)
            {
                mergeCall.CoinsDelta -= _boostConfiguration.Price;
            }
        }

        /// <summary>
        /// The field names differ from the boost fields in BaseStartOfRoundCall.GameStateResponse,
        /// but they read the same JSON keys, plus gold and coins.
        /// </summary>
        public class GameState
        {
            [JsonProperty("bomb_boosts")]
            public int Bombs;

            [JsonProperty("time_boosts")]
            public int Time;

            [JsonProperty("color_boosts")]
            public int ColorSplash;

            [JsonProperty("hole_boosts")]
            public int BlackHoles;

            [JsonProperty("sort_boosts")]
            public int SuperCubes;

            [JsonProperty("gold")]
            public int Gold;

            [JsonProperty("coins")]
            public int Coins;
        }
    }
}
