/*
 * Overwrites the local player with the state the backend sent. Execute first builds a second
 * player object from the stored JSON via MainPlayer.FromBackendJson. It then logs any value the
 * overwrite will lower, and only then copies experience, level, gold, coins, lives, awards, the
 * next-life time, highscores, average score, games count and five boost kinds into the live
 * player. The backend values win even when they are lower, and the next-life time is the only
 * value adjusted on the way in.
 */
using Newtonsoft.Json.Linq;
namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    using System;
    using Alsanor.DiamondDash.CoreGame.Models;
    using Alsanor.DiamondDash.Foundation;
    using Alsanor.DiamondDash.Utils;
    using D = Alsanor.DiamondDash.Utils.WooDebug;

    public class MergeFromBackendTransaction : MainPlayerModelTransaction
    {
        /// <summary>
        /// Passed unchanged to MainPlayer.FromBackendJson together with the three JSON objects.
        /// </summary>
        private readonly long _timestampReceived;
        private readonly JObject _userData;
        private readonly JObject _boostsData;
        private readonly JObject _unlimitedResourcesData;

        public MergeFromBackendTransaction(long timestampReceived, JObject userData,
                                           JObject boostsData, JObject unlimitedResourcesData)
        {
            _userData = userData;
            _boostsData = boostsData;
            _unlimitedResourcesData = unlimitedResourcesData;
            _timestampReceived = timestampReceived;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            var backendVersion = MainPlayer.FromBackendJson(_timestampReceived, _userData,
                                                            _boostsData, _unlimitedResourcesData);
            // Must run before the copies below; once the values are overwritten, local and backend
            // would match and no downgrade could be seen.
            TrackDifferences(mainPlayer, backendVersion);
            mainPlayer.SetExperience(backendVersion.Experience);
            mainPlayer.SetLevel(backendVersion.Level);
            // The backend amount replaces the local one. For example, local gold 120 and backend
            // gold 100 leaves 100.
            mainPlayer.GoldData.CopyFrom(backendVersion.Gold);
            mainPlayer.CoinsData.CopyFrom(backendVersion.Coins);
            mainPlayer.LivesData.CopyFrom(backendVersion.Lives);
            mainPlayer.SetAwards(backendVersion.UserWeeklyAwards);
            // Takes the backend time, not the local one, adjusted by the margin rule in
            // MergeDateTimeOfNewLife.
            MergeDateTimeOfNewLife(backendVersion, mainPlayer);
            mainPlayer.SetAllTimeHighscore(backendVersion.AllTimeHighscore);
            mainPlayer.SetWeekHighscore(backendVersion.WeekHighscore);
            mainPlayer.SetAverageScore(backendVersion.AverageScore);
            mainPlayer.GamesCount = backendVersion.GamesCount;
            mainPlayer.BoostsData[BoostType.BaseType.MysticBomb]
                .CopyFrom(backendVersion.BoostsData[BoostType.BaseType.MysticBomb]);
            mainPlayer.BoostsData[BoostType.BaseType.TimeBonus]
                .CopyFrom(backendVersion.BoostsData[BoostType.BaseType.TimeBonus]);
            mainPlayer.BoostsData[BoostType.BaseType.ColorSplash]
                .CopyFrom(backendVersion.BoostsData[BoostType.BaseType.ColorSplash]);
            mainPlayer.BoostsData[BoostType.BaseType.BlackHole]
                .CopyFrom(backendVersion.BoostsData[BoostType.BaseType.BlackHole]);
            mainPlayer.BoostsData[BoostType.BaseType.SuperCube]
                .CopyFrom(backendVersion.BoostsData[BoostType.BaseType.SuperCube]);
        }

        /// <summary>
        /// Only logs and changes no state. Lowered lives, gold, coins and level are reported, and
        /// equal or higher backend values log nothing. For example, local coins 80 and backend
        /// coins 60 logs both numbers plus a "Downgrade Coins" warning.
        /// </summary>
        private void TrackDifferences(MainPlayer mainPlayer, MainPlayer backendVersion)
        {
            // A null player on either side ends the check silently instead of throwing.
            if (mainPlayer == null || backendVersion == null)
            {
                return;
            }

            if (mainPlayer.Lives.Amount > backendVersion.Lives.Amount)
            {
                D.Log("[MainPlayer] Lives: " + mainPlayer.Lives.Amount + " Backend: " + backendVersion.Lives.Amount);
                D.LogWarning("Downgrade Lives");
            }

            if (mainPlayer.Gold.Amount > backendVersion.Gold.Amount)
            {
                D.Log("[MainPlayer] Gold: " + mainPlayer.Gold.Amount + " Backend: " + backendVersion.Gold.Amount);
                D.LogWarning("Downgrade Gold");
            }

            if (mainPlayer.Coins.Amount > backendVersion.Coins.Amount)
            {
                D.Log("[MainPlayer] Coins: " + mainPlayer.Coins.Amount + " Backend: " + backendVersion.Coins.Amount);
                D.LogWarning("Downgrade Coins");
            }

            if (mainPlayer.Level > backendVersion.Level)
            {
                D.Log("[MainPlayer] Level: " + mainPlayer.Level + " Backend: " + backendVersion.Level);
                D.LogWarning("Downgrade Level");
            }
        }

        /// <summary>
        /// A next-life time still in the future gets the configured margin in seconds added. A null
        /// or already-past time is stored as it is. For example, a backend time five minutes ahead
        /// of now becomes five minutes plus the margin.
        /// </summary>
        private void MergeDateTimeOfNewLife(MainPlayer backendVersion, MainPlayer mainPlayer)
        {
            DateTime? dateTimeOfNewLife = backendVersion.DateTimeOfNewLife;

            if (dateTimeOfNewLife != null && dateTimeOfNewLife.Value > DateTime.UtcNow)
            {
                dateTimeOfNewLife = dateTimeOfNewLife.Value.AddSeconds(DdConfiguration.Menu.Shop.SecondsUntilNewLifeMargin);
            }

            mainPlayer.SetDateTimeOfNewLife(dateTimeOfNewLife);
        }
    }
}
