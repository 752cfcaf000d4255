/*
 * Holds session and backend-sync state and announces changes through signals. Initialize must run
 * first: it clears the sync time, stamps the session time, sets the session index to the
 * configured start value, and creates both signals. BackendDidSynchronize records and dispatches
 * the current UTC time. IncreaseGameSessionCounter bumps the index, restamps the session time, and
 * dispatches the new index.
 */
using System;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services
{
    public class GameSynchronizationTracker
    {
        public Signal<DateTime> SynchronizedWithBackendSignal { get; private set; }
        public Signal<uint> GameSessionIncreasedSignal { get; private set; }
        public DateTime SessionSetDateTime { get; private set; }
        /// <summary>
        /// Null until the first BackendDidSynchronize after Initialize.
        /// </summary>
        public DateTime? LatestBackendSynchronizationUTCDateTime { get; private set; }
        public uint GameSessionIndex { get; private set; }

        public void Initialize()
        {
            LatestBackendSynchronizationUTCDateTime = null;
            SessionSetDateTime = DateTime.UtcNow;
            GameSessionIndex = DdConfiguration.Services.GameSyncTracker.GameSessionStartIndex;
            SynchronizedWithBackendSignal = new Signal<DateTime>();
            GameSessionIncreasedSignal = new Signal<uint>();
        }

        public void BackendDidSynchronize()
        {
            LatestBackendSynchronizationUTCDateTime = DateTime.UtcNow;
            SynchronizedWithBackendSignal.Dispatch(LatestBackendSynchronizationUTCDateTime.Value);
        }

        public void IncreaseGameSessionCounter()
        {
            // SessionSetDateTime is restamped with the index, so it marks when the current session
            // index began.
            GameSessionIndex++;
            SessionSetDateTime = DateTime.UtcNow;
            GameSessionIncreasedSignal.Dispatch(GameSessionIndex);
        }
    }
}
