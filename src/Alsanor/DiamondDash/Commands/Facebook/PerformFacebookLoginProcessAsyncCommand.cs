/*
 * Runs the Facebook login flow while user input is locked. It logs in, merges the user with the
 * backend, refreshes the game setup, and then branches into the success or failure follow-up.
 * Success is published through Successful only after the follow-up coroutine has finished.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Commands.Facebook
{
    public class PerformFacebookLoginProcessAsyncCommand : BackendAsyncCommand
    {
        [Inject] private IFacebookIntegrationService _fbIntegrationService;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private WeeklyTournamentModel _weeklyTournamentModel;
        [Inject] private IPendingNotifications _pendingNotifications;
        [Inject] private ModalSceneManager _modalBackgroundManager;
        [Inject] private IBlockInputEngine _blocker;
        [Inject] private ViewModelController _viewModelC;

        public bool Successful { get; private set; }

        public override IEnumerator Run(TimeoutBehaviourType timeoutBehaviourType = TimeoutBehaviourType.Wait)
        {
            // The token is released on both exit paths: the early return after a failed login, and
            // the normal path after the modal layer is restored.
            BlockInputToken token = _blocker.LockInput("facebook login");
            yield return _facebookManager.Login();

            // On a failed login the modal layer is never touched and Successful is not assigned,
            // so a fresh instance reports false.
            if (!_facebookManager.IsLoggedIn)
            {
                _blocker.UnlockInput(token);
                yield break;
            }

            // The modal layer stays raised while the merge and setup calls run. It is moved back
            // below the top scene whether they succeed or not.
            _modalBackgroundManager.SetModalLayerZIndex(100);

            var mergeUserCommand = CommandFactory.Get<MergeUserCommand>();
            yield return mergeUserCommand.Run(timeoutBehaviourType);

            bool successful = mergeUserCommand.Successful;

            if (successful)
            {
                var gameSetupCommand = CommandFactory.Get<GameSetupUpdateCommand>();
                yield return gameSetupCommand.Run(timeoutBehaviourType);

                // Success needs three things: the merge succeeded, the game setup succeeded, and
                // the player is still logged in after setup.
                successful = gameSetupCommand.Successful && _facebookManager.IsLoggedIn;
            }

            _modalBackgroundManager.MoveModalLayerBelowTopScene();

            _blocker.UnlockInput(token);

            if (successful)
            {
                // The backend sync is started but not awaited, so it runs alongside the post-login
                // HUD update and notifications.
                CommandFactory.Get<SynchronizeBackendAsyncCommand>().ExecuteAsync(true, timeoutBehaviourType);
                yield return PostLoginSuccessful();
            }
            else
            {
                // The manager is logged out here, and PostLoginFailed then logs out the
                // integration service as well.
                _facebookManager.Logout();
                yield return PostLoginFailed();
            }

            Successful = successful;
        }

        private IEnumerator PostLoginSuccessful()
        {
            CommandFactory.Get<UpdateMainMenuHudCommand>().Execute(false);

            if (_pendingNotifications.CanDisplayNotifications())
            {
                yield return _pendingNotifications.DisplayNotifications();
            }
        }

        private IEnumerator PostLoginFailed()
        {
            _fbIntegrationService.Logout();

            // The offline popup is skipped only when the login itself was canceled. A completed
            // login followed by a failed merge or setup still shows it.
            if (!_facebookManager.LastLoginResult.Canceled)
            {
                yield return CommandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
            }
        }
    }
}
