/*
 * Opens the boost selection screen. It loads the screen's scene additively, configures the loaded
 * BoostSelectionRoot with the tournament mode and qualification flag, then shows it as a modal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection
{
    public class ShowBoostSelectionAsyncCommand : BaseAsyncCommand
    {
        public Coroutine ExecuteAsync(TournamentMode tournamentMode, bool isQualificationRound)
        {
            return StartCoroutine(Run(tournamentMode, isQualificationRound));
        }

        private IEnumerator Run(TournamentMode tournamentMode, bool isQualificationRound)
        {
            var loadBoostSelectionCommand =
                CommandFactory.Get<LoadModalSceneCommand<BoostSelectionRoot>>();

            yield return loadBoostSelectionCommand.ExecuteAsync(LoadSceneMode.Additive);

            BoostSelectionRoot boostSelectionRoot = loadBoostSelectionCommand.LoadedSceneRoot;
            // If no root came back, the command stops without configuring or showing anything.
            if (boostSelectionRoot == null)
            {
                yield break;
            }
            // Configure runs before ShowModal so the entries are set up before the screen appears.
            boostSelectionRoot.Configure(tournamentMode, isQualificationRound);

            yield return loadBoostSelectionCommand.ShowModal();
        }
    }
}
