/*
 * Shows a feature-unlocked popup for the player's level: it goes on only when the player is at
 * level 2 or the view model reports LevelUpAvailable, asks GameFeatures for a notifiable feature
 * at the current level, and, if one exists, dismisses the splash screen and waits on the popup
 * command.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu.Progression;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class FeatureUnlockedNotification : AsyncCommand
    {
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private ViewModelController _viewModel;
        [Inject] private GameFeatures _gameFeatures;

        public override IEnumerator Run()
        {
            // Level 2 passes even when LevelUpAvailable is false; level 5 with LevelUpAvailable
            // false exits here.
            if (_mainPlayer.Level != 2 && !_viewModel.LevelUpAvailable)
            {
                yield break;
            }

            var feature = _gameFeatures.GetNotificableUnlockedFeature(_mainPlayer.Level);
            if (!feature.HasValue)
            {
                yield break;
            }

            SplashScreen.Dismiss();

            yield return _commandFactory.Get<ShowFeatureUnlockedAsyncCommand>().Run(feature.Value);
        }
    }
}
