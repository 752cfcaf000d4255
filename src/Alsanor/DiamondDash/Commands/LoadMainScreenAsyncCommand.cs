/*
 * Opens the main screen, except for players at level 1, who go into the in-game welcome tutorial
 * instead. In that case openTournaments is ignored.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.Commands
{
    public class LoadMainScreenAsyncCommand : BaseAsyncCommand
    {
        [Inject] private GameFeatures		 _gameFeatures;
        [Inject] private IMainPlayer         _mainPlayer;

        public IEnumerator Run(bool openTournaments = true)
        {
            if (_mainPlayer.Level == 1)
            {
                SplashScreen.Dismiss();
                yield return CommandFactory.Get<LoadIngameWithWelcomeTutorialAsyncCommand>().ExecuteAsync();
                yield break;
            }
            
            // The main menu's subscenes are loaded only when the MainMenu feature is unlocked. The
            // menu is loaded either way.
            var loadMainMenuSubscenes = _gameFeatures.IsUnlocked(GameFeature.MainMenu);
            yield return CommandFactory.Get<LoadMainMenuAsyncCommand>().Run(loadMainMenuSubscenes, openTournaments);
        }
    }
}
