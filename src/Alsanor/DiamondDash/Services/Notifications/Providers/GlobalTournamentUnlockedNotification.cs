/*
 * Shows the global tournament just-unlocked screen when GlobalTournament was unlocked at the
 * current level and the tournament model allows that screen. The run step hands back the command's
 * enumerator directly rather than wrapping it in a coroutine of its own.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.JustUnlocked;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class GlobalTournamentUnlockedNotification : NotificationProvider
    {
        [Inject] private GlobalTournamentModel _gtModel;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private GameFeatures _gameFeatures;

        public override bool IsMandatory => true;
        public override string TrackingPopupName => string.Empty;

        protected override bool HasNotification()
        {
            // Both conditions must hold; a feature unlocked at an earlier level, or a model that
            // refuses the screen, makes this false.
            return _gameFeatures.IsUnlockedThisLevel(GameFeature.GlobalTournament) && _gtModel.CanShowJustUnlocked();
        }

        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            return _commandFactory.Get<ShowGtJustUnlockedAsyncCommand>().Run();
        }
    }
}
