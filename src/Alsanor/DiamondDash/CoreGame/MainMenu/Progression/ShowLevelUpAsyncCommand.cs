/*
 * Loads the LevelUpRoot modal additively, configures it with the level, any notifiable unlocked
 * feature and the main-menu state, then shows it. There is no ExecuteAsync wrapper, so the caller
 * must run Run as a coroutine itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.MainMenu.Sales;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Progression
{
    public class ShowLevelUpAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        GameFeatures _gameFeatures;

        public IEnumerator Run(int newLevel)
        {
            // This is looked up before the load. A null result lets LevelUpRoot offer play when
            // the main menu is still locked.
            var featureUnlocked = _gameFeatures.GetNotificableUnlockedFeature(newLevel);
            var getLevelUpCommand = CommandFactory.Get<LoadModalSceneCommand<LevelUpRoot>>();
            yield return getLevelUpCommand.ExecuteAsync(LoadSceneMode.Additive);
            var levelUpRoot = getLevelUpCommand.LoadedSceneRoot;
            levelUpRoot.Configure(newLevel, featureUnlocked, _gameFeatures.IsUnlocked(GameFeature.MainMenu));
            yield return getLevelUpCommand.ShowModal(true);
        }

    }
}
