/*
 * Holds a purchase coroutine's outcome, read by the caller once the coroutine finishes.
 */
namespace Alsanor.DiamondDash.Missions.Core {
	public class MissionPurchaseToken 
	{
		public MissionPurchaseToken()
		{
		}

		public bool WasSuccessful { get; set; }
		public MissionModel NewReplacedMissionModel { get; set; }
	}
}
