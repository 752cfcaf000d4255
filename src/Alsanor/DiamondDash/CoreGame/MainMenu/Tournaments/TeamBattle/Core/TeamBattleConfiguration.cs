/*
 * Loads the Team Battle settings. Initialize reads a JSON text asset from Resources and hands it
 * to InitializeWithJson, which fills the per-charm level tables and the base and increment
 * rewards. The properties stay null until one of the two has run, and calling InitializeWithJson
 * again replaces all three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Newtonsoft.Json.Linq;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core {

    
    public class TeamBattleConfiguration {

        public Dictionary<TeamBattleCharm, TeamBattleCharmConfiguration> CharmConfigurations { get; private set; }
        public RewardsEntry RewardsBase { get; private set; }
        public RewardsEntry RewardsIncrement { get; private set; } 
        
        const string SettingsPath = "Settings/TeamBattleSettings";

        public void Initialize() {

            // A missing asset fails at once with FileNotFoundException instead of leaving the
            // properties unset.
            TextAsset jsonFile = Resources.Load<TextAsset>(SettingsPath);
            
            if (jsonFile == null) {
                throw new FileNotFoundException("TB config local file not found at " + SettingsPath);
            }
      
            InitializeWithJson(jsonFile.text);
        }
        
        public void InitializeWithJson(string jsonText) {
            var parsedJson        = JObject.Parse(jsonText);
            var charmConfigSection = parsedJson["charm_levels"];
            var rewardsSection    = parsedJson["rewards"];
            
            CharmConfigurations = InitializeCharmsLevels(charmConfigSection);
            RewardsBase         = InitializeRewards(rewardsSection["base"]);
            RewardsIncrement    = InitializeRewards(rewardsSection["increase"]);
        }

        
        
        /// <summary>
        /// Each of round_charm, boost_charm and daily_charm under charm_levels becomes its own
        /// level table, keyed by charm type.
        /// </summary>
        private static Dictionary<TeamBattleCharm, TeamBattleCharmConfiguration> InitializeCharmsLevels(JToken charmLevelsSection) {
            return new Dictionary<TeamBattleCharm, TeamBattleCharmConfiguration> {
                {TeamBattleCharm.Round, new TeamBattleCharmConfiguration(charmLevelsSection["round_charm"])},
                {TeamBattleCharm.Boost, new TeamBattleCharmConfiguration(charmLevelsSection["boost_charm"])},
                {TeamBattleCharm.Daily, new TeamBattleCharmConfiguration(charmLevelsSection["daily_charm"])},
            };
        }

        /// <summary>
        /// Reads gold and coins from one rewards object. A missing key yields a null token, which
        /// Convert.ToInt32 turns into 0.
        /// </summary>
        private static RewardsEntry InitializeRewards(JToken rewardsSection) {
            return new RewardsEntry {
                Gold = Convert.ToInt32(rewardsSection["gold"]),
                Coins = Convert.ToInt32(rewardsSection["coins"])
            };
        }

        
        
        public class RewardsEntry {
            public int Gold;
            public int Coins;
        }
        

    }
    
}
