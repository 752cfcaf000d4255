/*
 * Builds the request that reports an Android in-app purchase to /payment/android and reads the
 * reply as a status, an order list and a balance. Callers pick one of two constructors: the short
 * one for a plain purchase, or the long one when a rewards delta and a package number belong to
 * the purchase. The call is never merged with others. ParseResponse must only run once the
 * response is free of errors, because it throws otherwise.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class AndroidPaymentCall : BackendCall
    {
        [JsonProperty("price")]
        private string _price;

        [JsonProperty("version")]
        private string _version;

        [JsonProperty("price_currency_code")]
        private string _currencyCode;

        [JsonProperty("receipt")]
        private Receipt _receipt;

        [JsonProperty("userId")]
        private string _testUserId;

		/// <summary>
		/// The short constructor leaves this null, and NullValueHandling.Ignore then drops the key
		/// from the JSON instead of sending null. The same holds for package_number below.
		/// </summary>
		[JsonProperty("details", NullValueHandling = NullValueHandling.Ignore)]
		private MissionEoRCall.RewardsDelta _purchaseDetails;

		[JsonProperty("package_number", NullValueHandling = NullValueHandling.Ignore)]
		private int? _packageNumber;

        /// <summary>
        /// Fixed default that neither public constructor changes, so each request built through
        /// them carries the same provider tag.
        /// </summary>
        [JsonProperty("billingProvider")]
        private string _billingProvider = "google_play";

        public AndroidPaymentCall(string price, string version, string currencyCode, Receipt receipt, string userId)
        {
            _price = price;
            _version = version;
            _currencyCode = currencyCode;
            _receipt = receipt;
            _testUserId = userId;
			_purchaseDetails = null;
			_packageNumber = null;
        }

		public AndroidPaymentCall(string price, string version, string currencyCode, Receipt receipt, string userId, MissionEoRCall.RewardsDelta purchaseDetails, int packageNumber)
		{
			_price = price;
			_version = version;
			_currencyCode = currencyCode;
			_receipt = receipt;
			_testUserId = userId;
			_purchaseDetails = purchaseDetails;
			_packageNumber = packageNumber;
		}


        /// <summary>
        /// Parameterless constructor for Newtonsoft when it rebuilds the call from JSON; it sets no
        /// fields itself, so every value comes from the stored data.
        /// </summary>
        [JsonConstructor]
        AndroidPaymentCall()
        {
        }

        public override Boolean Mergable
        {
            get { return false; }
        }

        public override String BasePath
        {
            get { return "/payment/android"; }
        }

        public BackendResponse ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }
            // Maps the whole response body, not a sub-key, onto BackendResponse.
            return Response.JsonObject.ToObject<BackendResponse>();
        }

        public class BackendResponse
        {
            [JsonProperty("status")]
            public Status Status;

            [JsonProperty("orders")]
            public List<String> Orders;

			[JsonProperty("balance")]
			public MissionEoRCall.RewardsDelta Balance;
        }

        [JsonConverter(typeof(JsonEnumStringConverter))]
        public enum Status
        {
            [EnumMember(Value = "accepted")]
            Accepted,

            [EnumMember(Value = "rejected")]
            Rejected,

            [EnumMember(Value = "already_accepted")]
            AlreadyAccepted,

            [EnumMember(Value = "already_confirmed")]
            AlreadyConfirmed
        }

        public class Receipt
        {
            [JsonProperty("inapp_signed_data")]
            public string SignedData;

            [JsonProperty("inapp_signature")]
            public string Signature;
        }
    }
}
