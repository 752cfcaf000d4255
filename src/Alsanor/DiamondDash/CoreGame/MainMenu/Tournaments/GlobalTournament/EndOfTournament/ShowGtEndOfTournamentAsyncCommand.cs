/*
 * Shows the end-of-tournament modal: it reads the result and the previous results from the
 * tournament model, loads the modal scene additively, configures its root and then shows it,
 * waiting for each step to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.EndOfTournament
{
    public class ShowGtEndOfTournamentAsyncCommand : AsyncCommand
    {
        [Inject]
        private GlobalTournamentModel _gtModel;

        public override IEnumerator Run()
        {
            // The result must be read before GetAndResetTournamendResults clears the cached
            // results, since the status check dereferences them.
            var action = _gtModel.GetEndOfTournamentResultStatus();
            List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards;
            var prevResults = _gtModel.GetAndResetTournamendResults(out rewards);
            // League.Value throws if the main player has no league.
            var toLeague = _gtModel.League.Value;

            var command = CommandFactory.Get<LoadModalSceneCommand<GTEndOfTournamentRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive);
            var eotRoot = command.LoadedSceneRoot;

            eotRoot.Configure(action, toLeague, prevResults, rewards);

            yield return command.ShowModal(true);
        }
    }
}
