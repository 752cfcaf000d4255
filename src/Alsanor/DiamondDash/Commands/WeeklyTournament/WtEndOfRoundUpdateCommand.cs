/*
 * Submits the weekly tournament end-of-round result and applies the returned level, experience and
 * highscores to the main player. The response is checked in order. Status 404 or 409 logs a
 * warning and ends the run. A merged response ends it silently. Any other error starts a game
 * setup update without waiting. Only when all checks pass does it parse the response, update the
 * player, send tracking unless disabled for automated testing, and set Successful.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Commands.WeeklyTournament
{
    public class WtEndOfRoundUpdateCommand : BaseAsyncCommand
    {
        /// <summary>
        /// These two status codes are checked before the generic IsError test, so they end the run
        /// with a warning instead of triggering a game setup update.
        /// </summary>
        public const int UserDoesntHaveHightscoreRecordCode = 404;
        public const int ConflictWhileUpdatingHighscore = 409;

        [Inject] private WeeklyTournamentModel _wtModel;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IBackend _backend;

        public bool Successful = false;

        public IEnumerator Run(IngameStatisticsModel statisticsModel)
        {
            var eorCall = new WeeklyTournamentEndOfRoundCall(statisticsModel, _mainPlayer.Level, _mainPlayer.AverageScore);

            yield return _backend.Request(eorCall);

            switch (eorCall.Response.ResponseCode)
            {
                case UserDoesntHaveHightscoreRecordCode:
                    WooDebug.LogWarning("Response code error: The user does not have a highscore record", null);
                    yield break;
                case ConflictWhileUpdatingHighscore:
                    WooDebug.LogWarning("Response code error: The highscore record update failed", null);
                    yield break;
                default:
                    break;
            }

            // Checked before IsError, so a merged response neither updates the player nor starts
            // the game setup update, and Successful stays false.
            if (eorCall.Response.WasMerged)
            {
                yield break;
            }

            if (eorCall.IsError)
            {
                CommandFactory.Get<GameSetupUpdateCommand>().ExecuteAsync();
                yield break;
            }

            WeeklyTournamentEndOfRoundCall.EndOfRoundResponse response = eorCall.ParseResponse();

            UpdateMainPlayer(response);

            // Tracking is skipped in automated testing, but Successful is still set.
            if (!TrackingCallUtils.IgnoreForAutomatedTesting)
            {
                CommandFactory.Get<WtSendTournamentTrackingCalls>().SendEoR(statisticsModel);
            }

            Successful = true;
        }

        /// <summary>
        /// Copies the four returned values into a GameState and applies them in one transaction
        /// labelled as coming from the end-of-round response.
        /// </summary>
        private void UpdateMainPlayer(WeeklyTournamentEndOfRoundCall.EndOfRoundResponse endOfRoundResponse)
        {
            var gameState = new MainPlayer.Transactions.UpdateFromGameStateTransaction.GameState()
            {
                Level = endOfRoundResponse.Level,
                Experience = endOfRoundResponse.Xp,
                AllTimeHighscore = endOfRoundResponse.AllTimeHighscore,
                WeekHighscore = endOfRoundResponse.WeekHighscore
            };

            _mainPlayer.ExecuteTransaction(new MainPlayer.Transactions.UpdateFromGameStateTransaction(gameState, "EoR Backend Response"));
        }
    }
}
