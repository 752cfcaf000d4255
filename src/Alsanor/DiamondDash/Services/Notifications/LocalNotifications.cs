/*
 * Schedules and cancels operating-system local notifications by kind, building each message from
 * localized text and the player's level. Each kind maps to a fixed notification id equal to its
 * enum value, so scheduling and cancelling a kind target the same slot. Callers such as the life
 * refill manager cancel a kind and then schedule it again. Scheduling is skipped entirely when the
 * user has disabled notifications, while cancelling always goes through.
 */
using System;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;
using Alsanor.Notifications;

namespace Alsanor.DiamondDash.Services.Notifications
{
    public class LocalNotifications
    {
        /// <summary>
        /// The numeric value of each member is used as the notification id, so reordering or
        /// inserting members changes which id a kind uses.
        /// </summary>
        public enum Type
        {
            DailyNot,
            LivesRefilled,
            FreeWoodenSpin,
            WtEnding,
            GtEnding,
            TbEnding
        };

        [Inject]
        private UserSettings _userSettings;

		[Inject]
		private MainPlayer.IMainPlayer _mainPlayer;

        public void Schedule(Type type, DateTime dateTime)
        {
            if (!_userSettings.NotificationsEnabled)
                return;

            var id = (int) type;
            var settings = new NotificationSettings
            {
                Id = id,
                FireDate = dateTime,
                Body = GetLocalizedText(type, _mainPlayer.Level),
                UserInfo = "user info",
            };
            // The Android title and ticker are set on top of the shared body; the ticker repeats
            // the body text.
            settings.AndroidSettings.Title = "Diamond Dash";
            settings.AndroidSettings.TickerText = GetLocalizedText(type, _mainPlayer.Level);
			Debug.Log("[LocalNotifications] Scheduling " + type + " on " + dateTime);
			WooDebug.Log("[LocalNotifications] Scheduling " + type + " on " + dateTime);
			NotificationService.Schedule(settings);
        }

        public void Cancel(Type type)
        {
            var id = (int) type;
            NotificationService.Cancel(id);
        }

        public void ClearAllNotifications()
        {
            NotificationService.ClearAll();
        }
        
        public void CancelAllNotifications()
        {
            NotificationService.CancelAll();
        }
        
        /// <summary>
        /// Picks the message key by kind. Levels 1 to 16 each use their own daily key, while any
        /// other level, such as 0 or 20, falls back to the level 16 key. The lives message is
        /// formatted with the regeneration cap. An enum value outside the listed cases throws.
        /// </summary>
        private static string GetLocalizedText(Type type, int playerLevel)
        {
            switch (type)
            {
                case Type.DailyNot:
                    return playerLevel >= 1 && playerLevel <= 16 ? L.Format("daily_not_xp_l" + playerLevel) : L.Format("daily_not_xp_l16");
                case Type.LivesRefilled:
                    return L.Format("alert_youHaveuNewLives_a", DdConfiguration.Menu.Shop.MaxLivesForRegeneration);
                case Type.FreeWoodenSpin:
                    return L.Format("spinthewheel_notification");
                case Type.WtEnding:
                    return L.Format("alertBody_TournamentAlmostOver");
                case Type.GtEnding:
                    return L.Format("GTTournamentWillEndSingular");
                case Type.TbEnding:
                    return L.Format("tb_lpn_ended");
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Maps a tournament mode to its ending notification kind; any other mode throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Type GetTypeFromTournament(TournamentMode tournamentMode)
        {
            switch (tournamentMode)
            {
                case TournamentMode.Weekly:
                    return Type.WtEnding;
                case TournamentMode.GlobalTournament:
                    return Type.GtEnding;
                case TournamentMode.TeamBattle:
                    return Type.TbEnding;
                default:
                    throw new ArgumentOutOfRangeException(nameof(tournamentMode), tournamentMode, null);
            }
        }
    }
}
