/*
 * Brings up the main menu by loading its scene in place of all others and resetting the modal
 * background. It then optionally shows the HUD and refreshes video ads, plays the pending
 * notification commands one after another, and finally configures the menu root. Each step waits
 * for the previous one, so notifications start only once the scene and HUD are in place.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.Notifications.Providers;
using Alsanor.DiamondDash.Services.VideoAds;

namespace Alsanor.DiamondDash.CoreGame.MainMenu
{
    public class LoadMainMenuAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        private ModalSceneManager _modalBackground;
        [Inject]
        private IPendingNotifications _pendingNotifications;
        [Inject] private ViewModelController _viewModelC;

        public UnityEngine.Coroutine ExecuteAsync(bool loadSubscenes)
        {
            return StartCoroutine(Run(loadSubscenes));
        }
        
        public IEnumerator Run(bool loadSubscenes, bool openTournaments = true)
        {
            // Multi-touch input is switched off for the main menu.
            Input.multiTouchEnabled = false;
            LoadSceneCommand<MainMenuRoot> loadMainMenuCommand = CommandFactory.Get<LoadSceneCommand<MainMenuRoot>>();
            yield return loadMainMenuCommand.ExecuteAsync(LoadSceneMode.Single, null);
            // Runs after the single-mode load, once the previous scenes are gone, so their assets
            // can be released.
            Resources.UnloadUnusedAssets();
            _modalBackground.Reset();
            // Resets the modal background manager for the new scene, then sets its MinLevel to 1.
            _modalBackground.MinLevel = 1;
            
            if (loadSubscenes)
            {
                yield return CommandFactory.Get<ShowMainMenuHudAsyncCommand>().Run();
                CommandFactory.Get<RefreshVideoAdsCommand>().Execute();
            }

            // The notification commands run strictly in this order, each finishing before the next
            // starts.
            yield return CommandFactory.Get<EoRNotification>().Run();
            yield return CommandFactory.Get<SpecialMissionEoRNotification>().Run();
            yield return CommandFactory.Get<LevelUpNotification>().Run();
            yield return CommandFactory.Get<FeatureUnlockedNotification>().Run();
            yield return CommandFactory.Get<TeamBattleCharmUpgradeNotification>().Run();
            // Cleared only after every notification has run.
            _viewModelC.LevelUpAvailable = false;

            MainMenuRoot mainMenuRoot = loadMainMenuCommand.LoadedSceneRoot;
            // Passing loadSubscenes as loadHome means the home scene is loaded only when the HUD
            // was. ExecuteAsync leaves openTournaments at its default of true.
            yield return StartCoroutine(mainMenuRoot.Configure(loadSubscenes, openTournaments));
        }
    }
}
