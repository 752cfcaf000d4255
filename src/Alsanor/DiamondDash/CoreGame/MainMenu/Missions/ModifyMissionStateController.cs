/*
 * Lets the player pay gold to finish the shown mission or pay coins to swap it for another.
 * Configure must run before UpdateModel or any button press, because the MissionsRoot, player and
 * manager properties all read through the container controller stored there. UpdateModel keeps the
 * model and shows both prices. Each button disables both buttons and starts a coroutine that waits
 * for the purchases manager to fill in a MissionPurchaseToken. On success the container is told,
 * the buttons come back and the HUD refreshes; on failure the buttons come back and the gold or
 * coin shop opens.
 */
using System.Collections;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Missions.Core;
using Alsanor.DiamondDash.TrackingCalls;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions
{
	public class ModifyMissionStateController : MissionStateController
	{
		/// <summary>
		/// These properties dereference _missionContainerController, so they fail until Configure
		/// has set it.
		/// </summary>
		private MissionsRoot MissionsRoot { get { return _missionContainerController.MissionsRoot; } }
		private IMainPlayer _mainPlayer { get { return MissionsRoot._mainPlayer; } }
		private IMissionsManager MissionsManager { get { return MissionsRoot.MissionsManager; } }

		[SerializeField]
		private Button _completeButton;
		[SerializeField]
		private TextMeshProUGUI _completeButtonText;

		[SerializeField]
		private Button _changeButton;
		[SerializeField]
		private TextMeshProUGUI _changeButtonText;

		private MissionContainerController _missionContainerController;
		private MissionModel _missionModel;


		public void Configure(MissionContainerController missionContainerController)
		{
			_missionContainerController = missionContainerController;

			_completeButton.onClick.AddListener(OnCompleteMissionButtonPressed);
			_changeButton.onClick.AddListener(OnReplaceMissionButtonPressed);
		}

		public override void UpdateModel(MissionModel missionModel)
		{
			base.UpdateModel(missionModel);

			_missionModel = missionModel;

			// Completing is priced in gold and replacing in coins, both derived from the current
			// model by the manager's price table.
			_completeButtonText.text = MissionsManager.Prices.GetRequiredGoldForCompleting(_missionModel).ToString();
			_changeButtonText.text = MissionsManager.Prices.GetRequiredCoinsForReplacing(_missionModel).ToString();
		}


		private void OnCompleteMissionButtonPressed()
		{
			// Disabling both buttons first stops a second press from starting another purchase
			// while this one is still pending.
			SetInteraction(false);
			MissionsRoot._coroutineRunner.StartCoroutine(CompleteMissionByPaying());
		}

		private void OnReplaceMissionButtonPressed()
		{
			SetInteraction(false);
			MissionsRoot._coroutineRunner.StartCoroutine(ReplaceMissionByPaying());
		}


		private void SetInteraction(bool state)
		{
			_completeButton.interactable = state;
			_changeButton.interactable = state;
		}

		private IEnumerator CompleteMissionByPaying()
		{
			var purchasesManager = MissionsManager.PurchasesManager;
			// The purchases manager fills this token; WasSuccessful is only meaningful after the
			// yield below returns.
			var missionPurchaseToken = new MissionPurchaseToken();

			yield return purchasesManager.CompleteMissionByPaying(missionPurchaseToken, _missionModel);

			if (missionPurchaseToken.WasSuccessful)
			{
				TrackingCalls.TrackingCalls.TrackMission("complete_pay", _missionModel);

				// The container is notified before the buttons are re-enabled and before the HUD
				// refresh, so the HUD shows the balance after payment.
				_missionContainerController.OnMissionCompleted(_missionModel);
				SetInteraction(true);
				MissionsRoot.CommandFactory.Get<UpdateMainMenuHudCommand>().Execute(true);
			}
			else
			{
				// Buttons are re-enabled before the shop opens, and the coroutine then waits for
				// the shop command to finish.
				SetInteraction(true);
				yield return MissionsRoot.CommandFactory.Get<ShowShopGoldAsyncCommand>().ExecuteAsync();
			}
		}

		private IEnumerator ReplaceMissionByPaying()
		{
			var missionPurchaseToken = new MissionPurchaseToken();

			yield return MissionsManager.PurchasesManager.ReplaceMissionByPaying(missionPurchaseToken, _missionModel);

			if (missionPurchaseToken.WasSuccessful)
			{
				TrackingCalls.TrackingCalls.TrackMission("change_pay", _missionModel);

				// The stored model is swapped for the replacement, so later price lookups and
				// presses use the new mission.
				_missionModel = missionPurchaseToken.NewReplacedMissionModel;
				_missionContainerController.OnMissionReplaced(_missionModel);
				SetInteraction(true);
				MissionsRoot.CommandFactory.Get<UpdateMainMenuHudCommand>().Execute(true);
			}
			else
			{
				SetInteraction(true);
				yield return MissionsRoot.CommandFactory.Get<ShowShopCoinsAsyncCommand>().ExecuteAsync();
			}
		}
	}
}
