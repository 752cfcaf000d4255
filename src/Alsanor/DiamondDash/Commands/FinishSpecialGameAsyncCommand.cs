/*
 * Finishes a special-mission round: it applies the special end-of-round transaction, records the
 * special level as played, checks achievements, stores the statistics for notifications, then
 * loads the main screen.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.MainPlayer.Transactions;

namespace Alsanor.DiamondDash.Commands
{
    public class FinishSpecialGameAsyncCommand : FinishGameAsyncCommand
    {
        /// <summary>
        /// Run contains no yield, so it is not an iterator. Every step runs at once when Run is
        /// called, and the returned main-screen enumerator is what the coroutine then drives.
        /// </summary>
        protected override IEnumerator Run(IngameStatisticsModel gameStatistics)
        {
            AssureGameStatisticsConsistency(gameStatistics);

            var transaction = new SpecialMissionEndOfRoundTransaction(gameStatistics);
            MainPlayer.ExecuteTransaction(transaction);

            MissionsManager.SpecialLevelPlayed();
            ApplyAchievementTrackingActions(gameStatistics);

            // The normal round statistics are cleared so that only the special-mission statistics
            // remain pending for display.
            PendingNotifications.TemporalData.EndOfRoundStatistics = null;
            PendingNotifications.TemporalData.SpecialMissionEndOfRoundStatistics = gameStatistics;

            CommandFactory.Get<EndOfRoundUpdateCommand>().ExecuteAsync(gameStatistics);

            return CommandFactory.Get<LoadMainScreenAsyncCommand>().Run(true);
        }
    }
}
