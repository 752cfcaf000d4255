/*
 * Asset that maps each league to its localized name key and to its badge, large and small images.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Localization;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    [CreateAssetMenu(menuName  = "DD/Create GT league data mappings")]
    public class GlobalTournamentLeagueDataMappings : ScriptableObject
    {
        public List<LeagueDataMapping> LeagueDataMappings;

        /// <summary>
        /// Returns the first mapping for the league, or null when none matches; a null league never
        /// equals a stored league, so it also yields null.
        /// </summary>
        public LeagueDataMapping GetLeagueDataMapping(GlobalTournamentLeague? league)
        {
            return LeagueDataMappings.Find(mapping => mapping.League == league);
        }

        [System.Serializable]
        public class LeagueDataMapping
        {
            public GlobalTournamentLeague League;
            public string LeagueNameLocalizationKey;
            public Sprite BadgeImage;
            public Sprite LeagueImage;
            public Sprite LeagueImageSmall;

            /// <summary>
            /// Resolves the name key through the localization formatter.
            /// </summary>
            public string GetLeagueName()
            {
                return L.Format(LeagueNameLocalizationKey);
            }
        }
    }
}
