/*
 * Requests the current promotion and maps the reply into PromotionResponse. That type nests a
 * PromotionFilter with its PromotionLevelRequirements, and a PromotionPackage whose rewards reuse
 * MissionEoRCall.RewardsDelta, so package rewards accept the same alternative keys and nullable
 * amounts. The static ParseResponse checks the call and its response for null, and the instance
 * ParseResponse throws when IsError is set before it converts Response.JsonObject.
 * ParsePromotionResponseFromString rejects null or empty input before deserializing. IsValid tells
 * a promotion with an id from a reply without one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls {
    public class PromotionsCall : BackendCall {
        public class PromotionFilter {
            [JsonProperty("client", NullValueHandling = NullValueHandling.Ignore)]
            public string ClientIdentifier;

            [JsonProperty("trigger", NullValueHandling = NullValueHandling.Ignore)]
            public string TriggerIdentifier;

            [JsonProperty("churned", NullValueHandling = NullValueHandling.Ignore)]
            public DateTime? ChurnedDateTime;

            [JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
            public PromotionLevelRequirements LevelRequirements;

            [JsonProperty("buyer", NullValueHandling = NullValueHandling.Ignore)]
            public string Buyer;
        }

        public class PromotionLevelRequirements {
            [JsonProperty("min", NullValueHandling = NullValueHandling.Ignore)]
            public int MinLevel;

            [JsonProperty("max", NullValueHandling = NullValueHandling.Ignore)]
            public int MaxLevel;
        }

        public class PromotionPackage {
            [JsonProperty("rewards")]
            public MissionEoRCall.RewardsDelta RewardsDelta;

            [JsonProperty("price", NullValueHandling = NullValueHandling.Ignore)]
            public float? Price;

            [JsonProperty("price_point", NullValueHandling = NullValueHandling.Ignore)]
            public string PricePointIdentifier;

            [JsonProperty("discount", NullValueHandling = NullValueHandling.Ignore)]
            public double? Discount;
        }

        public class PromotionResponse {
            [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
            public string Identifier;

            [JsonProperty("package_id", NullValueHandling = NullValueHandling.Ignore)]
            public string PackageId;

            [JsonProperty("starts_at", NullValueHandling = NullValueHandling.Ignore)]
            public DateTime? StartsAtDateTime;

            [JsonProperty("ends_at", NullValueHandling = NullValueHandling.Ignore)]
            public DateTime? EndsAtDateTime;

            [JsonProperty("remaining_time", NullValueHandling = NullValueHandling.Ignore)]
            public long? RemainingTimeInSeconds;

            [JsonProperty("filter", NullValueHandling = NullValueHandling.Ignore)]
            public PromotionFilter Filter;

            [JsonProperty("package", NullValueHandling = NullValueHandling.Ignore)]
            public PromotionPackage Package;

            [JsonProperty("images", NullValueHandling = NullValueHandling.Ignore)]
            public Dictionary<string, string> ImagesDictionary;

            [JsonProperty("package_number", NullValueHandling = NullValueHandling.Ignore)]
            public int? PackageNumber;

            //Default to empty just so it is not null
            [JsonProperty("text_keys")]
            public Dictionary<string, Dictionary<string, string>> TextKeysDictionary
                = new Dictionary<string, Dictionary<string, string>>();

            /// <summary>
            /// True only for a non-empty Identifier. No other field is checked, so a valid response
            /// may still have a null Package or Filter.
            /// </summary>
            public bool IsValid {
                get { return !string.IsNullOrEmpty(Identifier); }
            }
        }

        /// <summary>
        /// Throws NullReferenceException before any parsing when the call or its Response is null.
        /// Otherwise the instance ParseResponse still throws if IsError is set.
        /// </summary>
        public static PromotionResponse ParseResponse(PromotionsCall call) {
            if (null == call || null == call.Response) {
                throw new NullReferenceException("Response or call object itself is null!");
            }

            return call.ParseResponse();
        }

        /// <summary>
        /// Null or empty input throws NullReferenceException. Any other text goes straight to
        /// JsonConvert, so malformed JSON surfaces as a Json.NET exception, and the literal null
        /// yields a null result.
        /// </summary>
        public static PromotionResponse ParsePromotionResponseFromString(string jsonString) {
            if (string.IsNullOrEmpty(jsonString)) {
                throw new NullReferenceException("Invalid or null json content found!");
            }

            return JsonConvert.DeserializeObject<PromotionResponse>(jsonString);
        }

        public PromotionResponse ParseResponse() {
            if (IsError) {
                throw new Exception("Response can't be parsed if errors are present");
            }

            return Response.JsonObject.ToObject<PromotionResponse>();
        }

        public override string BasePath {
            get { return "/promotions"; }
        }

        public override bool Mergable {
            get { return false; }
        }

        public override bool ShouldMock {
            get { return false; }
        }
    }
}
