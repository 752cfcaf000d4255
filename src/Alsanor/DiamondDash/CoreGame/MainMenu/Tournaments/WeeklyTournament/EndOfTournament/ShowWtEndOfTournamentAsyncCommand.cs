/*
 * Shows the weekly tournament results as a modal. It reads the sorted players and the stored
 * results from the injected model, then loads and configures the modal scene additively. It waits
 * for the modal routine and only then clears the stored results from the model.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.EndOfTournament
{
    public class ShowWtEndOfTournamentAsyncCommand : AsyncCommand
    {
        [Inject]
        private WeeklyTournamentModel _wtModel;

        public override IEnumerator Run()
        {
            List<WeeklyTournamentPlayerModel> playerModels = _wtModel.GetAllSortedPlayerModels();
            List<WeeklyTournamentScoresCall.WtResponseData.Result> tournamentResults = _wtModel.TournamentResults;

            var command = CommandFactory.Get<LoadModalSceneCommand<WTEndOfTournamentRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive);
            var eotRoot = command.LoadedSceneRoot;
            eotRoot.Configure(playerModels, tournamentResults);
            yield return command.ShowModal();
            // Clearing only after the modal routine keeps the results in the model while the
            // screen is configured and shown.
            _wtModel.ClearTournamentResults();
        }
    }
}
