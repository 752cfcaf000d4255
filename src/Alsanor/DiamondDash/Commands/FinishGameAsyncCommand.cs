/*
 * Base class for end-of-round commands. Subclasses implement Run with the round's statistics, and
 * ExecuteAsync starts that as a coroutine. The class holds the injected player, mission,
 * notification, feature, experience and funnel services for subclasses.
 * ApplyAchievementTrackingActions unlocks achievements from the final statistics.
 */
using System;
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Achievements;
using Alsanor.DiamondDash.Services.GameTracking;
using Achievement = Alsanor.DiamondDash.Services.Achievements.Achievement;

namespace Alsanor.DiamondDash.Commands
{
    public abstract class FinishGameAsyncCommand : BaseAsyncCommand
    {
        [Inject] protected IMainPlayer MainPlayer;
        [Inject] protected Missions.IMissionsManager MissionsManager;
        [Inject] protected Services.Notifications.IPendingNotifications PendingNotifications;
        [Inject] protected Services.GameFeatures GameFeatures;
        [Inject] protected Services.ExperienceCalculator ExperienceCalculator;
        [Inject] protected IFunnelTracking FunnelTracking;

        protected abstract IEnumerator Run(IngameStatisticsModel gameStatistics);

        public Coroutine ExecuteAsync(IngameStatisticsModel gameStatistics)
        {
            return StartCoroutine(Run(gameStatistics));
        }

        protected static void AssureGameStatisticsConsistency(IngameStatisticsModel gameStatistics)
        {
        }

        protected void ApplyAchievementTrackingActions(IngameStatisticsModel ingameStatistics)
        {
            // The boost-round achievement needs exactly three unique boosts. Any other count,
            // higher or lower, does not unlock it.
            if (ingameStatistics.GetUniqueBoostsUsedCount() == 3)
            {
                // The unlock command is started and not awaited, so round finishing does not wait
                // for it.
                CommandFactory.Get<UnlockAchievementCommand>().ExecuteAsync(Achievement.Type.BoostRound);
            }

            // Reads ScoreWithLevelBonus, so the caller must set it first. A bonus-adjusted score
            // of exactly 500000 does not qualify; 500010 does.
            if (ingameStatistics.ScoreWithLevelBonus > 500000)
            {
                CommandFactory.Get<UnlockAchievementCommand>().ExecuteAsync(Achievement.Type.HighScore);
            }
        }
    }
}
