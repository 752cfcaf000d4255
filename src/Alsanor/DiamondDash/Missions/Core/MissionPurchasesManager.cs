/*
 * Completes or replaces an active mission by spending the player's gold or coins, as coroutines
 * that report through a MissionPurchaseToken. Each method prices the mission through the missions
 * manager's prices and fails early if the player lacks the currency. Otherwise it spends the
 * currency locally through a transaction, applies the mission change and marks the token
 * successful. Only after that does it send a spend call to the backend. Whatever the backend
 * answers, the local spend and mission change stay in place. The backend response only decides
 * whether spend tracking is sent: merged, insufficient-resources and error responses end the
 * coroutine without tracking.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Missions.Core {
	public class MissionPurchasesManager : IMissionPurchasesManager 
	{
		/// <summary>
		/// Response code that the backend uses for a spend the server-side balance could not cover.
		/// </summary>
		public const long ResponseCodeUnsufficientResources = 400;

		[Inject]
		private IBackend _backend;

		[Inject]
		private IMainPlayer _mainPlayer;

		[Inject]
		private IMissionsManager _missionsManager;



		/// <summary>
		/// The token is already set when the backend request starts, so its result reflects only
		/// the local check and spend.
		/// </summary>
		public IEnumerator CompleteMissionByPaying(MissionPurchaseToken token, MissionModel missionModel)
		{
			var goldAmount = _missionsManager.Prices.GetRequiredGoldForCompleting(missionModel);

			if (_mainPlayer.Gold.HasEnough(goldAmount) == false)
			{
				token.WasSuccessful = false;
				yield break;
			}

			// The gold is deducted and the mission completed locally before the backend is asked.
			// A failed or rejected request does not undo either.
			_mainPlayer.ExecuteTransaction(new CompleteMissionByPayingTransaction(goldAmount));
			_missionsManager.CompleteActiveMission(missionModel);
			token.WasSuccessful = true;

			var currencySpendCall = new MissionCurrencySpendCall(ResourceType.Gold, goldAmount );
			yield return _backend.Request( currencySpendCall );

			// A merged response ends the coroutine before the response code or error checks, and
			// no spend is tracked.
			if (currencySpendCall.Response.WasMerged)
			{
				yield break;
			}

			if (currencySpendCall.Response.ResponseCode == ResponseCodeUnsufficientResources)
			{
				WooDebug.LogWarning("No enough remote resources! " );
				yield break;
			}

			if ( currencySpendCall.IsError )
			{
				yield break;
			}

			// Reached only when the request was not merged, not rejected for resources and not an
			// error. Only a clean backend spend is tracked.
			TrackingCalls.TrackingCalls.TrackSpend("mission", missionModel.Id.ToLower(), 1, ResourceType.Gold, goldAmount);
		}


		/// <summary>
		/// Same sequence as completing, but with coins. The replacement mission returned by the
		/// missions manager is handed to the caller through the token.
		/// </summary>
		public IEnumerator ReplaceMissionByPaying(MissionPurchaseToken token, MissionModel missionModel)
		{
			var coinsAmount = _missionsManager.Prices.GetRequiredCoinsForReplacing(missionModel);

			if (_mainPlayer.Coins.HasEnough(coinsAmount) == false)
			{
				token.WasSuccessful = false;
				yield break;
			}

			_mainPlayer.ExecuteTransaction(new ReplaceMissionPayingTransaction(coinsAmount));
			// The replacement happens locally before the backend request, so the caller gets the
			// new mission even if the spend call later fails.
			token.NewReplacedMissionModel = _missionsManager.ReplaceActiveMissionWithNewMission(missionModel);
			token.WasSuccessful = true;


			var currencySpendCall = new MissionCurrencySpendCall(ResourceType.Coins, coinsAmount );
			yield return _backend.Request( currencySpendCall );

			if (currencySpendCall.Response.WasMerged)
			{
				yield break;
			}

			if (currencySpendCall.Response.ResponseCode == ResponseCodeUnsufficientResources)
			{
				WooDebug.LogWarning("No enough remote resources! " );
				yield break;
			}

			if ( currencySpendCall.IsError )
			{
				yield break;
			}

			TrackingCalls.TrackingCalls.TrackSpend("mission", missionModel.Id.ToLower(), 1, ResourceType.Coins, coinsAmount);
		}
	}
}
