/*
 * Loads boost settings from a Unity Resources text asset, parses the array under the "boosts" key
 * into BoostConfiguration objects, and indexes them by base type. Initialize must run before the
 * indexer is used, because the dictionary stays null until then.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.Boosts
{
    public class BoostConfigurations : IBoostConfigurations
    {
        private Dictionary<BoostType.BaseType, BoostConfiguration> _boostConfigurations;
        private const string SettingsPath = "Settings/BoostSettings";

        public BoostConfigurations()
        {
        }

        public BoostConfiguration this[BoostType.BaseType boostBaseType]
        {
            // A base type that is absent from the settings file throws KeyNotFoundException.
            get { return _boostConfigurations[boostBaseType]; }
        }

        public void Initialize()
        {
            // Resources.Load takes a path relative to a Resources folder, without the file
            // extension. It returns null when the asset is absent, which is reported here as
            // FileNotFoundException.
            TextAsset localJsonFile = Resources.Load<TextAsset>(SettingsPath);
            if (localJsonFile == null)
            {
                throw new FileNotFoundException("Boost config local file not found at " + SettingsPath);
            }

            JObject localJsonObject = JObject.Parse(localJsonFile.text);
            List<BoostConfiguration> boostConfigurationsList = localJsonObject["boosts"].ToObject<List<BoostConfiguration>>();
            _boostConfigurations = new Dictionary<BoostType.BaseType, BoostConfiguration>();

            for (int i = 0; i < boostConfigurationsList.Count; i++)
            {
                BoostConfiguration boostConfiguration = boostConfigurationsList[i];
                // Indexer assignment is used instead of Add, so when two entries share a base type
                // the later one replaces the earlier instead of throwing.
                _boostConfigurations[boostConfiguration.BaseType] = boostConfiguration;
            }
        }
    }
}
