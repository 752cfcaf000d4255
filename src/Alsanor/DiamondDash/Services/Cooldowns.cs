/*
 * Enforces a cooldown per category. Trigger stamps the current UTC time for a Type and saves it
 * under PlayerPrefsKey. GetRemainingSeconds and CanTrigger compare the elapsed time with a fixed
 * duration for that type. Only the trigger dates are marked for JSON, and the constructor rebuilds
 * the durations every time. Initialize passes the same key to LoadInto.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services
{
    public class Cooldowns : CommonSerializer<Cooldowns>
    {
        public enum Type
        {
            IngameVideoAds,
            Interstitials,
            Mfs,
            Sale,
            SpinningWheel,
            LevelOffer
        }

        /// <summary>
        /// UTC time of the last Trigger for each type; a type with no entry has never been
        /// triggered.
        /// </summary>
        [JsonProperty]
        private readonly Dictionary<Type, DateTime> _lastTriggerDates;
        /// <summary>
        /// Cooldown length in seconds per type. Every enum member has an entry, so the lookup in
        /// GetRemainingSeconds always finds one.
        /// </summary>
        private readonly Dictionary<Type, int> _typeSecondsConfiguration;

        private const string PlayerPrefsKey = "CooldownsData";
        /// <summary>
        /// Durations are in seconds: Hours is 3600 and Days is 86400.
        /// </summary>
        private const int Hours = 60 * 60;
        private const int Days = 24 * Hours;

        public Cooldowns()
        {
            _lastTriggerDates = new Dictionary<Type, DateTime>();
            _typeSecondsConfiguration = new Dictionary<Type, int>
            {
                {Type.IngameVideoAds, 2 * Hours},
                {Type.Interstitials, Hours},
                {Type.Mfs, Hours},
                {Type.Sale, Days},
                {Type.SpinningWheel, Days},
                {Type.LevelOffer, Hours},
            };
        }
        
        public void Initialize()
        {
            LoadInto(PlayerPrefsKey);
        }

        public void Trigger(Type type)
        {
            _lastTriggerDates[type] = DateTime.UtcNow;
            Save(PlayerPrefsKey);
        }

        public int? GetRemainingSeconds(Type type)
        {
            if (!_lastTriggerDates.ContainsKey(type))
            {
                return null;
            }

            // The cast drops the fraction, so 59.9 elapsed seconds count as 59.
            int elapsedSeconds = (int) (DateTime.UtcNow - _lastTriggerDates[type]).TotalSeconds;
            int cooldownSeconds = _typeSecondsConfiguration[type];
            // Goes negative once the cooldown has passed: an Hours cooldown with 4000 seconds
            // elapsed gives -400.
            int secondsLeft = cooldownSeconds - elapsedSeconds;

            return secondsLeft;
        }

        public bool CanTrigger(Type type)
        {
            int? secondsLeft = GetRemainingSeconds(type);
            // Null means the type was never triggered. A remainder of exactly zero still blocks,
            // so triggering needs a negative remainder.
            bool canTrigger = secondsLeft == null || secondsLeft < 0;

            return canTrigger;
        }
    }
}
