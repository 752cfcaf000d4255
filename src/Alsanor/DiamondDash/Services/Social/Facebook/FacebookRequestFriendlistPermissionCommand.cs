/*
 * Asks Facebook for the "user_friends" read permission. When it is granted, synchronizes Facebook
 * data and may refresh the weekly tournament. Succeeded is set only after these steps finish, so a
 * failed or refused request leaves it false.
 */
using System.Collections;
using Facebook.Unity;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Commands;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookRequestFriendlistPermissionCommand: AsyncCommand
    {
        [Inject]
        private WeeklyTournamentModel _weeklyTournamentModel;

        [Inject]
        private IFacebookIntegrationService _facebookIntegrationService;

        [Inject]
        private IFacebookManager _facebookManager;

        /// <summary>
        /// Both are written by the login callback and read by the waiting coroutine: the first ends
        /// the wait, and the second decides whether the follow-up work runs.
        /// </summary>
        private bool _permissionRequestFinished;
        private bool _permissionRequestSucceeded;

        public bool Succeeded { get; private set; }

        public override IEnumerator Run()
        {
            FB.LogInWithReadPermissions(new string[]{"user_friends"}, OnRequestFriendlistPermissionComplete);
            yield return new UnityEngine.WaitUntil(()=> _permissionRequestFinished);

            if (_permissionRequestSucceeded)
            {
                yield return CommandFactory.Get<SynchronizeFacebookAsyncCommand>().Run();

                // The tournament is refreshed only when the model meets its minimum requirements;
                // otherwise the sync alone is enough for success.
                if (_weeklyTournamentModel.MeetsMinimumRequirements())
                {
                    yield return _weeklyTournamentModel.RefreshModelFromBackend(0f, Alsanor.DiamondDash.Backend.TimeoutBehaviourType.Wait);
                }
                Succeeded = true;
            }
        }

        private void OnRequestFriendlistPermissionComplete(ILoginResult result)
        {
            // Success needs both no error and the permission actually granted, so declining the
            // permission without an error still counts as failure.
            _permissionRequestSucceeded = string.IsNullOrEmpty(result.Error) && _facebookIntegrationService.HasGrantedFriendlistPermission();
            // Set last, so the coroutine sees the success flag already decided when its wait ends.
            _permissionRequestFinished = true;
        }
    }
}
