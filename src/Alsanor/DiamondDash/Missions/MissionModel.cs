/*
 * Holds one mission's saved progress: id, active flag, start and finish times, count, and previous
 * count. Its static definition, MissionConfigModel, is not serialized and must be attached after
 * loading. Count, Completed and Progress all read Goal from that config.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.DiamondDash.Missions
{
    /*
     * Serializable representation of mission data
     */
    public class MissionModel 
    {
        public MissionModel()
        {
        }

        public MissionModel(MissionConfigModel missionConfigModel)
        {
            // The Id is copied from the config so the saved record can be matched back to its
            // config on the next load.
            Id = missionConfigModel.Id;
            MissionConfigModel = missionConfigModel;
        }

        [JsonProperty]
        public string Id { get; private set; }

        /// <summary>
        /// Excluded from JSON, so it is null after loading until the config merge reattaches it.
        /// </summary>
        [JsonIgnore]
        public MissionConfigModel MissionConfigModel { get; set; }

        [JsonProperty]
        public bool Active { get; set; }

        [JsonProperty]
        public DateTime DateStarted { get; set; }

        [JsonProperty]
        public DateTime DateFinished { get; set; }

        [JsonProperty]
        public int PreviousCount { get; private set; }

        [JsonProperty]
        private int _count;

        [JsonIgnore]
        public int Count
        {
            get { return _count; }
            // Capped at Goal, so with Goal 10, setting 12 stores 10. This cap is what lets
            // Completed use an equality test.
            set { _count = Math.Min(value, MissionConfigModel.Goal); }
        }

        [JsonIgnore]
        public bool Completed
        {
            get { return Count == MissionConfigModel.Goal; }
        }

        [JsonIgnore]
        public float Progress
        {
            // Example: Count 3 with Goal 4 gives 0.75. The Min keeps the result at or below 1.
            get { return Mathf.Min(((float)Count) / ((float)MissionConfigModel.Goal), 1f); }
        }

        [JsonIgnore]
        public TimeSpan TimeToComplete
        {
            // The span between the start time and the finish time.
            get { return DateFinished - DateStarted; }
        }
        
        public void CleanupForNewMission()
        {
            // DateTime.MinValue marks the mission as not finished. Both counts restart from 0.
            DateFinished = DateTime.MinValue;
            PreviousCount = 0;
            Count = 0;
        }
        
        /*
         * Updates the previous goal integer to match its actual progress
         * -> hides progress animation when progress was being made outside of missions screen
         */
        public void SynchronizePreviousCountWithCount()
        {
            PreviousCount = Count;
        }
        
        public override string ToString()
        {
            return Id;
        }
    }
}
