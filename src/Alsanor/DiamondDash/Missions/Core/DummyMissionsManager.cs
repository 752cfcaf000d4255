/*
 * Stands in for the missions manager with a version that keeps nothing. Its properties are
 * get-only with no initializer, so they read as null, zero or false. Its action methods do no
 * work, and the methods that return values hand back fixed answers.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Missions.Core;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Missions.Core
{
    /**
     * Throws away mission progress - used for feature lock
     */
    public class DummyMissionsManager : IMissionsManager
    {
        /// <summary>
        /// Never assigned, so this reads as null for the object's whole life, like the other
        /// reference-typed properties here.
        /// </summary>
        public Dictionary<MissionDifficulty, MissionModel> ActiveMissions { get; }
        public int PreviousPoints { get; }
        public int Points { get; }
        public bool IsSpecialLevelUnlocked { get; }
        public MissionPrices Prices { get; }
        public MissionProgressTracker ProgressTracker { get; }
        public IMissionPurchasesManager PurchasesManager { get; }
        public Signal<MissionModel> MissionChanged { get; }
        
        public void Initialize() { }
        
        /// <summary>
        /// Always false, so code that checks this treats missions as locked.
        /// </summary>
        public bool IsFeatureUnlocked()
        {
            return false;
        }

        public void CompleteActiveMission(MissionModel missionModel) { }

        public void OnRoundEnded() { }

        public void MarkDirty() { }

        public void SaveIfDirty() { }

        /// <summary>
        /// Returns the argument unchanged: nothing is deactivated, picked or saved.
        /// </summary>
        public MissionModel ReplaceActiveMissionWithNewMission(MissionModel missionModel) { return missionModel; }

        public void ReplaceActiveCompletedMissionsIfDayPassed() { }

        public void SynchronizePreviousAnimationCounters() { }
        
        public void SpecialLevelPlayed() { }
        
        public GameMode CurrentSpecialLevel()
        {
            return GameMode.Normal;
        }

        public List<MissionModel> CI_GetMissionsWithDiff(MissionDifficulty difficulty)
        {
            // Returns null rather than an empty list.
            return null;
        }
        public void CI_SetMission(MissionModel mission, bool state) { }

        public void CI_Reset(MissionModel mission) { }

        public Signal<MissionModel> CI_MissionActivated { get; private set; }
    }
}
