/*
 * Reports a transaction id together with a map of string keys to reward amounts to the /fyber2
 * path, and reads a single response message string from the root of the reply.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Alsanor.DiamondDash.Backend.Calls {

    public class Fyber2Call : BackendCall {

        [JsonProperty("transaction_id")]
        public string TransactionId;

        [JsonProperty("rewards")]
        public Dictionary<string, int> Rewards;

		public Fyber2Call(string transactionId, Dictionary<string, int> rewards) {
            TransactionId = transactionId;
            Rewards = rewards;
        }

		public override string BasePath {
            get {
                return "/fyber2";
            }
        }

		public override bool Mergable { get { return false; } }

		/// <summary>
		/// Builds a new, separate call from a JSON string with the same property names; it neither
		/// reads nor changes the instance it is called on.
		/// </summary>
		public Fyber2Call FromJson(string jsonString) {
            return JsonConvert.DeserializeObject<Fyber2Call>(jsonString);
        }

        /// <summary>
        /// Throws when the call ended in error; otherwise the "response" key at the JSON root
        /// becomes ResponseMessage.
        /// </summary>
        public FyberResponse ParseResponse() {
			if (IsError) {
				throw new Exception("Response can't be parsed if errors are present");
			}

            return Response.JsonObject.ToObject<FyberResponse>();
        }

        public class FyberResponse {

            [JsonProperty("response")]
            public string ResponseMessage;
        }
    }
}
