/*
 * Shows the end-of-round score result at most once per stored set of statistics: it reads the
 * pending end-of-round statistics, does nothing when none are stored, and otherwise runs the score
 * result command before clearing them.
 */
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu.ScoreResult;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class EoRNotification : AsyncCommand
    {
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IPendingNotifications _pendingNotifications;

        public override IEnumerator Run()
        {
            var eorStatistics = _pendingNotifications.TemporalData.EndOfRoundStatistics;
            if (eorStatistics == null)
            {
                yield break;
            }

            yield return _commandFactory.Get<ShowScoreResultAsyncCommand>().Run(eorStatistics);
            // Cleared only after the score result coroutine has finished, so the same statistics
            // are not shown a second time.
            _pendingNotifications.TemporalData.EndOfRoundStatistics = null;
        }
    }
}
