/*
 * Opens the weekly tournament profile info modal for a player and a ready avatar sprite.
 * ExecuteAsync starts Run as a coroutine, which loads the modal scene additively, configures its
 * root and waits for the modal routine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.ProfileInfo
{
    public class ShowWTProfileInfoAsyncCommand : BaseAsyncCommand
    {
        public Coroutine ExecuteAsync(WeeklyTournamentPlayerModel playerModel, Sprite userSprite)
        {
            return StartCoroutine(Run(playerModel, userSprite));
        }

        private IEnumerator Run(WeeklyTournamentPlayerModel playerModel, Sprite userSprite)
        {
            var command = CommandFactory.Get<LoadModalSceneCommand<WTProfileInfoRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive);

            var profileInfoRoot = command.LoadedSceneRoot;
            // If no scene root was loaded, the routine ends without configuring or showing
            // anything.
            if (profileInfoRoot == null)
            {
                yield break;
            }
            profileInfoRoot.Configure(playerModel, userSprite);
            yield return command.ShowModal();
        }
    }
}
