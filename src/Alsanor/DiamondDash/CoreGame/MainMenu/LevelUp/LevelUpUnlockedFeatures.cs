/*
 * Asset that maps each game feature to the sprite and the localisation keys used by the level-up
 * unlock layout; it is created from the "DD/LevelUpUnlockedFeatures" asset menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.LevelUp {
    [CreateAssetMenu(menuName = "DD/LevelUpUnlockedFeatures")]
    public class LevelUpUnlockedFeatures : ScriptableObject {
        [Serializable]
        public class Entry {
            public GameFeature Feature;
            public Sprite Sprite;
            public string TitleKey;
            public string DescriptionKey;
        }

        public List<Entry> Entries;

        public Entry GetEntry(GameFeature gameFeature) {
            // Returns the first entry for the feature, so later duplicates are ignored; returns
            // null when none matches.
            return Entries.Find((e) => e.Feature == gameFeature);
        }
    }
}
