/*
 * Increments the game session counter only when enough time has passed since the tracker last
 * recorded a session. For example, with a configured limit of 300 seconds, a session set 200
 * seconds ago leaves the counter unchanged, while one set 300 or more seconds ago increments it.
 */
using System;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.Commands
{
    public class IncreaseGameSessionCountCommand : BaseCommand
    {
        [Inject] private GameSynchronizationTracker _gameSynchronizationTracker;

        public void Execute()
        {
            // UtcNow is used, so SessionSetDateTime has to be in UTC as well for this difference
            // to mean anything.
            var timeSinceSessionLastUpdated = DateTime.UtcNow - _gameSynchronizationTracker.SessionSetDateTime;
            var secondsSinceUpdate          = timeSinceSessionLastUpdated.TotalSeconds;

            if (secondsSinceUpdate >= DdConfiguration.Services.GameSyncTracker.AllowedSessionUpdateTimeInSeconds)
            {
                _gameSynchronizationTracker.IncreaseGameSessionCounter();
            }
        }
    }
}
