/*
 * Counts rewarded video views per reward type and gives each type a reset time of the next local
 * midnight, persisted through the shared serializer. IsLimitReached clears a type's count once its
 * reset time has passed; UpdateWatchCount records a view and moves the reset time forward.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.VideoAds
{
    public class DailyLimits : CommonSerializer<DailyLimits>
    {
        [JsonProperty]
        public Dictionary<RewardType, int> WatchCount { get; private set; }

        [JsonProperty]
        public Dictionary<RewardType, DateTime> ResetTimes { get; private set; }

        public int ViewCap { get { return 16; } }

        /// <summary>
        /// Sums all stored counts, including types whose reset time has passed but whose count
        /// IsLimitReached has not yet cleared.
        /// </summary>
        public int Views
        {
            get
            {
                var usedCap = 0;
                foreach (var watchedCountEntry in WatchCount)
                {
                    usedCap += watchedCountEntry.Value;
                }
                return usedCap;
            }
        }

        public DailyLimits()
        {
            WatchCount = new Dictionary<RewardType, int>();
            ResetTimes = new Dictionary<RewardType, DateTime>();
        }

        public bool IsLimitReached(RewardType type)
        {
            if (ResetTimes.ContainsKey(type) && ResetTimes[type] <= DateTime.Now)
            {
                WatchCount[type] = 0;
            }

            // Each type is capped at 8 views, separately from ViewCap. Example: after 8
            // UpdateWatchCount calls for one type today, this returns true for that type until
            // midnight.
            return WatchCount.ContainsKey(type) &&
                   WatchCount[type] >= 8;
        }

        public void UpdateWatchCount(RewardType type)
        {
            if (!WatchCount.ContainsKey(type))
                WatchCount[type] = 0;

            WatchCount[type]++;

            ResetTimes[type] = DateTime.Today.AddDays(1);
        }
    }
}
