/*
 * Opens the newly unlocked spinning wheel after the level-up that unlocks it. Initialize
 * subscribes to the level-up signal, whose handler sets a flag. HasNotification needs that flag, a
 * connection, and a wooden or diamond wheel as the notifiable feature at the current level.
 * RunNotificationInternal clears the flag, looks the feature up again, and opens the matching
 * wheel.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class SpinningWheelUnlockedRedirectionNotification : NotificationProvider
    {
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private GameFeatures _gameFeatures;
        [Inject] private GlobalTournamentModel _gtModel;
        [Inject] private TeamBattleModel _tbModel;

        /// <summary>
        /// Set by OnLevelUp and cleared at the start of each run, so one level-up opens at most one
        /// wheel.
        /// </summary>
        private bool _levelUpHappened;

        public override bool IsMandatory => true;
        public override string TrackingPopupName => "wheel";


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
            if (!feature.HasValue)
            {
                return false;
            }

            var canShowWheelUnlocked = feature.Value == GameFeature.WoodenWheel || feature.Value == GameFeature.DiamondWheel;
            return canShowWheelUnlocked;
        }

        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            _levelUpHappened = false;

            // Looked up again rather than carried over from HasNotification; with no feature, null
            // is returned and the flag stays cleared.
            var feature = _gameFeatures.GetNotificableUnlockedFeature(_mainPlayer.Level);
            if (!feature.HasValue)
            {
                return null;
            }

            // Connectivity is checked again here; when offline, neither branch runs and null is
            // returned.
            if (feature.Value == GameFeature.WoodenWheel && NetworkHelper.IsOnline())
            {
                return _commandFactory.Get<ShowSpinningWheelAsyncCommand>().Run(WheelType.WoodenWheel);
            }

            if (feature.Value == GameFeature.DiamondWheel && NetworkHelper.IsOnline())
            {
                return _commandFactory.Get<ShowSpinningWheelAsyncCommand>().Run(WheelType.DiamondWheel);
            }

            return null;
        }

        private void OnLevelUp(int newLevel)
        {
            _levelUpHappened = true;
        }
    }
}
