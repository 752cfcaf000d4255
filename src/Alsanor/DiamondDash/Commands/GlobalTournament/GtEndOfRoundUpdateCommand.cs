/*
 * Sends a global tournament end-of-round call with the round statistics, the player level and the
 * average score. On a normal response it writes the returned experience to the player, sets the
 * tournament highscore, and sends the tracking calls. Successful marks a fully handled response.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash.Commands.GlobalTournament
{
    public class GtEndOfRoundUpdateCommand : BaseAsyncCommand
    {
        public bool Successful;

        [Inject] private GlobalTournamentModel _gtModel;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private Backend.IBackend _backend;

        public IEnumerator Run(IngameStatisticsModel statisticsModel)
        {
            // Cleared at the start so that it reflects only this run.
            Successful = false;

            var eorCall = new GlobalTournamentEndOfRoundCall(statisticsModel, _mainPlayer.Level,_mainPlayer.AverageScore);
            yield return _backend.Request(eorCall);

            // The merge check comes before the error check. A merged call ends the run with
            // Successful still false.
            if (eorCall.Response.WasMerged)
            {
                //merge successful, no need to handle response
                yield break;
            }

            if (eorCall.IsError)
            {
                // On an error, a full game setup refresh is started without waiting for it, and
                // Successful stays false.
                CommandFactory.Get<GameSetupUpdateCommand>().ExecuteAsync();
                yield break;
            }
            
            GlobalTournamentEndOfRoundCall.EndOfRoundResponse response = eorCall.ParseResponse();

            UpdateMainPlayer(response);
            UpdateGlobalTournamentModel(response);
            // Tracking is sent only after the player and tournament model have been updated.
            CommandFactory.Get<GtSendTournamentTrackingCalls>().SendEoR(statisticsModel);

            Successful = true;
        }

        private void UpdateMainPlayer(
            GlobalTournamentEndOfRoundCall.EndOfRoundResponse endOfRoundResponse)
        {
            // Only Experience is filled in on the game state passed to the transaction.
            var gameStateData = new UpdateFromGameStateTransaction.GameState
            {
                Experience = endOfRoundResponse.Xp
            };

            _mainPlayer.ExecuteTransaction(
                new UpdateFromGameStateTransaction(gameStateData, "GT EoR Backend Response"));
        }

        private void UpdateGlobalTournamentModel(GlobalTournamentEndOfRoundCall.EndOfRoundResponse endOfRoundResponse)
        {
            // The score from the response becomes the tournament's highscore.
            _gtModel.SetHighscore(endOfRoundResponse.Score);
        }
    }
}
