/*
 * Loads the designer's mission settings from a Resources text asset: prices, the cycle of
 * special-level modes, and one config per mission. MergeConfigWithMissionsList then pairs those
 * configs with saved missions by Id. It attaches each config to a matching saved mission and adds
 * a fresh mission for configs with no saved record.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Alsanor.DiamondDash.Missions.Core;

namespace Alsanor.DiamondDash.Missions
{
    /*
     * Deserialized model of the gamedesigner json config
     */
    public class MissionsManagerConfigModel
    {
        #region Serialized fields

        private const string SettingsPath = "Settings/MissionSettings";

        // List of all level types of the special mission
        [JsonProperty]
        public List<GameMode> AvailableLevelTypes { get; private set; }

        [JsonProperty]
        public MissionPrices Prices { get; private set; }

        [JsonProperty]
        public List<MissionConfigModel> MissionConfigs { get; private set; }
        
        #endregion

        public MissionsManagerConfigModel()
        {
        }

        /*
         * Loads the local configuration file provided in ./Resources/Settings/MissionSettings
         */
        public static MissionsManagerConfigModel LoadFromConfig()
        {
            var configModel = new MissionsManagerConfigModel();

            // Resources.Load takes a path without extension under a Resources folder. A missing
            // asset returns null, which is turned into an exception here.
            var missionConfigJsonFile = Resources.Load<TextAsset>(SettingsPath);

            if (missionConfigJsonFile == null)
            {
                throw new FileNotFoundException("Missions local file not found at " + SettingsPath);
            }

            var json = JObject.Parse(missionConfigJsonFile.text);

            // Reads the "prices", "levels" and "missions" keys. A missing "levels" or "missions"
            // key makes these ToObject calls fail on null.
            configModel.Prices = MissionPrices.FromJson((JObject) json["prices"]);
            configModel.AvailableLevelTypes = json["levels"].ToObject<List<GameMode>>();
            configModel.MissionConfigs = json["missions"].ToObject<List<MissionConfigModel>>();
            
            return configModel;
        }

        /// <summary>
        /// Works in place on the saved list. Saved missions whose Id matches no config are left as
        /// they are and keep a null config.
        /// </summary>
        public static void MergeConfigWithMissionsList(MissionsManagerConfigModel configModel, List<MissionModel> missions)
        {
            // Update "old" missions
            for (int i = 0; i < configModel.MissionConfigs.Count; i++)
            {
                var missionConfig = configModel.MissionConfigs[i];
                // Matching is by Id. If two saved missions share an Id, only the first is updated.
                var currentlySavedMissionModel = missions.Find(m => m.Id == missionConfig.Id);

                if (currentlySavedMissionModel == null)
                {
                    // Add new missions if there are any
                    currentlySavedMissionModel = new MissionModel(missionConfig);
                    // A config with no saved record gets a new inactive mission with zero counts.
                    missions.Add(currentlySavedMissionModel);
                }
                else
                {
                    // Update config models of old ones otherwise
                    currentlySavedMissionModel.MissionConfigModel = missionConfig;
                }
            }
        }

        public MissionConfigModel GetMission(string id)
        {
            // Returns null when no config has that Id.
            return MissionConfigs.Find(m => m.Id == id);
        }
    }
}
