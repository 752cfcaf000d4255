/*
 * Maps player levels to the features they unlock, read from the Resources JSON
 * Settings/GameFeatures into a dictionary keyed by level. Initialize must run before any query,
 * since every lookup reads that dictionary. Queries by level read the level's list directly.
 * Queries by feature scan all levels and use the first level whose list contains the feature. A
 * feature needs an unlock screen when its enum value lies strictly between the WithUnlockScreen
 * and WithoutUnlockScreen markers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.Services
{
    public class GameFeatures
    {
        [Inject]
        private IMainPlayer _mainPlayer;

        /// <summary>
        /// Maps each level to the features unlocked at it, in the order listed in the JSON.
        /// </summary>
        private Dictionary<int, List<GameFeature>> _unlockEntries;

        public void Initialize()
        {
            TextAsset unlockEntriesJson = Resources.Load<TextAsset>("Settings/GameFeatures");
            _unlockEntries = JsonConvert.DeserializeObject<Dictionary<int, List<GameFeature>>>(unlockEntriesJson.text);
        }

        public GameFeature? GetCurrentNotificableUnlockedFeature()
        {
            int currentLevel =_mainPlayer.Level;

            return GetNotificableUnlockedFeature(currentLevel);
        }
        
        /// <summary>
        /// Returns the first feature in this level's list that needs an unlock screen. Returns null
        /// when the level has no entry or none of its features qualifies.
        /// </summary>
        public GameFeature? GetNotificableUnlockedFeature(int playerLevel)
        {
            if (_unlockEntries.ContainsKey(playerLevel))
            {
                List<GameFeature> featuresList = _unlockEntries[playerLevel];

                for (int i = 0; i < featuresList.Count; i++)
                {
                    GameFeature gameFeature = featuresList[i];
                    if (FeatureRequiresUnlockScreen(gameFeature))
                    {
                        return gameFeature;
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns the stored list itself, so changes made by the caller alter the table; a level
        /// without an entry gets a new empty list.
        /// </summary>
        public List<GameFeature> GetUnlockedFeatures(int playerLevel)
        {
            if (!_unlockEntries.ContainsKey(playerLevel))
                return new List<GameFeature>();

            return _unlockEntries[playerLevel];
        }

        /// <summary>
        /// Scans every level and stops at the first list containing the feature, in Dictionary
        /// enumeration order, which carries no guarantee.
        /// </summary>
        public int? GetUnlockLevel(GameFeature feature)
        {
            foreach (KeyValuePair<int, List<GameFeature>> pair in _unlockEntries)
            {
                int pairLevel = pair.Key;
                List<GameFeature> pairFeatures = pair.Value;

                if (pairFeatures.Contains(feature))
                {
                    return pairLevel;
                }
            }

            return null;
        }
        
        /// <summary>
        /// A feature not listed at any level counts as locked; otherwise the player must be at or
        /// above its level.
        /// </summary>
        public bool IsUnlocked(GameFeature feature)
        {
            int currentLevel = _mainPlayer.Level;

            foreach (KeyValuePair<int, List<GameFeature>> pair in _unlockEntries)
            {
                int pairLevel = pair.Key;
                List<GameFeature> pairFeatures = pair.Value;

                if (pairFeatures.Contains(feature))
                {
                    return currentLevel >= pairLevel;
                }
            }

            return false;
        }
        
        /// <summary>
        /// True only at the exact unlock level: a level-12 feature counts at level 12 but not at
        /// 13.
        /// </summary>
        public bool IsUnlockedThisLevel(GameFeature feature)
        {
            int currentLevel = _mainPlayer.Level;

            foreach (KeyValuePair<int, List<GameFeature>> pair in _unlockEntries)
            {
                int pairLevel = pair.Key;
                List<GameFeature> pairFeatures = pair.Value;

                if (pairFeatures.Contains(feature))
                {
                    return currentLevel == pairLevel;
                }
            }

            return false;
        }

        /// <summary>
        /// Enum order decides: only values strictly between the two markers need an unlock screen,
        /// and the markers themselves never do.
        /// </summary>
        public static bool FeatureRequiresUnlockScreen(GameFeature gameFeature)
        {
            return gameFeature > GameFeature.WithUnlockScreen && gameFeature < GameFeature.WithoutUnlockScreen;
        }
    }
}
