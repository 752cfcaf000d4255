/*
 * Completes or replaces missions through the missions manager without checking, charging or
 * reporting any currency. Each call logs a warning and marks the token successful immediately,
 * then waits one second before the coroutine ends.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Missions.Core;
using UnityEngine;

namespace Alsanor.DiamondDash.Missions {
	public class MissionPurchasesManagerFree : IMissionPurchasesManager {
		[Inject]
		private IMissionsManager _missionsManager;

		public IEnumerator CompleteMissionByPaying(MissionPurchaseToken token, MissionModel missionModel) {
			Debug.LogWarning( "MissionPurchasesManagerFree being used!" );
			_missionsManager.CompleteActiveMission( missionModel );
			token.WasSuccessful = true;
			// The token is already successful before this wait. The one-second delay only holds
			// back the coroutine's end for a caller that yields on it.
			yield return new WaitForSeconds( 1f );
		}

		public IEnumerator ReplaceMissionByPaying(MissionPurchaseToken token, MissionModel missionModel)
		{
			Debug.LogWarning( "MissionPurchasesManagerFree being used!" );
			token.NewReplacedMissionModel = _missionsManager.ReplaceActiveMissionWithNewMission(missionModel);
			token.WasSuccessful = true;

			yield return new WaitForSeconds(1f);
		}
	}
}
