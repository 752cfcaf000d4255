/*
 * Claims a gift received through a link. The constructor takes the hash from the link object, and
 * the call posts it to /gift_links/gift_link without merging or mocking. The reply gives a claim
 * status, a gift type and an amount. The reply can be read three ways: from the call itself,
 * through a static helper that first checks for a null call or response, or from a raw JSON
 * string.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class ClaimFacebookGiftCall : BackendCall
    {
        [JsonProperty("hash")]
        private string _giftToken;

        /// <summary>
        /// Throws NullReferenceException itself when the call or its response is null. Otherwise it
        /// defers to the instance ParseResponse, which in turn throws when IsError is set.
        /// </summary>
        [CanBeNull]
        public static ClaimFacebookGiftCallResponse ParseResponse(ClaimFacebookGiftCall call)
        {
            if (call == null || call.Response == null)
            {
                throw new NullReferenceException("Response or call object itself is null!");
            }

            return call.ParseResponse();
        }

        /// <summary>
        /// Reads JSON kept as text rather than taken from a live response. Null or empty text
        /// throws NullReferenceException before Newtonsoft is reached.
        /// </summary>
        [CanBeNull]
        public static ClaimFacebookGiftCallResponse ParseResponseFromString(string jsonString)
        {
            if (string.IsNullOrEmpty(jsonString))
            {
                throw new NullReferenceException("Invalid or null json content found!");
            }

            return JsonConvert.DeserializeObject<ClaimFacebookGiftCallResponse>(jsonString);
        }

        public ClaimFacebookGiftCallResponse ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }

            return Response.JsonObject.ToObject<ClaimFacebookGiftCallResponse>();
        }

        public ClaimFacebookGiftCall(FacebookGetGiftLinkCommand.FbGiftLink fbGiftLink)
        {
            // A null link leaves the hash null.
            if (fbGiftLink != null)
            {
                _giftToken = fbGiftLink.GiftHash;
            }
        }

        public override string BasePath
        {
            get { return "/gift_links/gift_link"; }
        }

        public override bool Mergable
        {
            get { return false; }
        }

        public override bool ShouldMock
        {
            get { return false; }
        }

        [JsonConverter(typeof(JsonEnumStringConverter))]
        public enum Status
        {
            [EnumMember(Value = "accepted")]
            Accepted,

            [EnumMember(Value = "not_available")]
            NotAvailable,

            [EnumMember(Value = "already_accepted")]
            AlreadyAccepted
        }

        /// <summary>
        /// Each member's EnumMember value is the string expected in the reply's type field.
        /// </summary>
        [JsonConverter(typeof(JsonEnumStringConverter))]
        public enum GiftType
        {
            [EnumMember(Value = "lives")]
            Life,

            [EnumMember(Value = "coins")]
            Coins,

            [EnumMember(Value = "gold")]
            Gold,

            [EnumMember(Value = "bomb")]
            Bomb,

            [EnumMember(Value = "time")]
            Time,

            [EnumMember(Value = "color")]
            Color,

            [EnumMember(Value = "sort")]
            Sort
        }

        public class ClaimFacebookGiftCallResponse
        {
            [JsonProperty("status")]
            public Status ClaimStatus;

            [JsonProperty("type")]
            public GiftType Type;

            /// <summary>
            /// Held as text; the Amount property below converts it on each access.
            /// </summary>
            [JsonProperty("amount")]
            public String AmountAsString;

            public int Amount
            {
                get
                {
                    int amount;
                    // Text that is not a whole 32-bit number gives 0 rather than an error: "25"
                    // gives 25, while null, "abc" or "2.5" give 0.
                    if (Int32.TryParse(AmountAsString, out amount))
                    {
                        return amount;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }
    }
}
