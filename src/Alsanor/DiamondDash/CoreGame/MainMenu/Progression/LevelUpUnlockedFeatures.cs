/*
 * A ScriptableObject asset, created from the DD asset menu, that maps each game feature to a
 * sprite and to title and description keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Progression
{
    [CreateAssetMenu(menuName = "DD/LevelUpUnlockedFeatures")]
    public class LevelUpUnlockedFeatures : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public GameFeature Feature;
            public Sprite Sprite;
            public string TitleKey;
            public string DescriptionKey;
        }

        public List<Entry> Entries;

        public Entry GetEntry(GameFeature gameFeature)
        {
            // List.Find returns the first matching entry, so later duplicates are ignored, and it
            // returns null when no entry matches.
            return Entries.Find(e => e.Feature == gameFeature);
        }
    }
}
