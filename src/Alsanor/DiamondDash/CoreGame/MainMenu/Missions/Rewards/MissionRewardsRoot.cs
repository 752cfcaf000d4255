/*
 * Modal scene that explains one special mission game mode and starts a round of it. Configure
 * stores the mode, wires the play button and fills the headline and description from localization
 * keys chosen by the mode. Pressing play builds a special-mission game configuration from the
 * injected game features, the regular-events model and the stored mode, then hands it to the
 * in-game loading command.
 */
using System;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions.Rewards
{
	public class MissionRewardsRoot : ModalSceneRoot
	{
		[Inject]
		public IMissionsManager MissionsManager;
		[Inject]
		public CommandFactory CommandFactory;
		[Inject]
		private GameFeatures _gameFeatures;
		[Inject]
		private IRegularEventsModel _regularEventsModel;

		[SerializeField]
		private Button _playButton;
		[SerializeField]
		private TextMeshProUGUI _headline;
		[SerializeField]
		private TextMeshProUGUI _description;

		private GameMode _gameMode;


		/// <summary>
		/// Call once after the scene loads. The play listener is added before InitializeView, so it
		/// stays attached even when InitializeView throws for an unsupported mode.
		/// </summary>
		public void Configure(GameMode mode)
		{
			_gameMode = mode;

			_playButton.onClick.AddListener(OnPlayPressed);

			InitializeView();
		}


		private void OnPlayPressed()
		{
			// The loading coroutine is started but not awaited here.
			var command = CommandFactory.Get<LoadIngameAsyncCommand>();

			command.ExecuteAsync(GameScenario.CreateSpecialMissionGameConfiguration(_gameFeatures, _regularEventsModel, _gameMode));
		}

		private void InitializeView()
		{
			// Key numbers do not follow the order of the cases; for example, GemsAsCoins uses the
			// tutorial 2 keys and DiamondsAsGold uses the tutorial 3 keys.
			switch (_gameMode)
			{
				case GameMode.DiamondsAsGold:
					_headline.text = L.Format(LocaKeys.labelMissionsSpecialTutorial3);
					_description.text = L.Format(LocaKeys.textMissionsSpecialTutorial3);
					break;
				case GameMode.GoldDrop:
					_headline.text = L.Format(LocaKeys.labelMissionsSpecialTutorial5);
					_description.text = L.Format(LocaKeys.textMissionsSpecialTutorial5);
					break;
				case GameMode.GemsAsCoins:
					_headline.text = L.Format(LocaKeys.labelMissionsSpecialTutorial2);
					_description.text = L.Format(LocaKeys.textMissionsSpecialTutorial2);
					break;
				case GameMode.CollectAllColors:
					_headline.text = L.Format(LocaKeys.labelMissionsSpecialTutorial1);
					_description.text = L.Format(LocaKeys.textMissionsSpecialTutorial1);
					break;
				case GameMode.PushPanic:
					_headline.text = L.Format(LocaKeys.labelMissionsSpecialTutorial4);
					_description.text = L.Format(LocaKeys.textMissionsSpecialTutorial4);
					break;
				case GameMode.BiggestGroup:
					_headline.text = L.Format(LocaKeys.labelMissionsSpecialTutorial6);
					_description.text = L.Format(LocaKeys.textMissionsSpecialTutorial6);
					break;
				case GameMode.CollectGoldDust:
					_headline.text = L.Format(LocaKeys.labelMissionsSpecialTutorial8);
					_description.text = L.Format(LocaKeys.textMissionsSpecialTutorial8);
					break;
				default:
					// Any mode without a case above, such as a value added to GameMode later,
					// throws here.
					throw new ArgumentOutOfRangeException(nameof(_gameMode), _gameMode, null);
			}
		}
	}
}
