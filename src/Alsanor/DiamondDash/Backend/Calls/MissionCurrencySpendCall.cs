/*
 * Records spending of gold or coins on the currency spend path. When merged, it subtracts the
 * amount from the matching delta of a MergeCall.
 */
using Newtonsoft.Json;
using System;
using Alsanor.DiamondDash.GameResources;

namespace Alsanor.DiamondDash.Backend.Calls {

	public class MissionCurrencySpendCall : BackendCall {

		[JsonProperty("currency")]
		private string _currency;

		[JsonProperty("amount")]
		private readonly int _amount;

		/// <summary>
		/// Not serialized; it keeps the enum so that Merge can pick the delta without parsing the
		/// lowercase name back.
		/// </summary>
		private ResourceType _originalResourceType;

		/// <summary>
		/// Any resource other than Gold or Coins throws. The JSON currency is the enum name in
		/// lowercase, so Gold is sent as "gold".
		/// </summary>
		public MissionCurrencySpendCall(ResourceType currency, int amount) {
			if (currency != ResourceType.Gold && currency != ResourceType.Coins) {
				throw new ArgumentOutOfRangeException("currency");
			}
			_originalResourceType = currency;
			_currency = Enum.GetName(typeof(ResourceType), currency).ToLower();
			_amount = amount;
		}

		public override string BasePath {
			get {
				return "/currency/spend";
			}
		}

		public override bool Mergable { get { return true; } }

		/// <summary>
		/// Spending 50 gold turns a GoldDelta of 20 into -30; coins work the same way on
		/// CoinsDelta.
		/// </summary>
		public override void Merge(MergeCall mergeCall) {
			if (_originalResourceType == ResourceType.Gold) {
				mergeCall.GoldDelta -= _amount;
			}

			if (_originalResourceType == ResourceType.Coins) {
				mergeCall.CoinsDelta -= _amount;
			}
		}
	}
}
