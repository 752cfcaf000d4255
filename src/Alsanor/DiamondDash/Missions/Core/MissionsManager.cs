/*
 * Holds the player's mission state. Initialize loads the saved model under "Missions" and the
 * designer config, then merges them so every saved mission has its config. It then fills a cache
 * with one active mission per difficulty: Easy, Medium and Hard. Completing a mission sets its
 * count to its goal and awards 1, 2 or 3 points. At round end, completed missions are swapped for
 * randomly picked inactive ones once their finish date is no longer today. When points reach
 * MissionsProgressMaxPoints a special level unlocks, and playing it subtracts that maximum. Most
 * changes save at once. MarkDirty defers a save until SaveIfDirty or OnRoundEnded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Missions.Core
{
    /** 
	 * Module for Serializing and Handling player achievements and goals.
	 */
    public class MissionsManager : IMissionsManager
    {
        #region Injections

        [Inject] private IMissionPurchasesManager _purchasesManager;
        [Inject] private GameFeatures _gameFeatures;

        #endregion
        
        private MissionsManagerConfigModel _configModel;
        private MissionsManagerModel _model;

        /// <summary>
        /// Set only by MarkDirty and cleared by every Save, so SaveIfDirty skips writing when a
        /// save has already happened since the last MarkDirty.
        /// </summary>
        private bool _isDirty = false;
        /// <summary>
        /// One entry per difficulty, filled lazily. Callers receive this same instance rather than
        /// a copy.
        /// </summary>
        private readonly Dictionary<MissionDifficulty, MissionModel> _activeMissionsCached = new Dictionary<MissionDifficulty, MissionModel>(3);

        public MissionsManager()
        {
        }

        #region Interface

        /// <summary>
        /// Filling missing difficulties before returning means a read here can start a new mission.
        /// That changes the model without saving it.
        /// </summary>
        public Dictionary<MissionDifficulty, MissionModel> ActiveMissions
        {
            get
            {
                RefreshActiveMissionsCached();
                return _activeMissionsCached;
            }
        }

        public int PreviousPoints { get { return _model.PreviousPoints; } }

        /*
         * Number of points player has accumulated
         */
        public int Points { get { return _model.Points; } }
        
        public MissionPrices Prices
        {
            get { return _configModel.Prices; }
        }

        public MissionProgressTracker ProgressTracker { get; private set; }
        
        public IMissionPurchasesManager PurchasesManager
        {
            get { return _purchasesManager; }
        }

        /// <summary>
        /// Example: with a maximum of 10, 10 or more points unlock the special level, and 9 do not.
        /// </summary>
        public bool IsSpecialLevelUnlocked { get { return Points >= DdConfiguration.Missions.MissionsProgressMaxPoints; } }

        public Signal<MissionModel> MissionChanged { get; private set; }

        public Signal<MissionModel> CI_MissionActivated { get; private set; }

        /// <summary>
        /// Must run before any other member. Every field used elsewhere is created here.
        /// </summary>
        public void Initialize()
        {
            CI_MissionActivated = new Signal<MissionModel>();
            MissionChanged = new Signal<MissionModel>();

            ProgressTracker = new MissionProgressTracker(this);

            _model = CommonSerializer<MissionsManagerModel>.LoadOrCreate("Missions");
            _configModel = MissionsManagerConfigModel.LoadFromConfig();

            // MissionConfigModel is not serialized, so saved missions come back without it. The
            // merge must run before the refresh below, which reads each mission's Difficulty.
            MissionsManagerConfigModel.MergeConfigWithMissionsList(_configModel, _model.AllMissions);

            RefreshActiveMissionsCached();
        }
        
        public bool IsFeatureUnlocked()
        {
            return _gameFeatures.IsUnlocked(GameFeature.Missions);
        }
        
        /*
        * Completes any active mission that is completed with the day before today
        * and replaces it with a new one
        */

        public void ReplaceActiveCompletedMissionsIfDayPassed()
        {
            // Reads the cache without refreshing it and indexes all three difficulties. A
            // difficulty removed by CI_SetMission makes these lookups throw until ActiveMissions
            // is read again.
            var activeMissions = _activeMissionsCached;
            ReplaceActiveCompletedMissionIfDayPassed(activeMissions[MissionDifficulty.Easy]);
            ReplaceActiveCompletedMissionIfDayPassed(activeMissions[MissionDifficulty.Medium]);
            ReplaceActiveCompletedMissionIfDayPassed(activeMissions[MissionDifficulty.Hard]);
        }

        public void SynchronizePreviousAnimationCounters()
        {
            // The PreviousPoints setter clamps to 0..MissionsProgressMaxPoints. With a maximum of
            // 10 and 13 points, PreviousPoints becomes 10.
            _model.PreviousPoints = _model.Points;

            var activeMissions = _activeMissionsCached;
            activeMissions[MissionDifficulty.Easy].SynchronizePreviousCountWithCount();
            activeMissions[MissionDifficulty.Medium].SynchronizePreviousCountWithCount();
            activeMissions[MissionDifficulty.Hard].SynchronizePreviousCountWithCount();
            
            Save();
        }

        public void SaveIfDirty()
        {
            if (!_isDirty)
                return;
            
            Save();
        }

        public void OnRoundEnded()
        {
            // Each replacement saves on its own. SaveIfDirty then writes any progress marked dirty
            // during the round.
            ReplaceActiveCompletedMissionsIfDayPassed();
            SaveIfDirty();
        }
        
        public MissionModel ReplaceActiveMissionWithNewMission(MissionModel missionModel)
        {
            var difficulty = missionModel.MissionConfigModel.Difficulty;
                
            // Deactivating first returns the old mission to the inactive pool. That keeps the pool
            // non-empty, but the same mission can be drawn again.
            missionModel.Active = false;
            var newMission = GetNewActiveMissionAndStartIt(_model.AllMissions, difficulty);
            _activeMissionsCached[difficulty] = newMission;
            
            Save();
            return newMission;
        }
        
        /*
         * Complete the given mission.
         */
        public void CompleteActiveMission(MissionModel missionModel)
        {
            Debug.Log("MissionsManager.CompleteMission: " + missionModel.Id);

            // Setting Count to Goal makes Completed true. DateFinished starts the day-passed check
            // used by ReplaceActiveCompletedMissionsIfDayPassed.
            missionModel.Count = missionModel.MissionConfigModel.Goal;
            missionModel.DateFinished = DateTime.UtcNow;
            
            // A difficulty other than these three adds no points.
            switch (missionModel.MissionConfigModel.Difficulty)
            {
                case MissionDifficulty.Easy:
                    _model.Points++;
                    break;
                case MissionDifficulty.Medium:
                    _model.Points+=2;
                    break;
                case MissionDifficulty.Hard:
                    _model.Points+=3;
                    break;
            }

            // Listeners are notified before the save, so they see the new count and points before
            // they are written.
            MissionChanged.Dispatch(missionModel);
            
            Save();
        }
        
        /*
         * Mission will be saved at the end of the round.
         * Or at the end of the special mission.
         */
        public void MarkDirty()
        {
            _isDirty = true;
        }

        public void SpecialLevelPlayed()
        {
            TrackingCalls.TrackingCalls.TrackMission("special_level");
            _model.NumberSpecialRoundsPlayed += 1;
			// The maximum is subtracted rather than points zeroed, so extra points carry over.
			// With a maximum of 10, 13 points become 3 and 7 points become 0.
			var newPoints = Math.Max(0, _model.Points - DdConfiguration.Missions.MissionsProgressMaxPoints); 
			
            _model.Points = newPoints;
            // PreviousPoints is set to the same value so the progress display starts from the new
            // total.
            _model.PreviousPoints = newPoints;
            
            Save();
        }

        /*
         * Returns the currently active special level type from config.
         */
        public GameMode CurrentSpecialLevel()
        {
            if (_configModel.AvailableLevelTypes == null || _configModel.AvailableLevelTypes.Count <= 0)
            {
                Debug.LogError("No special level available in mission configuration or parse error occured!");
                return GameMode.Normal;
            }

            // Cycles through the configured modes by the number of special rounds played. With 3
            // modes and 4 rounds played, index 4 % 3 = 1 is used.
            var levelType = _configModel.AvailableLevelTypes[_model.NumberSpecialRoundsPlayed % _configModel.AvailableLevelTypes.Count];
            
            if (!GameScenario.IsGameModeImplemented(levelType))
            {
                // Iterate to get next level mode
                var nextIndexToUse = _model.NumberSpecialRoundsPlayed;

                // Steps forward with wraparound until an implemented mode is found. It needs at
                // least one configured mode to be implemented. The index found is not stored, so
                // each call repeats this walk.
                do
                {
                    nextIndexToUse++;
                    levelType = _configModel.AvailableLevelTypes[nextIndexToUse % _configModel.AvailableLevelTypes.Count];
                }
                while (!GameScenario.IsGameModeImplemented(levelType));
            }

            return levelType;
        }

        #endregion

        #region Internal Logic

        private void RefreshActiveMissionsCached()
        {
            RefreshActiveMissionsCachedForDifficulty(MissionDifficulty.Easy);
            RefreshActiveMissionsCachedForDifficulty(MissionDifficulty.Medium);
            RefreshActiveMissionsCachedForDifficulty(MissionDifficulty.Hard);
        }

        /// <summary>
        /// Only fills missing keys. An existing entry is kept even after its mission becomes
        /// inactive.
        /// </summary>
        private void RefreshActiveMissionsCachedForDifficulty(MissionDifficulty difficulty)
        {
            if (!_activeMissionsCached.ContainsKey(difficulty))
            {
                // Prefers a saved active mission; Find returns the first match if several are
                // active.
                var teaserMission = _model.AllMissions.Find(m => m.MissionConfigModel.Difficulty == difficulty && m.Active);
                if (teaserMission == null)
                {
                    teaserMission = GetNewActiveMissionAndStartIt(_model.AllMissions, difficulty);
                }
                _activeMissionsCached[difficulty] = teaserMission;
            }
        }

        /*
         * Searches for inactive missions and picks one of those at random to be the active one.
         * The mission model will be set to active and its start date will be set
         */
        private static MissionModel GetNewActiveMissionAndStartIt(List<MissionModel> missions, MissionDifficulty missionDifficulty)
        {
            var missionsForPicking = missions.FindAll(m => m.MissionConfigModel.Difficulty == missionDifficulty && !m.Active);

            // The float Range includes both ends, so rounding gives 0..Count-1. For 4 candidates,
            // 0 and 3 are each half as likely as 1 or 2. An empty list gives Range(0, -1); when
            // that rounds to 0, pickedIndex equals Count and the branch below runs.
            var pickedIndex = Mathf.RoundToInt(UnityEngine.Random.Range(0f, missionsForPicking.Count - 1));

            if (pickedIndex >= missionsForPicking.Count)
            {
                // No inactive mission left: deactivate all missions of this difficulty and pick again
                var missionsOfDifficulty = missions.FindAll(m => m.MissionConfigModel.Difficulty == missionDifficulty);
                // Every mission of the difficulty becomes inactive, so the recursive call picks
                // from all of them.
                foreach (var mission in missionsOfDifficulty)
                {
                    mission.Active = false;
                }
                return GetNewActiveMissionAndStartIt(missions, missionDifficulty);
            }

            // Mission model to be returned
            var missionModel = missionsForPicking[pickedIndex];

            // Clears the finish date and both counts from any earlier run of this mission before
            // it restarts.
            missionModel.CleanupForNewMission();
            missionModel.DateStarted = DateTime.UtcNow;
            missionModel.Active = true;

            return missionModel;
        }

        /*
         * Replaces the given missionModel with a new mission if mission model has been completed and that completion was not on the current day
         */
        private void ReplaceActiveCompletedMissionIfDayPassed(MissionModel activeMissionModel)
        {
            if (!activeMissionModel.Completed) { return; }

            // Compares the calendar date of DateFinished with DateTime.Today. A mission finished
            // today stays shown until a check on a later date.
            var isSameDay = activeMissionModel.DateFinished.Date == DateTime.Today;
            var dayComparison = !isSameDay;

            if (dayComparison)
            {
                Debug.Log("Mission completed expired! Replacing");
                ReplaceActiveMissionWithNewMission(activeMissionModel);
            }
            else
            {
                Debug.Log("Mission not yet expired");
            }
        }

        /*
         * Serializes Missionmodel
         */
        void Save()
        {
            Debug.Log("Saving missions now");

            // Writes under the same "Missions" key that Initialize loads from.
            _model.Save("Missions");
            _isDirty = false;
        }
        #endregion


        #region CI
        public List<MissionModel> CI_GetMissionsWithDiff(MissionDifficulty difficulty)
        {
            // Returns every mission of that difficulty, active or not.
            return _model.AllMissions.FindAll(m => m.MissionConfigModel.Difficulty == difficulty);
        }

        public void CI_SetMission(MissionModel mission, bool state)
        {
            // Sets Active without touching other missions of the same difficulty. Activating one
            // can therefore leave several active in the saved model, while the cache points at
            // this one.
            mission.Active = state;
            var difficulty = mission.MissionConfigModel.Difficulty;
                
            if (state)
            {
                _activeMissionsCached[difficulty] = mission;
                CI_MissionActivated.Dispatch(mission);
            }
            else if (_activeMissionsCached.ContainsKey(difficulty) 
                    && _activeMissionsCached[difficulty].Id == mission.Id)
            {
                // Removing the entry makes the next ActiveMissions read pick or find a mission for
                // this difficulty.
                _activeMissionsCached.Remove(difficulty);
            }
            Save();
        }

        public void CI_Reset(MissionModel mission)
        {
            var replacementMission = ReplaceActiveMissionWithNewMission(mission);
            // Dispatches the replacement, not the mission passed in.
            CI_MissionActivated.Dispatch(replacementMission);
        }

        #endregion

    }
}
