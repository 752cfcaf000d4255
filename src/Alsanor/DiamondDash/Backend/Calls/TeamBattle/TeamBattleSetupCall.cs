/*
 * Fetches the team battle setup and parses it into a BackendResponse that extends the end-of-round
 * response with two flags: an end-of-tournament flag read from the reward key and a played-today
 * flag. EndOfTournamentDateTime is computed from the receive timestamp and remaining_time, the
 * same way the end-of-round call does it.
 */
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Backend.Calls.TeamBattle {
    public class TeamBattleSetupCall : BackendCall {
        public class BackendResponse : TeamBattleEndOfRoundCall.BackendResponse {
            [Newtonsoft.Json.JsonProperty("reward")]
            public bool IsEndOfTournament;
            
            [Newtonsoft.Json.JsonProperty("played_today")]
            public bool PlayedToday;

        }

        public override string BasePath {
            get { return "/tb/setup"; }
        }

        public override bool Mergable {
            get { return false; }
        }

        public BackendResponse ParseResponse() {
            if (IsError) {
                throw new System.Exception("Response can't be parsed if errors are present");
            }

            var response = Response.JsonObject.ToObject<BackendResponse>();
            response.EndOfTournamentDateTime =
                DateTimeUtils.FromRemainingSeconds(Response.TimestampReceivedSecondsSince1970, response.RemainingTime);
            return response;
        }
    }
}
