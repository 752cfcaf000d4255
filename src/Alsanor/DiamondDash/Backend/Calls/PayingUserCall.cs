/*
 * Requests whether the current user is a paying user and turns the JSON reply into a
 * PayingUserResponse, either from the call's own response or from a raw JSON string. The static
 * ParseResponse checks the call and its response for null before delegating to the instance
 * method, which refuses to parse when IsError is set.
 */
using System;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls {
    public class PayingUserCall : BackendCall {
        public class PayingUserResponse {
            [JsonProperty("result")] public bool IsPayingUser;
            /// <summary>
            /// Stays null when the reply has no last_transaction_in value, while IsPayingUser falls
            /// back to false when result is absent.
            /// </summary>
            [JsonProperty("last_transaction_in")] public long? LastTransactionTimestamp;
        }

        public static PayingUserResponse ParseResponse(PayingUserCall call) {
            if (null == call || null == call.Response) {
                throw new NullReferenceException("Response or call object itself is null!");
            }

            return call.ParseResponse();
        }

        public static PayingUserResponse ParseResponseFromString(string jsonString) {
            if (string.IsNullOrEmpty(jsonString)) {
                throw new NullReferenceException("Invalid or null json content found!");
            }

            return JsonConvert.DeserializeObject<PayingUserResponse>(jsonString);
        }

        public PayingUserResponse ParseResponse() {
            if (IsError) {
                throw new Exception("Response cannot be parsed. Error has been found!");
            }

            return Response.JsonObject.ToObject<PayingUserResponse>();
        }

        public override string BasePath {
            get { return "/transactions/paying_user"; }
        }

        public override bool Mergable {
            get { return false; }
        }

        public override bool ShouldMock {
            get { return false; }
        }
    }
}
