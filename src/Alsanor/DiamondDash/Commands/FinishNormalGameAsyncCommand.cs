using System.Collections;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Commands
{
    public class FinishNormalGameAsyncCommand : FinishGameAsyncCommand
    {
        [Inject] private HudControllerService _hudAnimations;
        [Inject] private IRegularEventsModel _events;

        protected override IEnumerator Run(IngameStatisticsModel gameStatistics)
        {
            AssureGameStatisticsConsistency(gameStatistics);

            if (MainPlayer.Level <= 15)
            {
                FunnelTracking.TrackEndRound();
            }

            ApplyScoreBonus(gameStatistics);
            ApplyXp(gameStatistics);
            ApplyCoins(gameStatistics);

            WriteToUser(gameStatistics);
            WriteToMissions(gameStatistics);
            MissionsManager.OnRoundEnded();

            ApplyAchievementTrackingActions(gameStatistics);

            PendingNotifications.TemporalData.EndOfRoundStatistics = gameStatistics;
            PendingNotifications.TemporalData.SpecialMissionEndOfRoundStatistics = null;

            CommandFactory.Get<EndOfRoundUpdateCommand>().ExecuteAsync(gameStatistics);

            yield return CommandFactory.Get<LoadMainScreenAsyncCommand>().Run(true);
        }

        private void ApplyXp(IngameStatisticsModel ingameStatistics)
        {
            ingameStatistics.BaseExperience = ExperienceCalculator.CalculateXp(ingameStatistics.TotalGemsRemoved);

#if UNITY_EDITOR || DEVELOPMENT_BUILD
            if (!Cheats.Cheating.IsEnabled(Cheats.Cheating.Cheat.FastFlow))
#endif
                ingameStatistics.GainedBonusExperience = ExperienceCalculator.CalculateBonusXp();

            ingameStatistics.FakeExperienceToShow =
                ExperienceCalculator.GetFakeExperienceToShow(ingameStatistics.TotalGemsRemoved);
        }


        private void ApplyCoins(IngameStatisticsModel ingameStatistics)
        {
            bool gameFeatureBombUnlocked = GameFeatures.IsUnlocked(GameFeature.BombBoost);
            ingameStatistics.ObtainedCoins =
                gameFeatureBombUnlocked
                    ? CoinsCalculator.CalculateCoins(ingameStatistics.ScoreWithLevelBonus,
                        MainPlayer.AverageScore)
                    : 0;

            if (_events.IsEventActive(RegularEventType.DoubleCoins))
            {
                ingameStatistics.ObtainedCoins *= 2;
            }
        }

        private void WriteToUser(IngameStatisticsModel ingameStatistics)
        {
            var transaction = new EndOfRoundTransaction(ingameStatistics);
            MainPlayer.ExecuteTransaction(transaction);
        }

        private void ApplyScoreBonus(IngameStatisticsModel gameStatistics)
        {
            gameStatistics.ScoreLevelBonus = BonusCalculator.CalculateBonusForLevel(MainPlayer.Level);

            gameStatistics.ScoreWithLevelBonus =
                MathUtils.RoundOff(
                    UnityEngine.Mathf.RoundToInt(gameStatistics.Score * (1 + gameStatistics.ScoreLevelBonus)), 10);
        }

        private void WriteToMissions(IngameStatisticsModel ingameStatistics)
        {
            if (ingameStatistics.GameConfigurationModel.EnabledBoosts != null &&
                ingameStatistics.GameConfigurationModel.EnabledBoosts.Count >= 3)
                MissionsManager.ProgressTracker.TrackProgress(Missions.MissionType.MissionBoostUseFull, 1);

            MissionsManager.ProgressTracker.TrackProgress(Missions.MissionType.MissionPlayScore,
                ingameStatistics.ScoreWithLevelBonus);
            MissionsManager.ProgressTracker.TrackProgress(Missions.MissionType.MissionCoinsEarn,
                ingameStatistics.ObtainedCoins);
            MissionsManager.ProgressTracker.TrackProgress(Missions.MissionType.MissionXpEarn,
                ingameStatistics.TotalExperience);
        }
    }
}
