/*
 * Runs the end-of-tournament flow: it first applies the results, which pays a win and resets the
 * model, then loads the modal end screen, configures it with those results and shows it. The reset
 * must come first because the screen is built from the returned results, not from the model.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.EndOfTournament
{
    public class ShowTbEndOfTournamentAsyncCommand : AsyncCommand
    {
        [Inject]
        private TeamBattleModel _tbModel;

        public override IEnumerator Run()
        {
            TeamBattleTournamentResults tournamentResults = _tbModel.ApplyTournamentResultsAndReset();

            LoadModalSceneCommand<TbEndOfTournamentRoot> winLoseScreenCommand =
                CommandFactory.Get<LoadModalSceneCommand<TbEndOfTournamentRoot>>();
            yield return winLoseScreenCommand.ExecuteAsync();
            TbEndOfTournamentRoot winLoseInfoRoot = winLoseScreenCommand.LoadedSceneRoot;

            winLoseInfoRoot.Configure(tournamentResults);
            yield return winLoseScreenCommand.ShowModal();
        }
    }
}
