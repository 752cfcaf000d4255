/*
 * Redirects to the missions screen after a level-up that unlocks Missions. Initialize hooks the
 * level-up signal to set a flag. HasNotification needs that flag, a connection, and Missions as
 * the notifiable feature at the current level. RunNotificationInternal clears the flag and returns
 * the missions command's enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Missions;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class MissionsUnlockedRedirectionNotification : NotificationProvider
    {
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private GameFeatures _gameFeatures;
        [Inject] private GlobalTournamentModel _gtModel;
        [Inject] private TeamBattleModel _tbModel;

        /// <summary>
        /// Set only by OnLevelUp and cleared by each run, so one level-up leads to at most one
        /// redirection.
        /// </summary>
        private bool _levelUpHappened;

        public override bool IsMandatory => true;
        public override string TrackingPopupName => string.Empty;


        public override void Initialize()
        {
            _mainPlayer.LevelUpSignal.AddListener(OnLevelUp);
        }

        protected override bool HasNotification()
        {
            if (!_levelUpHappened || NetworkHelper.IsOffline())
            {
                return false;
            }

            var feature = _gameFeatures.GetNotificableUnlockedFeature(_mainPlayer.Level);
            // A level with no notifiable feature, or with a different feature such as a wheel,
            // yields false.
            var canShowMissionsUnlocked = feature.HasValue && feature.Value == GameFeature.Missions;
            return canShowMissionsUnlocked;
        }

        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            _levelUpHappened = false;

            return _commandFactory.Get<ShowMissionsAsyncCommand>().Run(true);
        }

        private void OnLevelUp(int newLevel)
        {
            _levelUpHappened = true;
        }
    }
}
