/*
 * Extends the shared wheel inventory with the wooden wheel's video-ad limit and timers.
 * CanWatchVideo gates the video spin on the daily count and the cooldown. GetNextRunningOutTimer
 * finds the soonest future moment a free or video spin becomes available, along with a text for
 * it. Every check compares against DateTime.UtcNow, so stored times are read as UTC.
 */
using System;
using Alsanor.DiamondDash.Foundation;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    [JsonObject(MemberSerialization.Fields)]
    public class SpinningWheelWoodInventory : SpinningWheelInventory, ISpinningWheelWoodInventory
    {
        public int VideosWatchedToday;
        /// <summary>
        /// A null value skips the free spin candidate entirely. The DateTime.MinValue defaults put
        /// every timer in the past, so nothing starts on cooldown.
        /// </summary>
        public DateTime? NextFreeSpinTime = DateTime.MinValue;
        public DateTime NextVideoSpinTime = DateTime.MinValue;
        public DateTime NextVideosWatchedResetTime = DateTime.MinValue;

        public int GetVideosWatchedToday()
        {
            return VideosWatchedToday;
        }

        public DateTime? GetNextFreeSpinTime()
        {
            return NextFreeSpinTime;
        }

        public DateTime GetNextVideoSpinTime()
        {
            return NextVideoSpinTime;
        }

        public DateTime GetNextVideosWatchedResetTime()
        {
            return NextVideosWatchedResetTime;
        } 
        
        /// <summary>
        /// Takes up to two candidates: the free spin time if it is in the future, then a video
        /// time. nextEndTime stays DateTime.MinValue until a candidate is taken, so "nextEndTime
        /// &lt;= UtcNow" means nothing is chosen yet, and the earliest future candidate wins.
        /// Returns MinValue with an empty description when nothing is pending.
        /// </summary>
        public DateTime GetNextRunningOutTimer(out string timerDescription)
        {
            var nextEndTime = DateTime.MinValue;
            timerDescription = string.Empty;

            // Check free spin progress
            if (GetNextFreeSpinTime().HasValue)
            {
                if (GetNextFreeSpinTime() > DateTime.UtcNow &&
                    (
                        nextEndTime <= DateTime.UtcNow ||
                        GetNextFreeSpinTime() < nextEndTime)
                    )
                {
                    nextEndTime = GetNextFreeSpinTime().Value;
                    timerDescription = L.Format("free_spin_in");
                }
            }
            
            // If we have more spins left to watch today, look if the videos are on cooldown or not 
            if (GetVideosWatchedToday() < DdConfiguration.Menu.SpinningWheel.MaxAdsPerDay &&
                GetNextVideoSpinTime() > DateTime.UtcNow)
            {
                // Below the daily limit, a future video cooldown is a candidate and replaces the
                // free spin only if it is earlier.
                if (
                    nextEndTime <= DateTime.UtcNow ||
                    GetNextVideoSpinTime() < nextEndTime)
                {
                    nextEndTime = GetNextVideoSpinTime();
                    timerDescription = L.Format("video_spin_in");
                }
            }
            // Otherwise, check when reset time is (if the user reached the limit), and if the timer is either min or more after the watch time timer
            else if (GetVideosWatchedToday() >= DdConfiguration.Menu.SpinningWheel.MaxAdsPerDay)
            {
                // At or over the daily limit, the candidate is the later of the reset time and the
                // cooldown when both are in the future, the reset time when only it is, and none
                // otherwise. Example: a reset in 2 h and a cooldown in 3 h give 3 h, but a free
                // spin due in 1 h still wins because it was taken first and is earlier.
                var nextNewVideoSpinTime = DateTime.MinValue;

                if (GetNextVideosWatchedResetTime() > DateTime.UtcNow &&
                    GetNextVideoSpinTime() > DateTime.UtcNow)
                {
                    nextNewVideoSpinTime = GetNextVideosWatchedResetTime();
                    if (nextNewVideoSpinTime < GetNextVideoSpinTime())
                    {
                        nextNewVideoSpinTime = GetNextVideoSpinTime();
                    }
                }
                else if (GetNextVideosWatchedResetTime() > DateTime.UtcNow)
                {
                    nextNewVideoSpinTime = GetNextVideosWatchedResetTime();
                }
                
                if (nextNewVideoSpinTime > DateTime.UtcNow && (
                    nextEndTime <= DateTime.UtcNow ||
                    nextNewVideoSpinTime < nextEndTime ))
                {
                    nextEndTime = nextNewVideoSpinTime;
                    timerDescription = L.Format("video_spin_in");
                }
            }

            return nextEndTime;
        }

        /// <summary>
        /// True only below MaxAdsPerDay and with the cooldown elapsed; a cooldown equal to now
        /// already counts as elapsed.
        /// </summary>
        public bool CanWatchVideo()
        {
            return GetVideosWatchedToday() < DdConfiguration.Menu.SpinningWheel.MaxAdsPerDay &&
                   GetNextVideoSpinTime() <= DateTime.UtcNow;
        }

        /// <summary>
        /// Writes every field on one line, the inherited ticket and jackpot fields included.
        /// </summary>
        public override string ToString()
        {
            return $"VideosWatchedToday {VideosWatchedToday} | " +
                   $"SpinTickets {SpinTickets} | " +
                   $"NextFreeSpinTime {NextFreeSpinTime} | " +
                   $"NextVideoSpinTime {NextVideoSpinTime} | " +
                   $"NextVideosWatchedResetTime {NextVideosWatchedResetTime} | " +
                   $"JackpotBarCounter {JackpotBarCounter} | " +
                   $"JackpotsWonCounter {JackpotsWonCounter}";
        }
    }
}
