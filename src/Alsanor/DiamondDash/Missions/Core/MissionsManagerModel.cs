/*
 * Holds the persisted mission state: every mission's saved progress, a mode status, accumulated
 * points, the count of special rounds played, and the points last shown. Newtonsoft serializes the
 * private backing fields marked JsonProperty, while their public wrappers are JsonIgnore. Loading
 * and saving come from the CommonSerializer base.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.Missions.Core
{
	public class MissionsManagerModel : CommonSerializer<MissionsManagerModel>
	{
        [JsonProperty]
        public List<MissionModel> AllMissions = new List<MissionModel>();
        
        [JsonProperty] public MissionModeStatus MissionModeStatus;
        
		// Number of points player has accumulated
		[JsonProperty]
        private int _points;
        [JsonIgnore]
        public int Points
        {
            get { return _points; }
            set { _points = value; }
        }

        // Number of special rounds player has played
        [JsonProperty]
        public int NumberSpecialRoundsPlayed;
        
        [JsonProperty]
        private int _previousPoints = 5;
        [JsonIgnore]
        public int PreviousPoints
        {
            get { return _previousPoints; }
            // Clamped to 0..MissionsProgressMaxPoints. Assigning 15 with a maximum of 10 stores
            // 10, and -2 stores 0.
            set { _previousPoints = Mathf.Clamp(value, 0, DdConfiguration.Missions.MissionsProgressMaxPoints); }
        }
	}
}
