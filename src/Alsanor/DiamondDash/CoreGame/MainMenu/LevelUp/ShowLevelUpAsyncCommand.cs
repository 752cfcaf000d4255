/*
 * Loads the LevelUpRoot scene additively and configures it with the new level, the feature to
 * announce and whether to offer the play button, which is offered only while the MainMenu feature
 * is locked. It then yields until the modal is shown.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.LevelUp {
    public class ShowLevelUpAsyncCommand : BaseAsyncCommand {
        [Inject]
        private GameFeatures _gameFeatures;

        public Coroutine ExecuteAsync(int newLevel) {
            return StartCoroutine(Run(newLevel));
        }

        public IEnumerator Run(int newLevel) {
            bool showPlayButton = !_gameFeatures.IsUnlocked(GameFeature.MainMenu);
            // Null when the level has no feature to announce, which selects the all-features
            // layout.
            GameFeature? featureUnlocked = _gameFeatures.GetNotificableUnlockedFeature(newLevel);

            var getLevelUpCommand = CommandFactory.Get<LoadModalSceneCommand<LevelUpRoot>>();
            yield return getLevelUpCommand.ExecuteAsync(LoadSceneMode.Additive);

            var levelUpRoot = getLevelUpCommand.LoadedSceneRoot;
            levelUpRoot.Configure(newLevel, featureUnlocked, showPlayButton);
            yield return getLevelUpCommand.ShowModal();
        }
    }
}
