/*
 * Level-up modal. Configure turns on the layout that matches whether a feature was unlocked, then
 * fills in the level, the score bonus and the gold. It starts the gold fly-in animation and, when
 * a feature was unlocked, its title, description, image and buttons. The play button dismisses
 * this modal and then, from the injected coroutine runner, waits until no LevelUpRoot instance
 * remains before loading the game. Dismiss stops coroutines on the CanvasScaler before the base
 * dismissal.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.LevelUp {
    public class LevelUpRoot : ModalSceneRoot {
        [SerializeField]
#pragma warning disable 0649
        private LevelUpContainer _stateAllFeaturesUnlocked;
        [SerializeField]
        private LevelUpContainer _stateFeaturesToUnlock;

        [SerializeField]
        private LevelUpUnlockedFeatures _featureUnlocks;

        [SerializeField]
        private Button _playButton;
#pragma warning restore 0649

        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private CoroutineRunner _coroutineRunner;

        [Inject]
        private GameFeatures _gameFeatures;

        [Inject]
        private IRegularEventsModel _regularEventModel;

        public void Configure(int newLevel, GameFeature? featureUnlocked, bool showPlayButton) {
            bool hasUnlockedFeature = featureUnlocked != null;

            // Exactly one of the two layouts ends up active.
            var container = hasUnlockedFeature ? _stateFeaturesToUnlock : _stateAllFeaturesUnlocked;
            _stateAllFeaturesUnlocked.gameObject.SetActive(container == _stateAllFeaturesUnlocked);
            _stateFeaturesToUnlock.gameObject.SetActive(container == _stateFeaturesToUnlock);

            container.NewLevelText.text = newLevel.ToString();

            // The bonus is a fraction turned into a whole percent, e.g. 0.05 becomes 5.
            var bonus = Mathf.RoundToInt(100 * BonusCalculator.CalculateBonusForLevel(newLevel));
            container.ExperienceScoreBonusText.text = L.Format("textScoreBonus", bonus);
            // A bonus of zero hides its row; the same applies to gold below.
            container.ExperienceScoreBonusContainer.SetActive(bonus > 0);

            var gold = GoldCalculator.CalculateGoldForLevel(newLevel);
            container.GoldBonusText.text = $"+{gold}";
            container.GoldBonusContainer.SetActive(gold > 0);

            if (EffectManager.CanAnimate()) {
                // Not awaited; the icons start from the gold row's position.
                _commandFactory
                    .Get<UpdateResourceViewAsyncCommand>()
                    .ExecuteAsync(ResourceType.Gold, container.GoldBonusContainer.transform.position, CanvasScaler);
            }

            if (hasUnlockedFeature) {
                ConfigureFeatureUnlocked(featureUnlocked.Value, showPlayButton);
            }
        }

        public void OnPlayButtonPressed() {
            // Blocks further input so the button cannot trigger a second game load.
            _canvasGroup.interactable = false;
            Dismiss();

            // To allow a restart, we have to wait until the old LevelUpRoot is dismissed
            _coroutineRunner.StartCoroutine(PlayGameWithDelay());
        }

        public override void Dismiss() {
            // Stops any coroutines running on this scene's CanvasScaler before the base dismissal.
            CanvasScaler.StopAllCoroutines();

            base.Dismiss();
        }

        private IEnumerator PlayGameWithDelay() {
            // Checks each frame until no LevelUpRoot instance is left, then starts the game.
            yield return new WaitUntil(() => !HasInstance<LevelUpRoot>());
            _commandFactory.Get<LoadIngameAsyncCommand>().ExecuteAsync(GameScenario.CreateBoostsLockedFunnelGameConfiguration(_gameFeatures));
        }

        private void ConfigureFeatureUnlocked(GameFeature featureUnlocked, bool showPlayButton) {
            // The feature needs an entry in the asset; without one GetEntry returns null and the
            // reads below fail.
            var entry = _featureUnlocks.GetEntry(featureUnlocked);
            _stateFeaturesToUnlock.FeatureUnlockedTitleText.text = L.Format(entry.TitleKey);
            _stateFeaturesToUnlock.FeatureUnlockedDescriptionText.text = L.Format(entry.DescriptionKey);
            _stateFeaturesToUnlock.FeatureUnlockedImage.sprite = entry.Sprite;
            // ShowLevelUpAsyncCommand passes true only while the MainMenu feature is locked.
            _stateFeaturesToUnlock.FeatureUnlockedPlayButton.gameObject.SetActive(showPlayButton);

            _stateFeaturesToUnlock.FeatureUnlockedOkButton.onClick.AddListener(Dismiss);
            _stateFeaturesToUnlock.FeatureUnlockedPlayButton.onClick.AddListener(OnPlayButtonPressed);
        }
    }
}
