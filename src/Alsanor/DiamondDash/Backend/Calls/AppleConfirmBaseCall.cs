/*
 * Holds the shared request fields and response checks for Apple purchase confirmations. Subclasses
 * fill the protected fields in their constructors and may replace the path. The class supplies its
 * own base URL, and its calls are never merged. Once a response arrives, GetResponseStatus folds
 * the HTTP code and the raw body text into one of four outcomes.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class AppleConfirmBaseCall : BackendCall
    {
        private const string DuplicatedTransactionId = "duplicate_transaction_id";
        private const string InvalidProductId = "invalid_product";

        [JsonProperty("purchase_date")]
        protected long _purchaseDateTimeSince1970;

        [JsonProperty("receipt")]
        protected string _receipt;

        [JsonProperty("quantity")]
        protected string _quantity;

        [JsonProperty("currency")]
        protected string _currency;

        [JsonProperty("version")]
        protected string _version;

        [JsonProperty("amount_spend")]
        protected string _amountSpend;

        [JsonProperty("product_id")]
        protected string _productId;

        [JsonProperty("transaction_id")]
        protected string _transactionId;


        public AppleConfirmBaseCall()
        {
        }


        public override string BasePath
        {
            get { return "/confirm_purchase"; }
        }

        public override bool Mergable
        {
            get { return false; }
        }

        public override bool IsError
        {
            get
            {
                // Counts as an error only when the response is both unsuccessful and not code 200,
                // so a 200 reply is never an error here.
                return !Response.Successful && Response.ResponseCode != 200;
            }
        }

        public bool IsDuplicatedTransaction
        {
            get
            {
                // Plain substring search on the raw body text, so the marker matches anywhere in
                // it. A missing response or missing text gives false rather than throwing.
                return Response != null && Response.Text != null && Response.Text.Contains(DuplicatedTransactionId);
            }
        }

        public bool IsInvalidProduct
        {
            get
            {
                return Response != null && Response.Text != null && Response.Text.Contains(InvalidProductId);
            }
        }

        public enum ResponseStatus
        {
            Accepted,
            Error,
            InvalidProduct,
            AlreadyConfirmed
        }


        public override string GetBaseUrl()
        {
            return "https://ddm-payment.example";
        }

        public ResponseStatus GetResponseStatus()
        {
            // Order matters here. A 200 code wins over any marker in the text. The duplicate check
            // runs before the invalid-product check, so a body holding both markers gives
            // AlreadyConfirmed. A null response falls through to Error.
            if (Response != null && Response.ResponseCode == 200)
            {
                return ResponseStatus.Accepted;
            }
            else if (IsDuplicatedTransaction)
            {
                return ResponseStatus.AlreadyConfirmed;
            }
            else if (IsInvalidProduct)
            {
                return ResponseStatus.InvalidProduct;
            }
            else
            {
                return ResponseStatus.Error;
            }
        }
    }
}
