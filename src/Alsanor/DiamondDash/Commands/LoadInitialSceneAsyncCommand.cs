/*
 * Decides what to show first when the game starts. A force-update screen or an offline popup can
 * end the flow early. Otherwise it hides the WebGL progress bar and shows the GDPR popup, then
 * opens either the welcome flow or the main screen.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.MainMenu.ForceUpdate;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Welcome;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Commands
{
    public class LoadInitialSceneAsyncCommand : BaseAsyncCommand
    {
        [Inject] private CommandFactory        _commandFactory;
        [Inject] private IMainPlayer           _mainPlayer;
        [Inject] private UpdateChecker         _updateChecker;
        [Inject] private IFacebookManager      _facebookManager;
        [Inject] private AbTestingService 	   _abTestingService;
        
        public IEnumerator Run()
        {
            // update
            if (_updateChecker.UpdateMode != UpdateChecker.Mode.Off)
            {
                // This runs for any update mode other than Off. Only Force mode ends the startup;
                // other modes continue once the update screen returns.
                yield return _commandFactory.Get<LoadForceUpdateAsyncCommand>().Run(_updateChecker.UpdateMode);

                if (_updateChecker.UpdateMode == UpdateChecker.Mode.Force)
                {
                    yield break;
                }
            }

            // When the device is offline and a pending-sync flag is stored, the player is told to
            // go online and the application is restarted, and nothing further loads.
            if (NetworkHelper.IsOffline() && PlayerPrefs.HasKey("ddu_needs_be_sync"))
            {
                yield return CommandFactory.Get<ShowPopupAsyncCommand>().Run(L.Format("update_goonline"), PopupType.ErrorNeedsMigration);
                ApplicationRestarter.Run();
                yield break;
            }

            // tell auth bundle manager that UI loading is finished
            WebGLBridge.ProgressSet(1);
            WebGLBridge.ProgressHide();

            yield return CommandFactory.Get<ShowGDPRPopupAsyncCommand>().Run();

            // The migration-data key only triggers a warning. The welcome screen is loaded
            // regardless.
            if (_mainPlayer.ShouldShowInitialWelcomeScreen)
            {
                if (PlayerPrefs.HasKey("ddu_found_migrateable_data"))
                {
                    WooDebug.LogWarning("[LegacyDataMigration]", "Found migration data but loading welcome");
                }

                SplashScreen.Dismiss();
                yield return _commandFactory.Get<LoadWelcomeAsyncCommand>().Run();
            }
            else
            {
                // Passing false means tournaments are not opened on this first visit. Gift links
                // are handled only after the main screen has loaded, and never on the welcome
                // path.
                yield return _commandFactory.Get<LoadMainScreenAsyncCommand>().Run(false);
                _facebookManager.HandleGiftLink();
            }
        }
    }
}
