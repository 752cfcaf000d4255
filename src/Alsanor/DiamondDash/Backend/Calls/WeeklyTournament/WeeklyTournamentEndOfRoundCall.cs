/*
 * Reports a weekly tournament round result through the shared end-of-round request and reads the
 * reply's gamestate object into EndOfRoundResponse, with level, xp and high scores. When merged
 * into a MergeCall, it runs the base merge and then keeps the higher of the stored WeeklyScore and
 * this round's ScoreWithLevelBonus.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;

namespace Alsanor.DiamondDash.Backend.Calls.WeeklyTournament {
    public class WeeklyTournamentEndOfRoundCall : BaseEndOfRoundCall<WeeklyTournamentEndOfRoundCall.EndOfRoundResponse> {
        [Newtonsoft.Json.JsonConstructor]
        private WeeklyTournamentEndOfRoundCall() { }

        public WeeklyTournamentEndOfRoundCall(IngameStatisticsModel statisticsModel, int level, int averageScore) : base(statisticsModel, level, averageScore) { }

        public override string BasePath {
            get { return "/game/eor"; }
        }

        public override EndOfRoundResponse ParseResponse() {
            if (IsError) {
                throw new System.Exception("Response can't be parsed if errors are present");
            }
            
            // Only the nested gamestate object is converted. The reply must contain it, because a
            // missing key yields a null token and calling ToObject on it would throw.
            return Response.JsonObject["gamestate"].ToObject<EndOfRoundResponse>();
        }

        public override void Merge(MergeCall mergeCall) {
            base.Merge(mergeCall);
            // For example, a stored 8000 and a round of 9500 gives 9500, while a round of 7000
            // leaves 8000. Equal scores leave the stored value unchanged.
            if(StatisticsModel.ScoreWithLevelBonus > mergeCall.WeeklyScore)
                mergeCall.WeeklyScore = StatisticsModel.ScoreWithLevelBonus;
        }

        public class EndOfRoundResponse {
            [Newtonsoft.Json.JsonProperty("level")]
            public int Level;

            [Newtonsoft.Json.JsonProperty("xp")]
            public long Xp;
            
            [Newtonsoft.Json.JsonProperty("week_highscore")]
            public int WeekHighscore;

            [Newtonsoft.Json.JsonProperty("calendar_week")]
            public int CalendarWeek;

            [Newtonsoft.Json.JsonProperty("all_time_highscore")]
            public int AllTimeHighscore;
        }
    }
}
