/*
 * Keeps purchases that have started but are not yet confirmed, keyed by product id and saved under
 * a fixed store name after every change. Each entry holds a package number and rewards until the
 * purchase is consumed or fails.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Offers;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Payment
{
	public class PendingPurchase
	{
		/// <summary>
		/// The private fields carry JsonProperty, so they are serialized and read back even without
		/// public setters.
		/// </summary>
		[JsonProperty] private int _packageNumber;
		[JsonProperty] private MissionEoRCall.RewardsDelta _rewards;

		public PendingPurchase(int packageNumber, MissionEoRCall.RewardsDelta rewards)
		{
			_packageNumber = packageNumber;
			_rewards = rewards;
		}

		public int PackageNumber
		{
			get { return _packageNumber; }
		}

		public MissionEoRCall.RewardsDelta Rewards
		{
			get { return _rewards; }
		}
	}

	public class PendingPurchaseCache : CommonSerializer<PendingPurchaseCache>
	{
		private const string StoreName = "pending_purchase_cache";
		/// <summary>
		/// Adding the same product id again replaces its entry.
		/// </summary>
		[JsonProperty] private Dictionary<string, PendingPurchase> _data = new Dictionary<string, PendingPurchase>(); 

		public static PendingPurchaseCache LoadOrCreate()
		{
			return LoadOrCreate(StoreName, 1, null);
		}

		public void AddAndSave(string productId, PurchasableModel purchasable)
		{
			// A null purchasable records nothing and saves nothing.
			if (purchasable != null)
			{
				var pendingPurchase = new PendingPurchase(purchasable.GetPackageNumber(), purchasable.GetRewards());
				_data[productId] = pendingPurchase;
				Save(StoreName);
				WooDebug.Log("[PENDING PURCHASE] added: " + productId);
			}
		}

		public PendingPurchase Get(string identifier)
		{
			// Returns null for an unknown id instead of throwing.
			return _data.ContainsKey(identifier) ? _data[identifier] : null;
		}

		public void RemoveAndSave(string productId)
		{
			if (_data.ContainsKey(productId))
			{
				_data.Remove(productId);
				Save(StoreName);
				WooDebug.Log("[PENDING PURCHASE] removed: " + productId);
			}
		}
	}
}
