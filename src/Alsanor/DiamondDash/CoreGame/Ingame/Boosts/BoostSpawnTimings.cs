/*
 * Loads per-scenario boost spawn schedules from a JSON resource and tells the round which boost to
 * spawn as time runs down. Initialize must run first: it parses the file into a map from scenario
 * key to per-boost timing lists and caches the key for the current level's enabled boosts.
 * GetBoostToSpawn then walks the boosts in a fixed priority order and moves a per-boost cursor
 * through that boost's timings each time it fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Boosts
{
    public class BoostSpawnTimings : Controller
    {
        private const string SettingsPath = "Settings/BoostSpawnTimings";

        [Inject]
        LevelConfigModel _levelConfigModel;

        /// <summary>
        /// Scenario key, as built by GetScenarioString, mapped to each boost type's timing
        /// thresholds in the order they are consumed.
        /// </summary>
        Dictionary<string, Dictionary<BoostType.BaseType, List<int>>> _scenarioSpawnTimingsConfig;
        string _cachedScenario;
        /// <summary>
        /// Cursor into each boost's timing list; it starts at 0 on first lookup and nothing in this
        /// class resets it.
        /// </summary>
        private readonly Dictionary<BoostType.BaseType, int> _boostSpawnTimeCurrentIndices =
            new Dictionary<BoostType.BaseType, int>();

        private static List<BoostType.BaseType> ScenarioBoostsOrder = new List<BoostType.BaseType>()
        {
            BoostType.BaseType.MysticBomb,
            BoostType.BaseType.TimeBonus,
            BoostType.BaseType.ColorSplash,
            BoostType.BaseType.SuperCube,
            BoostType.BaseType.BlackHole
        };

        /// <summary>
        /// Same list instance as ScenarioBoostsOrder, so spawn priority follows that order and
        /// GetBoostToSpawn never returns Lucky, even when the file holds Lucky timings.
        /// </summary>
        private static List<BoostType.BaseType> BoostsToIncludeInSpawningLogic = ScenarioBoostsOrder;

        public void Initialize()
        {
            TextAsset spawnTimingsFile = Resources.Load<TextAsset>(SettingsPath);
            if (spawnTimingsFile == null)
                throw new FileNotFoundException("Boost spawn timings not found at " + SettingsPath);
            
            
            // Expects a top-level object whose values are objects mapping a boost name to an
            // integer array; an unknown boost name throws from StringToEnum and aborts loading.
            var o = JObject.Parse(spawnTimingsFile.text);
            _scenarioSpawnTimingsConfig = new Dictionary<string, Dictionary<BoostType.BaseType, List<int>>>();

            foreach (var entry in o)
            {
                string scenarioString = entry.Key;
                Dictionary<BoostType.BaseType, List<int>> boostSpawnTimingsConfigValues =
                    new Dictionary<BoostType.BaseType, List<int>>();

                foreach (var boostTimingEntry in (JObject)entry.Value)
                {
                    BoostType.BaseType boostType = StringToEnum(boostTimingEntry.Key);
                    List<int> timings = boostTimingEntry.Value.ToObject<List<int>>();
                    boostSpawnTimingsConfigValues.Add(boostType, timings);
                }

                _scenarioSpawnTimingsConfig.Add(scenarioString, boostSpawnTimingsConfigValues);
            }

            // With no metagame configuration no scenario is cached, and both lookups below then
            // receive a null key.
            if (_levelConfigModel.MetagameConfiguration != null)
            {
                _cachedScenario = GetScenarioString(_levelConfigModel.MetagameConfiguration.EnabledBoosts);
            }
        }

        public BoostType.BaseType? GetBoostToSpawn(int timeLeft)
        {
            return GetBoostToSpawn(_cachedScenario, timeLeft);
        }

        public List<int> GetSpawnTimings(BoostType boostType)
        {
            // Falls back to an empty list when the config, the scenario or the boost entry is
            // missing.
            if (_scenarioSpawnTimingsConfig != null && _scenarioSpawnTimingsConfig.ContainsKey(_cachedScenario) &&
                _scenarioSpawnTimingsConfig[_cachedScenario].ContainsKey(boostType.Base))
            {
                return _scenarioSpawnTimingsConfig[_cachedScenario][boostType.Base];
            }

            return new List<int>();
        }

        /// <summary>
        /// Encodes which of the five ordered boosts are enabled as a digit string; for example
        /// MysticBomb and SuperCube enabled gives "10010". The JSON keys must use this format to
        /// match.
        /// </summary>
        public static string GetScenarioString(List<BoostType> scenario)
        {
            string result = string.Empty;
            for (int i = 0; i < ScenarioBoostsOrder.Count; i++)
            {
                bool contained = BoostType.ContainsBaseBoost(scenario, ScenarioBoostsOrder[i]);
                result += contained ? "1" : "0";
            }

            return result;
        }

        /// <summary>
        /// Returns at most one boost per call: the first in priority order whose next threshold is
        /// at or above timeLeft. Example: bomb timings [50, 20] give nothing at 55, the bomb at 50
        /// with the cursor moving to 1, nothing at 49, then the bomb again at 20 or below. A
        /// scenario missing from the config throws KeyNotFoundException.
        /// </summary>
        private BoostType.BaseType? GetBoostToSpawn(string scenario, int timeLeft)
        {
            Dictionary<BoostType.BaseType, List<int>> boostSpawnTimingsConfigValues = 
                _scenarioSpawnTimingsConfig[scenario];
            
            for (int i = 0; i < BoostsToIncludeInSpawningLogic.Count; i++)
            {
                BoostType.BaseType boostType = BoostsToIncludeInSpawningLogic[i];
                if (!boostSpawnTimingsConfigValues.ContainsKey(boostType))
                    continue;

                List<int> spawnTimingsForBoost = boostSpawnTimingsConfigValues[boostType];
                int currentIndex = _boostSpawnTimeCurrentIndices.ContainsKey(boostType)
                    ? _boostSpawnTimeCurrentIndices[boostType]
                    : 0;

                // An exhausted list means this boost spawns no more.
                if (currentIndex >= spawnTimingsForBoost.Count)
                    continue;

                int nextTiming = spawnTimingsForBoost[currentIndex];
                if (timeLeft <= nextTiming)
                {
                    _boostSpawnTimeCurrentIndices[boostType] = (++currentIndex);
                    return boostType;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps the JSON boost names to base types; any other string throws ArgumentException.
        /// </summary>
        private static BoostType.BaseType StringToEnum(string str)
        {
            if (str == "bomb")
            {
                return BoostType.BaseType.MysticBomb;
            }

            if (str == "time")
            {
                return BoostType.BaseType.TimeBonus;
            }

            if (str == "color")
            {
                return BoostType.BaseType.ColorSplash;
            }

            if (str == "hole")
            {
                return BoostType.BaseType.BlackHole;
            }

            if (str == "supercube")
            {
                return BoostType.BaseType.SuperCube;
            }

            if (str == "lucky")
            {
                return BoostType.BaseType.Lucky;
            }

            throw new ArgumentException("str");
        }
    }
}
