/*
 * Buys one boost of a given type: the price and currency come from the injected boost
 * configuration, the price is taken from that currency and one unit is added to the boost's
 * Resource.
 */
namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
	using UnityEngine;
	using CoreGame.Models;
	using Foundation.Injection;
	using Missions;
	using GameResources;
	using Boosts;

	public class BuyBoostTransaction : MainPlayerModelTransaction
	{
		[Inject]
		private IMissionsManager _missionsManager;

		[Inject]
		private IBoostConfigurations _boostConfigurations;
		private readonly BoostType.BaseType _boostType;

		public BuyBoostTransaction(BoostType.BaseType boostType)
		{
			_boostType = boostType;
		}

		public override void Execute(MainPlayer mainPlayer)
		{
			var boostConfiguration = _boostConfigurations[_boostType];
			var resType = boostConfiguration.ResourceType;
			var cashSpent = boostConfiguration.Price;
			var hadEnoughCurrency = mainPlayer.GetResource(resType).HasEnough(cashSpent);

			Debug.Log(string.Format("Buy +1 boost {0} transaction for {1} {2}", _boostType, cashSpent, resType));
			mainPlayer.GetResourceData(resType).Subtract(cashSpent);
			mainPlayer.GetBoostData(_boostType).Add(1);

			// track only coins boost purchases
			if (resType == ResourceType.Coins && cashSpent > 0)
			{
				_missionsManager.ProgressTracker.TrackProgress(MissionType.MissionCoinsSpend, cashSpent);
				_missionsManager.SaveIfDirty();
			}
		}
	}
}
