/*
 * Opens the all-tournaments modal. Run loads the AllTournamentsRoot modal scene through a
 * LoadModalSceneCommand, configures it with the optional tournament mode and then shows it.
 * ExecuteAsync starts Run as a coroutine, so callers can yield until the modal is shown.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments {
    public class ShowTournamentAsyncCommand : BaseAsyncCommand {

        public TournamentSceneRoot TournamentSceneRoot;

        public Coroutine ExecuteAsync(TournamentMode? tournamentMode) {
            return StartCoroutine(Run(tournamentMode));
        }

        public IEnumerator Run(TournamentMode? tournamentMode) {
            var cmd = CommandFactory.Get<LoadModalSceneCommand<AllTournamentsRoot>>();
            yield return cmd.ExecuteAsync();
            
            var root = cmd.LoadedSceneRoot;
            // If the load leaves no root, the modal is neither configured nor shown.
            if (root == null) yield break;

            root.Configure(tournamentMode);

            yield return cmd.ShowModal();
        }
    }
}
