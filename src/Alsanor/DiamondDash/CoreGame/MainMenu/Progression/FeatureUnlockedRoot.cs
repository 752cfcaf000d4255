/*
 * Modal that announces a newly unlocked game feature, filling its title, description and image
 * from the LevelUpUnlockedFeatures entry for that feature. Configure wires the single button to
 * dismiss, or to start a game when mainMenuUnlocked is false. The start path dismisses first. It
 * then waits on the injected CoroutineRunner until no FeatureUnlockedRoot instance remains, and
 * loads the in-game scene with the boosts-locked funnel configuration.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Progression
{
	public class FeatureUnlockedRoot : ModalSceneRoot
	{
		[Header("Feature Unlocked Info View")]
		[SerializeField]
		private TextMeshProUGUI FeatureUnlockedTitleText;
		
		[SerializeField]
		private TextMeshProUGUI FeatureUnlockedDescriptionText;
		
        [SerializeField]
		private Image FeatureUnlockedImage;

        [Header("Feature Unlocked Info")]
        [SerializeField]
        private LevelUpUnlockedFeatures _featureUnlocked;

		[Header("Scene Button")]
		[SerializeField]
		private Button Button;
		
		[SerializeField]
		private TextMeshProUGUI ButtonText;
		
		[Inject]
		private CommandFactory _commandFactory;
		
		[Inject]
		private CoroutineRunner _coroutineRunner;
		
		[Inject]
		private GameFeatures _gameFeatures;

		private bool mainMenuUnlocked;
		
		public void Configure(GameFeature feature,bool mainMenuUnlocked)
		{
			var featureData = _featureUnlocked.GetEntry(feature);
			FeatureUnlockedTitleText.text = L.Format(featureData.TitleKey);
			FeatureUnlockedDescriptionText.text = L.Format(featureData.DescriptionKey);
			FeatureUnlockedImage.sprite = featureData.Sprite;
			if (!mainMenuUnlocked)
			{
				ButtonText.text = L.Format("button_play");
				Button.onClick.AddListener(OnPlayButtonPressed);
			}
			else
			{
				ButtonText.text = L.Format("button_ok");
				Button.onClick.AddListener(Dismiss);
			}
		}
		
		public void OnPlayButtonPressed()
		{
			_canvasGroup.interactable = false;
			Dismiss();

			// Runs on the injected runner rather than on this root, so the wait is not tied to
			// this object's own coroutines.
			_coroutineRunner.StartCoroutine(PlayGameWithDelay());
		}

		public override void Dismiss()
		{
			// Stops any coroutines running on the canvas scaler component before the base dismiss.
			CanvasScaler.StopAllCoroutines();
			base.Dismiss();
		}

		private IEnumerator PlayGameWithDelay()
		{
			// Waiting until this popup is gone keeps the game load from starting while it is still
			// present.
			yield return new WaitUntil(()=> !Foundation.SceneRoot.SceneRoot.HasInstance<FeatureUnlockedRoot>());
			_commandFactory.Get<LoadIngameAsyncCommand>().ExecuteAsync(GameScenario.CreateBoostsLockedFunnelGameConfiguration(_gameFeatures));
		}

	}
}
