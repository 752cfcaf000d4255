using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Commands
{
    /// <summary>
    /// Command used to track a specific performance measurement
    /// It starts a new instance of the PerformanceTracker to automatically measure device data (like FPS/Memory) and triggers the tracking with all the measured data computed
    /// 
    /// Usage:
    ///     Instantiate the command with: new TrackPerformanceCommand().Start(trackerData, false); // where trackerData is a PerformanceTrackerData containing the necessary data to trigger the tracking call
    ///     When the task you want to track is done, just call .Stop() on the running command
    ///         IMPORTANT: here just the keeping track auto-measuring device data (FPS/Memory) is stopped, triggering the tracking call could take some extra time because the data must be send to the backend
    /// </summary>
	public class TrackPerformanceCommand : BaseCommand
	{
		[Inject] protected TrackingService _trackingService;

		private PerformanceTracker _performanceTracker;

		/// <summary>
		/// isDryRun is not used here. Returns this so Stop can be called on the same instance.
		/// </summary>
		public TrackPerformanceCommand Start(PerformanceTrackerData data, bool isDryRun)
		{
            _performanceTracker = PerformanceTracker.Run(data);

			return this;
		}

		public void Stop()
		{
			// Stop before Start does nothing.
			if (_performanceTracker != null)
			{
				PerformanceTrackerResult result = _performanceTracker.StopTracker();

				// Invalid measurements are dropped and never sent to tracking.
				if (!result.wasInvalid)
				{
                    _trackingService.TrackPerformance(result);
				}
			}
		}

	}
}
