/*
 * Builds the weekly tournament scores request and reads its answer. The call sends the IDs of
 * friends who are playing and the total friend count as JSON fields, and targets
 * "/game/tournament_scores". Once the backend has answered, ParseResponse turns the response JSON
 * into a WtResponseData holding one score entry per friend and the tournament results. Each
 * BackendPlayerData records the UTC time it was created. Its life-cap properties subtract the time
 * since then from the server countdowns on every read.
 */
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.MainPlayer;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls.WeeklyTournament
{
    public class WeeklyTournamentScoresCall : BackendCall
    {
        /// <summary>
        /// Serialized under the JSON names in the attributes; Newtonsoft includes private fields
        /// that carry JsonProperty.
        /// </summary>
        [JsonProperty("user_friends_playing")]
        List<string> _facebookPlayingFriendIds;

        [JsonProperty("user_total_friends")]
        private int _totalFacebookFriendsCount;

        /// <summary>
        /// Stores the caller's list reference without copying it, so later changes to that list
        /// show up in this call.
        /// </summary>
        public WeeklyTournamentScoresCall(List<string> facebookPlayingFriendIds, int totalFacebookFriendsCount)
        {
            _facebookPlayingFriendIds = facebookPlayingFriendIds;
            _totalFacebookFriendsCount = totalFacebookFriendsCount;
        }

        public override string BasePath
        {
            get { return "/game/tournament_scores"; }
        }

        public override bool Mergable
        {
            get { return false; }
        }

        /// <summary>
        /// Throws instead of parsing when IsError is set, so callers must check IsError first. On
        /// success the whole response object is converted, and JSON keys missing from the response
        /// leave their fields at null or zero.
        /// </summary>
        public WtResponseData ParseResponse()
        {
            if (IsError)
                throw new Exception("Response can't be parsed if errors are present");

            return Response.JsonObject.ToObject<WtResponseData>();
        }

        public class WtResponseData
        {
            [JsonProperty("friends_scores")]
            public List<BackendPlayerData> FriendScores;

            [JsonProperty("tournament_results")]
            public List<Result> TournamentResults;

            public class BackendPlayerData
            {
                [JsonProperty("user_id")]
                public string FacebookId;

                [JsonProperty("week_highscore")]
                public int WeekHighscore;

                [JsonProperty("all_time_highscore")]
                public int AllTimeHighscore;

                [JsonProperty("current_level")]
                public int Level;

                [JsonProperty("awards")]
                public List<UserAwards.BackendAwardEntry> Awards;

                /// <summary>
                /// Set when the instance is built. For parsed entries that is the moment ToObject
                /// creates them, so it marks when the server TTLs arrived.
                /// </summary>
                readonly DateTime _lastBackendRefreshTime = DateTime.UtcNow;

                [JsonProperty("send_life_ttl")]
                int _sendLifeCapRemainingSeconds;

                [JsonProperty("ask_life_ttl")]
                int _askLifeCapRemainingSeconds;

                /// <summary>
                /// Seconds until another life can be sent.
                /// It's important to always calculate a time sensitive variable when it's accessed
                /// </summary>
                [JsonIgnore]
                public int SendLifeCapRemainingSeconds
                {
                    get
                    {
                        // Example: a send_life_ttl of 300 read 120.7 seconds later gives 300 - 120
                        // = 180, because the cast truncates. After 300 seconds the result drops
                        // below zero instead of stopping at zero.
                        return _sendLifeCapRemainingSeconds - (int)(DateTime.UtcNow - _lastBackendRefreshTime).TotalSeconds;
                    }
                }

                /// <summary>
                /// Seconds until another life can be ask.
                /// It's important to always calculate a time sensitive variable when it's accessed
                /// </summary>
                [JsonIgnore]
                public int AskLifeCapRemainingSeconds
                {
                    get
                    {
                        return _askLifeCapRemainingSeconds - (int)(DateTime.UtcNow - _lastBackendRefreshTime).TotalSeconds;
                    }
                }

                /// <summary>
                /// Builds an entry from local player state. Both life TTL fields stay 0, so both
                /// cap properties read 0 at first and negative afterwards.
                /// </summary>
                public static BackendPlayerData CreateFromMainPlayer(IMainPlayer mainPlayer, string facebookId)
                {
                    return new BackendPlayerData
                    {
                        FacebookId = facebookId,
                        AllTimeHighscore = mainPlayer.AllTimeHighscore,
                        Level = mainPlayer.Level,
                        WeekHighscore = mainPlayer.WeekHighscore,
                        Awards = UserAwards.ToBackendAwardList(mainPlayer.UserWeeklyAwards)
                    };
                }

                /// <summary>
                /// Wraps the Awards list in a new UserAwards on every call.
                /// </summary>
                public UserAwards GetAwards()
                {
                    return new UserAwards(Awards);
                }
            }

            public class Result
            {
                [JsonProperty("user_id")]
                public string FacebookUserId;

                [JsonProperty("week_highscore")]
                public int WeekHighscore;

                [JsonProperty("awards")]
                public List<UserAwards.BackendAwardEntry> Awards;
            }
        }

    }
}
