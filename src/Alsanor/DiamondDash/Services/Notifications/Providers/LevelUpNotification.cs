/*
 * Shows the level-up popup for the current level when the player is at level 2 or the view model
 * reports LevelUpAvailable, dismissing the splash screen first and waiting for the popup command
 * to finish.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu.Progression;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class LevelUpNotification : AsyncCommand
    {
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private ViewModelController _viewModel;

        public override IEnumerator Run()
        {
            if (_mainPlayer.Level != 2 && !_viewModel.LevelUpAvailable)
            {
                yield break;
            }

            SplashScreen.Dismiss();

            yield return _commandFactory.Get<ShowLevelUpAsyncCommand>().Run(_mainPlayer.Level);
        }
    }
}
