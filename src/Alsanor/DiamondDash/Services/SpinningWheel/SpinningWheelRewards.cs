/*
 * Holds the wheel's rewards and a private per-rarity probability table, both filled from JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Services.SpinningWheel
{
    public class SpinningWheelRewards
    {
        [JsonProperty("rewards")]
        public List<SpinningWheelReward> WheelRewards;

        [JsonProperty("probabilities")]
        Dictionary<SpinningWheelRewardRarity, float> Propabilities;

        public SpinningWheelRewards() { }

        /// <summary>
        /// Uses the dictionary indexer, so a rarity absent from the table throws
        /// KeyNotFoundException rather than returning 0.
        /// </summary>
        public float GetProbabilityForRarity(SpinningWheelRewardRarity rewardRarity)
        {
            return this.Propabilities[rewardRarity];
        }
    }
}
