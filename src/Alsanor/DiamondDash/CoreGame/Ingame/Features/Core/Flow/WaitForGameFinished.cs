/*
 * A yield instruction that ends the main flow's wait. With a timer it waits while time is left.
 * Without one it waits while the flow is playing or paused.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow
{
	using ObjectiveSystem;

	using UnityEngine;

	public class WaitForGameFinished : CustomYieldInstruction
	{
		private readonly DiamondDashFlow _flow;
		private readonly TimeBasedObjectiveSystem _timeSystem;

		public WaitForGameFinished(DiamondDashFlow flow, TimeBasedObjectiveSystem timeSystem)
		{
			_flow = flow;
			_timeSystem = timeSystem;
		}

		public override bool keepWaiting
		{
			get
			{
				if (_timeSystem.IsTimerAvailable)
				{
					return _timeSystem.Time.IsTimeLeft;
				}

				// Pausing sets playing to false, so Paused is checked too, and the pause menu does
				// not end a round without a timer.
				return _flow.Playing || _flow.Paused;
			}
		}
	}
}
