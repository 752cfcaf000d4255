/*
 * Mutable holder for two statistics models, created empty by PendingNotifications.Initialize and
 * exposed as its TemporalData.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;

namespace Alsanor.DiamondDash.Services.Notifications
{
    public class TemporalNotificationData
    {
        public IngameStatisticsModel EndOfRoundStatistics;

        public IngameStatisticsModel SpecialMissionEndOfRoundStatistics;
    }
}
