/*
 * Advances the active missions whose type matches a reported event. Each report is checked against
 * the Easy, Medium and Hard active missions in turn. A matching mission that is not yet completed
 * has its count raised and clamped to its goal. The manager is marked dirty, and the mission is
 * completed and tracked when the count reaches the goal. The manager then saves. Missions that are
 * already completed, or whose type differs, are left alone and trigger no save.
 */
using Alsanor.DiamondDash.TrackingCalls;
using UnityEngine;

namespace Alsanor.DiamondDash.Missions.Core {
	public class MissionProgressTracker {

		private readonly IMissionsManager _missionsManager;

		public MissionProgressTracker( IMissionsManager missionsManager )
		{
			_missionsManager = missionsManager;
		}

		/// <summary>
		/// Expects ActiveMissions to hold a mission for each of the three difficulties. Several of
		/// them can advance from a single report if they share the type.
		/// </summary>
		public void TrackProgress( MissionType progressMissionType, int progressCount = 1 )
		{
			var missions = _missionsManager.ActiveMissions;

			TrackProgressForMission( missions[MissionDifficulty.Easy],
									 progressMissionType,
									 progressCount );
			TrackProgressForMission( missions[MissionDifficulty.Medium],
			                         progressMissionType,
			                         progressCount );
			TrackProgressForMission( missions[MissionDifficulty.Hard],
			                         progressMissionType,
									 progressCount );
		}

		private void TrackProgressForMission( MissionModel missionModel, MissionType progressMissionType, int progressToAdd  )
		{
			var isAlreadyCompleted = missionModel.Completed;
			if ( isAlreadyCompleted )
			{
				return;
			}

			if ( missionModel.MissionConfigModel.Type == progressMissionType )
			{
				var oldCount = missionModel.Count;
				var newCount = GetNewCount( missionModel, progressToAdd );
				missionModel.Count = newCount;
				_missionsManager.MarkDirty();

				Debug.Log( string.Format("Mission {0}: progress from {1} to {2}", missionModel.Id, oldCount, newCount ) );

				// Completion tests for equality with the goal. This works because GetNewCount
				// clamps the count to the goal. For example, count 8 and goal 10 plus 5 progress
				// gives min(13, 10) = 10, which completes the mission.
				var missionComplete = missionModel.Count == missionModel.MissionConfigModel.Goal;
				if ( missionComplete )
				{
					_missionsManager.CompleteActiveMission( missionModel );
					TrackingCalls.TrackingCalls.TrackMission("complete_play", missionModel);
				}

				// The save comes after the completion step, so one save covers both the new count
				// and any completion.
				_missionsManager.SaveIfDirty();
			}
		}

		public static int GetNewCount(MissionModel missionModel, int progressToAdd)
		{
			// Clamping keeps the count from passing the goal. With count 4 and goal 10, adding 3
			// gives 7, and adding 20 gives 10.
			var newCount = Mathf.Min( missionModel.Count + progressToAdd, missionModel.MissionConfigModel.Goal );
			return newCount;
		}
	}
}
