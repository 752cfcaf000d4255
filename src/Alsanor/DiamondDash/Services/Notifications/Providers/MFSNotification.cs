/*
 * Opens the multi-friend selector in send mode at most once per game session. HasNotification
 * needs a connection, the unlocked feature, a Facebook login, and a session index newer than the
 * one stored at the last run. It then keeps the user's friends who match weekly tournament players
 * with no send-life cap time remaining, and requires at least one match and no selector already
 * open. RunNotificationInternal waits on the selector and then stores the session index.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using static Alsanor.DiamondDash.Services.Cooldowns;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class MFSNotification : NotificationProvider
    {
        /// <summary>
        /// Static, so it is shared by every instance; starting at 0 means the first check needs a
        /// session index of at least 1.
        /// </summary>
        private static uint _gameSessionIndex;

        [Inject] private CommandFactory _commandFactory;
        [Inject] private GameFeatures _gameFeatures;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private GameSynchronizationTracker _gameSynchronizationTracker;
        [Inject] private WeeklyTournamentModel _wtModel;

        public override bool IsMandatory => false;
        public override string TrackingPopupName => "mfs";
        protected override Type? CooldownType => Cooldowns.Type.Mfs;

        protected override bool HasNotification()
        {
            var canShowSendLife = NetworkHelper.IsOnline()
                && _gameFeatures.IsUnlocked(GameFeature.MultiFriendSelector)
                && _facebookManager.IsLoggedIn
                && _gameSynchronizationTracker.GameSessionIndex > _gameSessionIndex;

            if (!canShowSendLife)
            {
                return false;
            }

            var friendsThatCanBeSentALife = FacebookHelper.GetFacebookFriendsFilteredByWTPlayers(
                _facebookManager.MainUserFriends,
                _wtModel.GetAllSortedPlayerModels(),
                (fbUser, wtPlayer) => wtPlayer.BackendPlayerData.SendLifeCapRemainingSeconds <= 0
            );

            return friendsThatCanBeSentALife.Count > 0
                && !SceneRoot.HasInstance<MultiFriendSelectorRoot>();
        }

        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            yield return _commandFactory.Get<ShowMultiFriendSelectorAsyncCommand>().ExecuteAsync(MultiFriendSelectorType.Send);
            // Stored only after the selector command finishes; with 4 stored, the tracker must
            // reach 5 before the selector is offered again.
            _gameSessionIndex = _gameSynchronizationTracker.GameSessionIndex;
        }
    }
}
