/*
 * Requests a generated offer from the android offers path and turns the reply into
 * GenerateOfferResponse. The reply can come from the call's received response or from a raw JSON
 * string. Both static helpers reject missing input with a NullReferenceException before parsing.
 */
using System;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls {

	public class GenerateOfferMobileCall : BackendCall {

		/// <summary>
		/// Guards the instance parse: a null call, or a call with no response yet, throws here. A
		/// response that ended in error then throws from the instance ParseResponse.
		/// </summary>
		public static GenerateOfferResponse ParseResponse(GenerateOfferMobileCall call) {
			if (call == null || call.Response == null) {
				throw new NullReferenceException("Response or call object itself is null!");
			}
			return call.ParseResponse();
		}

		/// <summary>
		/// Deserializes the whole string as the response object, so the offer fields must sit at
		/// the top level of the text; null or empty text throws first.
		/// </summary>
		public static GenerateOfferResponse ParseResponseFromString(string jsonString) {
			if (string.IsNullOrEmpty(jsonString)) {
				throw new NullReferenceException("Invalid or null json content found!");
			}
			return JsonConvert.DeserializeObject<GenerateOfferResponse>(jsonString);
		}

		public GenerateOfferResponse ParseResponse() {
			if (IsError) {
				throw new Exception("Response can't be parsed if errors are present");
			}
			return Response.JsonObject.ToObject<GenerateOfferResponse>();
		}

		public class GenerateOfferResponse {

			[JsonProperty("details")]
			public MissionEoRCall.RewardsDelta RewardsDelta;

			/// <summary>
			/// Null values in the reply are skipped, so StorePackageId, PackageNumber and Discount
			/// stay null when the server leaves them out or sends null.
			/// </summary>
			[JsonProperty("package_id", NullValueHandling = NullValueHandling.Ignore )]
			public string StorePackageId;

			[JsonProperty("package_number", NullValueHandling = NullValueHandling.Ignore)]
			public int? PackageNumber;

			[JsonProperty("discount", NullValueHandling = NullValueHandling.Ignore)]
			public double? Discount;
		}

		public GenerateOfferMobileCall() {
		}

		public override string BasePath {
			get {
				return "/android_offers/generate";
			}
		}

		// For the android version of the game, generating an offer does not need to be merged with merge call
		public override bool Mergable { get { return false; } }

		public override bool ShouldMock {
			get {
				return false;
			}
		}

	}
}
