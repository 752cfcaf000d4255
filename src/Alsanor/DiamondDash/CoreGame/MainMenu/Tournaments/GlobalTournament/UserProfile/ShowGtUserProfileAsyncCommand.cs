/*
 * Loads the user-profile modal scene additively, configures it with the given player and shows it.
 * If no scene root comes back, the coroutine ends without showing the modal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.UserProfile
{
    public class ShowGtUserProfileAsyncCommand : BaseAsyncCommand
    {
        public ShowGtUserProfileAsyncCommand()
        {
        }

        /// <summary>
        /// Yielding the returned Coroutine waits for the load, configuration and ShowModal steps.
        /// </summary>
        public Coroutine ExecuteAsync(GlobalTournamentPlayerModel gtPlayerModel)
        {
            return StartCoroutine(Run(gtPlayerModel));
        }

        private IEnumerator Run(GlobalTournamentPlayerModel gtPlayerModel)
        {
            LoadModalSceneCommand<GtUserProfileRoot> command =
                CommandFactory.Get<LoadModalSceneCommand<GtUserProfileRoot>>();

            yield return command.ExecuteAsync(LoadSceneMode.Additive);

            GtUserProfileRoot profileInfoRoot = command.LoadedSceneRoot;
            if (profileInfoRoot == null)
            {
                yield break;
            }

            // Configured before ShowModal, so the player data is in place when the modal appears.
            profileInfoRoot.Configure(gtPlayerModel);
            yield return command.ShowModal(true);
        }
    }
}
