/*
 * Confirms an Apple offer purchase. It fills the shared confirmation fields, adds the rewards
 * delta and the package number, and posts to /confirm instead of the base path.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class AppleConfirmOfferPurchaseCall : AppleConfirmBaseCall
    {
        /// <summary>
        /// This field has no NullValueHandling setting, so it is written out even when null.
        /// </summary>
        [JsonProperty("details")]
        private MissionEoRCall.RewardsDelta _purchaseDetails;
		
		[JsonProperty("package_number")]
		private int _packageNumber;

        #region Constructor

        public AppleConfirmOfferPurchaseCall( 
			DateTime purchaseDateTime, string receipt, int quantity, string currency, string version,
			string amountSpend, string productId, string transactionId, 
			MissionEoRCall.RewardsDelta purchaseDetails, int packageNumber )
        {
			// Seconds since the Unix epoch, rounded up: a time 90.4 seconds after the epoch is
			// sent as 91.
			_purchaseDateTimeSince1970 = Mathf.CeilToInt((float)purchaseDateTime.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            _receipt = receipt;
            // Quantity travels as text, so 3 is sent as "3".
            _quantity = quantity.ToString();
            _currency = currency;
            _version = version;
            _amountSpend = amountSpend;
            _productId = productId;
            _transactionId = transactionId;
			_packageNumber = packageNumber;
			_purchaseDetails = purchaseDetails;
        }
        #endregion

        public override string BasePath
        {
            get { return "/confirm"; }
        }
    }
}
