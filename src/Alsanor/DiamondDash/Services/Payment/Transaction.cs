/*
 * Purchase data passed to the confirm commands. After ProcessPurchase, receiptInBase64 holds the
 * cleaned purchase json, not Base64 text.
 */
using System.Collections.Generic;

namespace Alsanor.DiamondDash.Services.Payment
{
	public class Transaction
	{
		public string storeId;
		public string transactionId;
		public string productId;
		public string receiptInBase64;
		public string signature;
		public Dictionary<string, object> trackingData = new Dictionary<string, object>();
	}
}
