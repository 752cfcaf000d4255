/*
 * Reports lives bought with currency at /game/use_currency. When merged, it adds the bought lives
 * to the shared lives delta and subtracts the amount spent from gold.
 */
using Newtonsoft.Json;
using System;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class BuyLifeCall : BackendCall
    {
        [JsonProperty("cash_spent")]
        private int _cashSpent;

        [JsonProperty("amount_bought")]
        private int _amountBought;

        public BuyLifeCall(int cashSpent, int amountBought)
        {
            _cashSpent = cashSpent;
            _amountBought = amountBought;
        }

        public override string BasePath
        {
            get { return "/game/use_currency"; }
        }

        public override bool Mergable
        {
            get { return true; }
        }

        public GameState ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }
            // Reads only the gamestate sub-object; a body without that key throws here.
            return Response.JsonObject["gamestate"].ToObject<GameState>();
        }

        /// <summary>
        /// The spending always comes off gold here. For example, cashSpent 10 and amountBought 5
        /// give LivesDelta +5 and GoldDelta -10.
        /// </summary>
        public override void Merge(MergeCall resultingMergeCall)
        {
            resultingMergeCall.LivesDelta += _amountBought;
            resultingMergeCall.GoldDelta -= _cashSpent;
        }

        public class GameState
        {
            [JsonProperty("lifes")]
            public int Lifes;

            [JsonProperty("gold")]
            public int Gold;
        }
    }
}
