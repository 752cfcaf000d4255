/*
 * Sends an offer rejection and reads the server's reply into RejectOfferResponse, whose IsValid
 * decides whether the rejection went through. Parsing has three entry points. The static method
 * checks the call and its response for null, the instance method throws when IsError is set, and
 * the string method handles raw JSON and rejects null or empty text.
 */
using System;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls {
    public class RejectOfferCall : BackendCall {
        public class RejectOfferResponse {
            [JsonProperty("message")]
            public string Message;

            public bool IsValid {
                // This is an ordinal, case-sensitive comparison, so "OK", "ok " or a missing
                // message all give false.
                get { return Message == "ok"; }
            }
        }

        public RejectOfferCall() {
        }

        public static RejectOfferResponse ParseResponse(RejectOfferCall call) {
            if (null == call || null == call.Response) {
                throw new NullReferenceException("Response or call object itself is null!");
            }

            return call.ParseResponse();
        }

        public static RejectOfferResponse ParseResponseFromString(string jsonString) {
            if (string.IsNullOrEmpty(jsonString)) {
                throw new NullReferenceException("Invalid or null json content found!");
            }

            return JsonConvert.DeserializeObject<RejectOfferResponse>(jsonString);
        }

        public RejectOfferResponse ParseResponse() {
            if (IsError) {
                throw new Exception("Response can't be parsed if errors are present");
            }

            return Response.JsonObject.ToObject<RejectOfferResponse>();
        }

        public override string BasePath => "/android_offers/reject";
        public override bool Mergable => false;
        public override bool ShouldMock => false;
    }
}
