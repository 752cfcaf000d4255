/*
 * Represents one timed event with a type, a level gate, a time window and a tutorial reward whose
 * Claimed flag can change locally. It is built either from a backend event response or from
 * explicit values, and serialized through its JSON properties.
 */
namespace Alsanor.DiamondDash.RegularEvents
{
    using System;
    using System.Collections.Generic;
    using Backend.Calls;
    using Enum;
    using MainPlayer;
    using Newtonsoft.Json;

    public class RegularEventModel
    {
        [JsonProperty]
        public RegularEventType EventType { get; private set; }

        [JsonProperty]
        public string Id { get; private set; }

        [JsonProperty]
        public DateTime StartAtUtc { get; private set; }

        [JsonProperty]
        public DateTime EndsAtUtc { get; private set; }

        [JsonProperty]
        public int MinLevel { get; private set; }

        [JsonProperty]
        public TutorialRewards Reward { get; private set; }

        public TimeSpan TimeLeft {
            // Goes negative once the event has ended; it is not clamped.
            get { return EndsAtUtc - DateTime.UtcNow; }
        }

        public RegularEventModel()
        {
        }

        public RegularEventModel(EventsCall.EventResponse responseItem)
        {
            Id = responseItem.Id;
            MinLevel = responseItem.MinLevel;
            EventType = responseItem.Type;
            StartAtUtc = responseItem.StartsAt.ToUniversalTime();
            EndsAtUtc = responseItem.EndsAt.ToUniversalTime();
            Reward = new TutorialRewards();
            // Rewards stays null when the response has none.
            Reward.Claimed = responseItem.Tutorial.Claimed;

            if (responseItem.Tutorial.Rewards != null)
            {
                Reward.Rewards = responseItem.Tutorial.Rewards;
            }
        }

        public RegularEventModel(RegularEventType eventType, string id, DateTime startAtUtc, DateTime endsAtUtc, int minLevel, TutorialRewards reward)
        {
            EventType = eventType;
            Id = id;
            StartAtUtc = startAtUtc;
            EndsAtUtc = endsAtUtc;
            MinLevel = minLevel;
            Reward = reward;
        }

        public bool IsActive(IMainPlayer mainPlayer)
        {
            var currentDateTime = DateTime.UtcNow;
            // Both ends of the window and the level bound are inclusive, so a player exactly at
            // MinLevel at EndsAtUtc still counts as active.
            bool isInTimeRange = StartAtUtc <= currentDateTime && currentDateTime <= EndsAtUtc;
            bool hasMinLevel = mainPlayer.Level >= MinLevel;
            return isInTimeRange && hasMinLevel;
        }

        public override string ToString()
        {
            return Id;
        }

        /// <summary>
        /// The fields are public and mutable; RegularEventsModel sets Claimed when a reward is
        /// claimed locally.
        /// </summary>
        public class TutorialRewards
        {
            [JsonProperty]
            public Dictionary<string, int> Rewards;

            [JsonProperty]
            public bool Claimed;
        }
    }
}
