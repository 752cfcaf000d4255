/*
 * Requests the player's global tournament state, with a flag asking to be placed and an optional
 * qualification score, and maps the reply onto BackendResponse. The reply holds the player's
 * country, image and score, current and highest league, tournament end flags, a reward table per
 * league, results and opponents keyed by string. ParseResponse also turns the server's remaining
 * seconds into an absolute end time based on the moment the response was received.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Backend.Calls.GlobalTournament {
    public class GlobalTournamentSetupCall : BackendCall {
        [JsonProperty("place_me")]
        private bool _placeMe;

        /// <summary>
        /// Left out of the request body when null, because NullValueHandling.Ignore skips null
        /// values while serializing.
        /// </summary>
        [JsonProperty("qualification_score", NullValueHandling = NullValueHandling.Ignore)]
        private int? _qualificationScore;

        public GlobalTournamentSetupCall(bool placeMe, int? qualificationScore = null) {
            _placeMe = placeMe;
            _qualificationScore = qualificationScore;
        }

        public override string BasePath {
            get {
                return "/gt/setup";
            }
        }

        public override bool Mergable {
            get {
                return false;
            }
        }

        /// <summary>
        /// Throws on error responses. Otherwise it reads the JSON root, then fills
        /// EndOfTournamentDateTime through DateTimeUtils.FromRemainingSeconds from the receive
        /// timestamp in seconds since 1970 and RemainingSeconds. The end time is therefore anchored
        /// to when the response arrived, not to when it is parsed.
        /// </summary>
        public BackendResponse ParseResponse() {
            if (IsError) {
                throw new Exception("Response can't be parsed if errors are present");
            }

            var result = Response.JsonObject.ToObject<BackendResponse>();
            result.EndOfTournamentDateTime = DateTimeUtils.FromRemainingSeconds(Response.TimestampReceivedSecondsSince1970, result.RemainingSeconds);

            return result;
        }

        public class BackendResponse {
            [JsonProperty("country")]
            public string Country;

            [JsonProperty("profile_image")]
            public ProfileImage ProfileImage;

            [JsonProperty("score")]
            public int Score;

            [JsonProperty("league_id")]
            public string CurrentLeagueId;

            [JsonProperty("league")]
            public GlobalTournamentLeague? League;

            [JsonProperty("highest_league")]
            public GlobalTournamentLeague? HighestLeague;

            [JsonProperty("tournament_ended")]
            public bool TournamentEnded;

            [JsonProperty("expired")]
            public bool TournamentExpired;

            [JsonProperty("seconds_to_gt_end")]
            public int RemainingSeconds;

			/// <summary>
			/// Per league, a list of reward lists; each inner list holds Reward entries, each made
			/// of a type and an amount.
			/// </summary>
			[JsonProperty("reward_config")]
			public Dictionary<GlobalTournamentLeague, List<List<BackendResponse.Reward>>> RewardsConfig;

            [JsonProperty("tournament_results")]
            public GlobalTournamentResults TournamentResults;

            public class Reward {
                [JsonProperty("type")]
                public GlobalTournamentReward? Type;

                [JsonProperty("amount")]
                public int Amount;
            }
            
			
			
            /// <summary>
            /// Not read from JSON. It holds a value only after ParseResponse sets it, and stays
            /// default(DateTime) on a BackendResponse built any other way.
            /// </summary>
            [JsonIgnore]
            public DateTime EndOfTournamentDateTime;

            /// <summary>
            /// Starts as an empty dictionary, so a reply without an "opponents" key still gives an
            /// empty map rather than null.
            /// </summary>
            [JsonProperty("opponents")]
			public Dictionary<string, Opponent> Opponents = new Dictionary<string, Opponent>();

			public class Opponent : GlobalTournamentPlayerModel.BackendPlayerModel {
				[JsonProperty("fbuserid")]
				public string FacebookUserId;
			}
        }
    }
}
