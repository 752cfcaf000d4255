/*
 * Previous-tournament outcome returned by the backend.
 */
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class GlobalTournamentResults
    {
        [JsonProperty("previous_league_id")]
        public string PreviousLeagueId;

        [JsonProperty("previous_league")]
        public GlobalTournamentLeague PreviousLeague;

        /// <summary>
        /// Null is written explicitly when serializing; the model treats a null ranking as having
        /// no results to show.
        /// </summary>
        [JsonProperty("previous_ranking", NullValueHandling = NullValueHandling.Include)]
        public int? PreviousRanking;
    }
}
