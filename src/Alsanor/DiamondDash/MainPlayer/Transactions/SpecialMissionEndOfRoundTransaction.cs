/*
 * Credits the coin and gold rewards of a special mission round, taken from the in-game statistics.
 * Each positive reward is added to the player and then reported to tracking with the source
 * "eor_mission". The report also carries a category derived from the game mode and the current
 * round id from the round tracker. Coins and gold are handled independently, so a round may credit
 * either, both or neither.
 */
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    using Tracking = Alsanor.Tracking.Tracking;

    public class SpecialMissionEndOfRoundTransaction : MainPlayerModelTransaction
    {
        private readonly IngameStatisticsModel _ingameStatistics;

        public SpecialMissionEndOfRoundTransaction(IngameStatisticsModel ingameStatistics)
        {
            _ingameStatistics = ingameStatistics;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            // Logs both reward values even when they are zero and nothing is credited below.
            Debug.Log(
                "Adding {0} coins and {1} gold after playing a special mission round".Fmt(_ingameStatistics.SpecialMissionRewardCoins,
                                         _ingameStatistics.SpecialMissionRewardGold));

            // Zero or negative rewards are skipped entirely: they are neither credited nor
            // tracked.
            if (_ingameStatistics.SpecialMissionRewardCoins > 0)
            {
                mainPlayer.CoinsData.Add(_ingameStatistics.SpecialMissionRewardCoins);
                // Tracks the same amount that was just added, so the report and the balance change
                // match.
                TrackingCalls.TrackingCalls.TrackResourceIncrease("eor_mission", IncCategory(),
                                                    ResourceType.Coins,
                                                    _ingameStatistics.SpecialMissionRewardCoins,
                                                    Tracking.roundTracker.PersistentRoundData.data.roundId);
            }
            if (_ingameStatistics.SpecialMissionRewardGold > 0)
            {
                mainPlayer.GoldData.Add(_ingameStatistics.SpecialMissionRewardGold);
                TrackingCalls.TrackingCalls.TrackResourceIncrease("eor_mission", IncCategory(),
                                                    ResourceType.Gold,
                                                    _ingameStatistics.SpecialMissionRewardGold,
                                                    Tracking.roundTracker.PersistentRoundData.data.roundId);
            }
        }

        /// <summary>
        /// Maps the round's game mode to a tracking label: CollectGoldDust to "gold_dust",
        /// DiamondsAsGold to "gold_diamond", GoldDrop to "gold_drop" and GemsAsCoins to
        /// "coin_rush". Any other mode, for example a new one added later to GameMode, becomes
        /// "unknown" instead of failing.
        /// </summary>
        private string IncCategory()
        {
            string cat;
            switch (_ingameStatistics.GameConfigurationModel.Mode)
            {
                case GameMode.CollectGoldDust:
                    cat = "gold_dust";
                    break;
                case GameMode.DiamondsAsGold:
                    cat = "gold_diamond";
                    break;
                case GameMode.GoldDrop:
                    cat = "gold_drop";
                    break;
                case GameMode.GemsAsCoins:
                    cat = "coin_rush";
                    break;
                default:
                    cat = "unknown";
                    break;
            }

            return cat;
        }
    }
}
