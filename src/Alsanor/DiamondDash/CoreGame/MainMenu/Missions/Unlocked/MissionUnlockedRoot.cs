/*
 * Modal that announces an unlocked special mission. Its play button closes this modal and opens
 * the rewards modal for the special game mode the missions manager currently reports.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Alsanor.DiamondDash.CoreGame.MainMenu.Missions.Rewards;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Missions;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions.Unlocked
{
	public class MissionUnlockedRoot : ModalSceneRoot
	{
		[Inject]
		public IMissionsManager MissionsManager;
		[Inject]
		public CommandFactory CommandFactory;

		[Header("Scene Button"), SerializeField]
		private Button Button;
		[SerializeField]
		private TextMeshProUGUI ButtonText;


		/// <summary>
		/// Must be called before the button can do anything, because the click listener is only
		/// added here.
		/// </summary>
		public void Configure()
		{
			Button.onClick.AddListener(OnPlayPressed);

			ButtonText.text = L.Format("button_play");
		}

		private void OnPlayPressed()
		{
			// This modal is dismissed first, then the rewards modal is started and not awaited.
			Dismiss();

			// The mode is read when play is pressed, not when the modal is configured.
			var mode = MissionsManager.CurrentSpecialLevel();
			var command = CommandFactory.Get<ShowMissionRewardsAsyncCommand>();
			command.ExecuteAsync(mode);
		}
	}
}
