/*
 * Fetches the event list from /events. The call is marked mergable, though it overrides no Merge.
 * Its reply is the events array, turned into a list of EventResponse entries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.RegularEvents.Enum;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public class EventsCall : BackendCall
    {
        public override string BasePath
        {
            get { return "/events"; }
        }

        public override bool Mergable
        {
            get { return true; }
        }

        public List<EventResponse> ParseResponse()
        {
            if (IsError)
            {
                throw new Exception("Response can't be parsed if errors are present");
            }
            // Reads only the events key; a body without that key throws here, because ToObject is
            // then called on null.
            return Response.JsonObject["events"].ToObject<List<EventResponse>>();
        }

        /// <summary>
        /// Maps each reward name to its amount, and flags whether the reward was already claimed.
        /// </summary>
        public class EventRewardsResponse
        {
            [JsonProperty("rewards")]
            public Dictionary<string,int> Rewards;

            [JsonProperty("claimed")]
            public bool Claimed;
        }

        public class EventResponse
        {
			[JsonProperty("id")]
			public string Id;

			[JsonProperty("starts_at")]
			public DateTime StartsAt;

			[JsonProperty("ends_at")]
			public DateTime EndsAt;

			[JsonProperty("type")]
			public RegularEventType Type;

			[JsonProperty("client")]
			public string Client;

			[JsonProperty("min_level")]
			public int MinLevel;

            [JsonProperty("ios_min_version")]
            public string iOSMinVersion;

			[JsonProperty("tutorial")]
			public EventRewardsResponse Tutorial;
        }
    }
}
