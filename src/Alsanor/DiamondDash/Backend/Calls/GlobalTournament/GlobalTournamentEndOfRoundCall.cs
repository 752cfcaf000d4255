/*
 * Ends a tournament round on the /gt/eor path. The shared end-of-round base builds the request
 * from statistics, level and average score. Xp and score are read from the "gamestate" object of
 * the reply.
 */
using Newtonsoft.Json;
using System;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;

namespace Alsanor.DiamondDash.Backend.Calls.GlobalTournament {
	public class GlobalTournamentEndOfRoundCall : BaseEndOfRoundCall<GlobalTournamentEndOfRoundCall.EndOfRoundResponse> {

		/// <summary>
		/// A private parameterless constructor marked for Newtonsoft.Json, so deserialization can
		/// create the call without statistics.
		/// </summary>
		[JsonConstructor]
		private GlobalTournamentEndOfRoundCall() {}

		public GlobalTournamentEndOfRoundCall(IngameStatisticsModel statisticsModel, int level, int averageScore) 
			: base(statisticsModel, level, averageScore) {}

		public override string BasePath { get { return "/gt/eor"; } }

		public override EndOfRoundResponse ParseResponse() {
			if (IsError) {
				throw new Exception("Response can't be parsed if errors are present");
			}

			return Response.JsonObject["gamestate"].ToObject<EndOfRoundResponse>();
		}

        /// <summary>
        /// Runs the base merge first, then raises the merged GtScore only when this round scored
        /// higher. With 1200 against a stored 900 it becomes 1200; with 800 it stays 900.
        /// </summary>
        public override void Merge(MergeCall mergeCall) {
            base.Merge(mergeCall);

            if (StatisticsModel.ScoreWithLevelBonus > mergeCall.GtScore) {
                mergeCall.GtScore = StatisticsModel.ScoreWithLevelBonus;
            }
        }
		
		public class EndOfRoundResponse {

			[JsonProperty("xp")]
			public long Xp;

			[JsonProperty("score")]
			public int Score;
		}
	}
}
