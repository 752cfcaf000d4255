/*
 * Upgrades a serialized level list to LevelList.FORMAT_VERSION in two passes that each step one
 * version at a time from the stored version. The first pass edits the raw JSON: it runs list-wide
 * JSON steps and raises events.MigrateLevelJson for each level, which OnMigrateLevelJson answers
 * from levelJsonMigrations. The JSON is then deserialized, and the second pass runs list object
 * steps and raises events.MigrateLevelObject per level, which OnMigrateLevelObject answers from
 * levelObjectMigrations. Services are looked up through Injector on each access, because the
 * migration tables and helpers are static.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace PuzzleCore
{
    public class LevelMigrations : Feature
    {
        /// <summary>
        /// Each property asks Injector for the service on every call instead of holding an injected
        /// field.
        /// </summary>
        private static Events events => Injector.Get<Events>();
        private static InitLevel initLevel => Injector.Get<InitLevel>();
        private static Round round => Injector.Get<Round>();
        private static LevelEditor levelEditor => Injector.Get<LevelEditor>();
        private static LevelEditorLevels levelEditorLevels => Injector.Get<LevelEditorLevels>();

        private static Action<Level, LevelList> bgs;

        private static readonly Dictionary<int, Action<JObject>> levelListJsonMigrations =
            new Dictionary<int, Action<JObject>>();

        private static readonly Dictionary<int, Action<JObject, int>> levelJsonMigrations =
            new Dictionary<int, Action<JObject, int>>();

        private static readonly Dictionary<int, Action<LevelList>> levelListObjectMigrations =
            new Dictionary<int, Action<LevelList>>();

        /// <summary>
        /// Keyed by the version being migrated from, so key 1 runs while moving from version 1 to
        /// 2.
        /// </summary>
        private static readonly Dictionary<int, Action<Level, LevelList>> levelObjectMigrations =
            new Dictionary<int, Action<Level, LevelList>>
            {
                { 1, MigrateLevelToVersion2 },
            };

        /// <summary>
        /// Returns whether any version step ran, and hands back the deserialized list through list.
        /// </summary>
        private static bool RunMigration(string json, out LevelList list)
        {
            var jLevelList = JObject.Parse(json);
            var formatVersionName = NameOf<LevelList>.Property(l => l.formatVersion, false);
            // A stored formatVersion is read as an int, and a list without one is treated as
            // version 1.
            var jLevelListFormatToken = jLevelList.GetValue(formatVersionName);
            // default in case there is no existing formatVersion property
            var fromVersion = jLevelListFormatToken != null ? (int)jLevelListFormatToken : 1;
            var hadToMigrate = false;

            // With stored version 1 and FORMAT_VERSION 3, this runs for v = 1 and v = 2, raising
            // the JSON version to 2 and then 3. When the stored version is already current or
            // higher, neither loop runs and the JSON is deserialized unchanged.
            for (var v = fromVersion;
                v < LevelList.FORMAT_VERSION;
                v++)
            {
                hadToMigrate = true;

                // manipulate the JSON of the level list before deserialization
                if (levelListJsonMigrations.ContainsKey(v))
                    levelListJsonMigrations[v].Invoke(jLevelList);

                // loop through the levels json
                var jLevelsName = NameOf<LevelList>.Property(l => l.levels, true);
                // The list JSON must contain the levels array, since it is cast to JArray and
                // indexed.
                var jLevels = (JArray)jLevelList[jLevelsName];
                for (var i = 0; i < jLevels.Count; i++)
                {
                    // manipulate the JSON of each level before deserialization
                    events.MigrateLevelJson((JObject)jLevels[i], v);
                }

                // The version is advanced inside the JSON after each step, while the steps for the
                // next version run.
                jLevelList[formatVersionName] = v + 1;

                Debug.LogFormat("Json Migration ran for migration from {0} to {1}", v, v + 1);
            }

            // if a migration needed to be run, the temporary version number
            // must be replaced with the existing one before deserialization
            if (hadToMigrate)
            {
                // Restoring fromVersion makes the object pass cover the same range of versions as
                // the JSON pass.
                hadToMigrate = false;
                jLevelList[formatVersionName] = fromVersion;
                json = jLevelList.ToString();
            }

            // deserialize into a LevelList object
            list = JsonUtility.FromJson<LevelList>(json);

            // run C# object migration here
            for (var v = fromVersion;
                v < LevelList.FORMAT_VERSION;
                v++)
            {
                // This loop runs over the same range as the JSON loop, so the returned flag is
                // true exactly when the JSON loop ran.
                hadToMigrate = true;

                // manipulate the level list after deserialization
                if (levelListObjectMigrations.ContainsKey(v))
                    levelListObjectMigrations[v].Invoke(list);

                // manipulate each level after the full list is deserialized
                for (var i = 0; i < list.levels.Count; i++)
                    events.MigrateLevelObject(list.levels[i], list, v);

                // After the last step the list carries FORMAT_VERSION, for example 3 when starting
                // from 1.
                list.formatVersion = v + 1;

                Debug.LogFormat("Object Migration ran for migration from {0} to {1}", v, v + 1);
            }

            return hadToMigrate;
        }

        public LevelMigrations()
        {
        }

        /// <summary>
        /// Does nothing for versions with no registered JSON step.
        /// </summary>
        public void OnMigrateLevelJson(JObject level, int fromVersion)
        {
            if (levelJsonMigrations.ContainsKey(fromVersion))
                levelJsonMigrations[fromVersion].Invoke(level, fromVersion);
        }

        /// <summary>
        /// Looks up the step for fromVersion and passes the level together with the full list.
        /// </summary>
        public void OnMigrateLevelObject(Level level, LevelList allLevels, int fromVersion)
        {
            if (levelObjectMigrations.ContainsKey(fromVersion))
                levelObjectMigrations[fromVersion].Invoke(level, allLevels);
        }

        /// <summary>
        /// Builds the level's entities, sets up a round and raises LevelInitialized before the
        /// objectives are changed. Only then does it visit the objectives.
        /// </summary>
        private static void MigrateLevelToVersion2(Level level, LevelList allLevels)
        {
            initLevel.CreateEntities(level);
            round.SetupRound();
            events.LevelInitialized();

            // automatically set the target amount for objectives without one
            foreach (var objective in level.objectives)
                if (objective.targetAmount == -1)
                {
                    // An objective stored with targetAmount -1 is switched to automatic, and the
                    // editor then updates its target amount.
                    objective.autoAmount = true;
                    levelEditor.UpdateObjectiveTargetAmount(objective);
                }
        }
    }
}
