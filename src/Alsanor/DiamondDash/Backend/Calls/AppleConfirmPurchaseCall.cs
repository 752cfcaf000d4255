/*
 * Confirms a plain Apple purchase by filling the shared confirmation fields from its arguments;
 * the path, the URL and the response handling all come from AppleConfirmBaseCall.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class AppleConfirmPurchaseCall : AppleConfirmBaseCall
    {
        #region Constructor

        public AppleConfirmPurchaseCall(DateTime purchaseDateTime, string receipt, int quantity, string currency, string version, string amountSpend, string productId, string transactionId)
        {
            // Converted to whole seconds since the Unix epoch and rounded up, so a time 12.2
            // seconds after it is sent as 13.
            _purchaseDateTimeSince1970 = Mathf.CeilToInt((float)purchaseDateTime.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            _receipt = receipt;
            _quantity = quantity.ToString();
            _currency = currency;
            _version = version;
            _amountSpend = amountSpend;
            _productId = productId;
            _transactionId = transactionId;
        }

        #endregion
    }
}
