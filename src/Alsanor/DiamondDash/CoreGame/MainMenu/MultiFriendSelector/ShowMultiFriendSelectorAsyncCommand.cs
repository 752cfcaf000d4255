/*
 * Opens the multi-friend selector as an additive modal scene, after checking that the device is
 * online and that the friend-list permission is granted. ExecuteAsync starts Run as a coroutine on
 * the command and returns it so callers can wait, and each failed step ends the coroutine without
 * showing the selector.
 */
using System.Collections;

using UnityEngine;

using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector
{
    public class ShowMultiFriendSelectorAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        private IFacebookIntegrationService _facebookIntegrationService;

        [Inject]
        private IFacebookManager _facebookManager;

        /// <summary>
        /// A null id list becomes an empty array, so the selector's Configure always receives an
        /// array.
        /// </summary>
        public Coroutine ExecuteAsync(MultiFriendSelectorType type, string[] implicitlyPreselectedUserIds = null)
        {
            return StartCoroutine(
                Run(
                    type,
                    implicitlyPreselectedUserIds == null
                        ? new string[0]
                        : implicitlyPreselectedUserIds));
        }

        private IEnumerator Run(MultiFriendSelectorType type, string[] implicitlyPreselectedUserIds)
        {
            if (NetworkHelper.IsOffline()) {
                CommandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
                yield break;
            }

            // Check permissions
            if (!_facebookIntegrationService.HasGrantedFriendlistPermission()) {
                var requestPermission = CommandFactory.Get<FacebookRequestFriendlistPermissionCommand>();
                yield return requestPermission.Run();
                // A refused or failed permission request ends the flow with no further popup.
                if (!requestPermission.Succeeded)
                    yield break;
            }

            var mfsLoadCommand = CommandFactory.Get<LoadModalSceneCommand<MultiFriendSelectorRoot>>();
            yield return mfsLoadCommand.ExecuteAsync(UnityEngine.SceneManagement.LoadSceneMode.Additive);

            // A null root means the scene did not load; Configure has to run before ShowModal.
            if (mfsLoadCommand.LoadedSceneRoot == null) {
                yield break;
            }

            mfsLoadCommand.LoadedSceneRoot.Configure(type, implicitlyPreselectedUserIds);

            yield return mfsLoadCommand.ShowModal(true);
        }
    }
}
