/*
 * Tournament player record combining the Facebook data from the Player base with backend data and
 * a computed rank.
 */
using Newtonsoft.Json;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class GlobalTournamentPlayerModel : Player
    {
        public BackendPlayerModel BackendUserData;
        /// <summary>
        /// 1-based position written by the model's sorted player list; it is not part of the
        /// backend data.
        /// </summary>
        public int Rank;

        /// <summary>
        /// The JSON property names match the backend's snake_case fields.
        /// </summary>
        public class BackendPlayerModel
        {
            [JsonProperty("country")]
            public string Country;

            [JsonProperty("profile_image")]
            public ProfileImage ProfileImage;

            [JsonProperty("current_league")]
            public string CurrentLeagueId;

            [JsonProperty("highest_league")]
            public GlobalTournamentLeague? HighestLeague;

            [JsonProperty("league")]
            public GlobalTournamentLeague? League;

            [JsonProperty("score")]
            public int Score;
        }
    }
}
