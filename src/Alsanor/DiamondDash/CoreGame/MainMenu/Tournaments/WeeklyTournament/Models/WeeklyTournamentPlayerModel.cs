/*
 * Weekly tournament player data that pairs the Facebook user data held by the Player base with
 * backend data. BackendPlayerData and Rank are serialized through their JsonProperty attributes,
 * and ToString returns the backend Facebook id.
 */
using Newtonsoft.Json;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models
{
    public class WeeklyTournamentPlayerModel : Player
    {
        [JsonProperty]
        public WeeklyTournamentScoresCall.WtResponseData.BackendPlayerData BackendPlayerData;

        [JsonProperty]
        public int Rank { get; set; }

        public WeeklyTournamentPlayerModel(
            FacebookUserData facebookUserData,
            WeeklyTournamentScoresCall.WtResponseData.BackendPlayerData backendPlayerData
            )
        {
            FacebookUserData = facebookUserData;
            BackendPlayerData = backendPlayerData;
        }

        /// <summary>
        /// Dereferences BackendPlayerData, so backend data must be set.
        /// </summary>
        public override string ToString()
        {
            return BackendPlayerData.FacebookId;
        }
    }
}
