/*
 * Loads the feature-unlocked modal scene additively, configures it with the feature and the
 * current main-menu unlock state, then shows it. ExecuteAsync starts Run as a coroutine on the
 * command and returns a handle that the caller can yield on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Progression
{
    public class ShowFeatureUnlockedAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        GameFeatures _gameFeatures;

        public Coroutine ExecuteAsync(GameFeature feature)
        {
            return StartCoroutine(Run(feature));
        }

        public IEnumerator Run(GameFeature feature)
        {
            var featureUnlockedCommand = CommandFactory.Get<LoadModalSceneCommand<FeatureUnlockedRoot>>();
            yield return featureUnlockedCommand.ExecuteAsync(LoadSceneMode.Additive);
            // The root is read only after the load has finished yielding.
            var featureUnlockedRoot = featureUnlockedCommand.LoadedSceneRoot;
            // The main-menu state is read at this point, after the scene has loaded.
            featureUnlockedRoot.Configure(feature, _gameFeatures.IsUnlocked(GameFeature.MainMenu));
            yield return featureUnlockedCommand.ShowModal(true);
        }
    }
}
