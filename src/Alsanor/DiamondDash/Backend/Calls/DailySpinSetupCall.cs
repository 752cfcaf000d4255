/*
 * Requests the daily spin setup from /daily_spin/setup. It sends no request fields of its own and
 * reads a reply that describes two wheels, wood and diamond.
 */
using System;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class DailySpinSetupCall : BackendCall
    {
        public override string BasePath
        {
            get { return "/daily_spin/setup"; }
        }

        public override bool Mergable
        {
            get { return false; }
        }

        public BackendResponse ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }
            return Response.JsonObject.ToObject<BackendResponse>();
        }

        /// <summary>
        /// Each wheel holds its jackpot, given as won and level numbers, and its count of free
        /// spins. The whole body maps onto this type, so both wheel keys sit at the top level of
        /// the reply.
        /// </summary>
        public class BackendResponse
        {
            [JsonProperty("wood")]
            public Wheel Wood;

            [JsonProperty("diamond")]
            public Wheel Diamond;

            public class Wheel
            {
                [JsonProperty("jackpot")]
                public Jackpot Jackpot;

                [JsonProperty("free_spins")]
                public int FreeSpins;
            }

            public class Jackpot
            {
                [JsonProperty("won")]
                public int Won;

                [JsonProperty("level")]
                public int Level;
            }
        }
    }
}
