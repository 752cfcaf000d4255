/*
 * Sends a transaction id to the transactions data path as a non-mergeable call and reads back the
 * transaction id the server returns inside its data object.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Alsanor.DiamondDash.Backend.Calls {
	public class FacebookConfirmPurchaseCall : BackendCall {

        [JsonProperty("transaction_id")]
		public string TransactionId;

		public FacebookConfirmPurchaseCall(string transactionId) {
			TransactionId = transactionId;
		}


		public override string BasePath {
			get {
				return "/transactions/data";
			}
		}

		public override bool Mergable { get { return false; } }

		/// <summary>
		/// Throws once the call has ended in error; otherwise it logs the raw response, then maps
		/// the "data" child of the JSON root, not the root itself, onto BackendResponse.
		/// </summary>
		public BackendResponse ParseResponse() {
			if (IsError) {
				throw new Exception("Response can't be parsed if errors are present");
			}
            Debug.Log(Response);
			return Response.JsonObject["data"].ToObject<BackendResponse>();
		}

		public class BackendResponse {
            [JsonProperty("transaction_id")]
            public string TransactionId;
		}

    }
}
