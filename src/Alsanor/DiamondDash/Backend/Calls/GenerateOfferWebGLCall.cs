/*
 * Requests a generated offer from the offers path and maps the reply onto GenerateOfferResponse,
 * which carries an offer type, reward details, two prices, a package number and a level. Parsing
 * works from either the received response or a raw JSON string, and the static helpers throw on
 * null input.
 */
using System;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls {

	public class GenerateOfferWebGLCall : BackendCall {

		/// <summary>
		/// Throws NullReferenceException for a null call or a call without a response; otherwise it
		/// hands off to the instance ParseResponse, which also throws when IsError is set.
		/// </summary>
		public static GenerateOfferResponse ParseResponse(GenerateOfferWebGLCall call) {
			if (call == null || call.Response == null) {
				throw new NullReferenceException("Response or call object itself is null!");
			}
			return call.ParseResponse();
		}

		/// <summary>
		/// Reads the offer fields from the top level of the given text, the same shape the instance
		/// method reads from the response root.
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

			/// <summary>
			/// Every field except RewardsDelta ignores null values, so a reply such as
			/// {"details":{...}} leaves OfferType, Price, RealPrice, PackageNumber and Level null.
			/// </summary>
			[JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
			public string OfferType;

			[JsonProperty("details")]
			public MissionEoRCall.RewardsDelta RewardsDelta;

			[JsonProperty("price", NullValueHandling = NullValueHandling.Ignore)]
			public double? Price;

			[JsonProperty("real_price", NullValueHandling = NullValueHandling.Ignore)]
			public double? RealPrice;

			[JsonProperty("package_number", NullValueHandling = NullValueHandling.Ignore)]
			public int? PackageNumber;

			[JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
			public int? Level;
		}

		public GenerateOfferWebGLCall() {
		}

		public override string BasePath {
			get {
				return "/offers/generate";
			}
		}

		public override bool Mergable { get { return false; } }

		public override bool ShouldMock {
			get {
				return false;
			}
		}

	}
}
