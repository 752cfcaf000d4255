/*
 * Facebook preferred-currency data read from JSON, defaulting to USD at exchange rates of one.
 */
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Services.Payment
{
	public class FBPreferredCurrency
	{
		[JsonProperty("usd_exchange")]
		public float UsdExchange = 1.0f;

		[JsonProperty("usd_exchange_inverse")]
		public float UsdExchangeInverse = 1.0f;

		[JsonProperty("user_currency")]
		public string UserCurrency = "USD";
	}
}
