/*
 * Loads the main menu HUD scene additively and configures its root, then does the same for the
 * navigation bar scene. Each step waits for its scene to load. If a root comes back null the
 * command ends there, so a failed HUD load also leaves the navigation bar unloaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud
{
    public class ShowMainMenuHudAsyncCommand : AsyncCommand
    {
        [Inject]
        private GameFeatures _gameFeatures;
        
        public override IEnumerator Run()
        {
            var loadCommand = CommandFactory.Get<LoadSceneCommand<MainMenuHudRoot>>();
            yield return loadCommand.ExecuteAsync(LoadSceneMode.Additive, null);

            var mainMenuHudRoot = loadCommand.LoadedSceneRoot;
            if (mainMenuHudRoot == null)
            {
                yield break;
            }
            // The HUD root is configured right after it loads, before the navigation bar scene is
            // requested.
            mainMenuHudRoot.Configure();

            var loadCommandNav = CommandFactory.Get<LoadSceneCommand<MainMenuNavBarRoot>>();
            yield return loadCommandNav.ExecuteAsync(LoadSceneMode.Additive, null);

            var mainMenuNavBarRoot = loadCommandNav.LoadedSceneRoot;
            if (mainMenuNavBarRoot == null)
            {
                yield break;
            }
            mainMenuNavBarRoot.Configure();
        }
    }
}
