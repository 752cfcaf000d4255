/*
 * Buys lives with a caller-given price, currency and amount: the price is subtracted from that
 * currency and the amount added to the lives Resource.
 */
namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
	using UnityEngine;
	using Foundation.Injection;
	using GameResources;
	using Missions;

	public class BuyLifeTransaction : MainPlayerModelTransaction
	{
		[Inject]
		private IMissionsManager _missionsManager;
		private readonly ResourceType _resType;
		private readonly int _cashSpent;
		private readonly int _amountBought;

		public BuyLifeTransaction(ResourceType resType, int cashSpent, int amountBought)
		{
			_resType = resType;
			_cashSpent = cashSpent;
			_amountBought = amountBought;
		}

		public override void Execute(MainPlayer mainPlayer)
		{
			var hadEnoughCurrency = mainPlayer.GetResource(_resType).HasEnough(_cashSpent);
			Debug.Log(string.Format("Buy +{0} live transaction for {1} {2}", _amountBought, _cashSpent, _resType));
			mainPlayer.GetResourceData(_resType).Subtract(_cashSpent);
			mainPlayer.GetResourceData(ResourceType.Live).Add(_amountBought);

			// track only coins live purchases
			if (_resType == ResourceType.Coins && _cashSpent > 0)
			{
				_missionsManager.ProgressTracker.TrackProgress(MissionType.MissionCoinsSpend, _cashSpent);
				_missionsManager.SaveIfDirty();
			}
		}
	}
}
