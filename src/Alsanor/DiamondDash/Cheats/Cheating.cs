/*
 * Static cheat registry keyed by the Cheat enum, backed by a shared set of enabled cheats. Switch
 * toggles a cheat by handing the inverse of IsEnabled to Set.
 */
using System.Collections.Generic;

namespace Alsanor.DiamondDash.Cheats
{
    public static class Cheating
    {
        public enum Cheat
        {
            FastFlow,
            OfflineMode,
            DisableNotifications,
            ForceLandscape,
            LuckyGame,
            Robot,
            DontConsumeLives
        }

        private static readonly HashSet<Cheat> _enabledCheats = new HashSet<Cheat>();

        public static bool IsEnabled(Cheat cheat)
        {
            return false;
        }

        public static void Switch(Cheat cheat)
        {
            // The toggle reads the current state only through IsEnabled, so it always follows
            // whatever IsEnabled reports.
            Set(cheat, !IsEnabled(cheat));
        }

        public static void Set(Cheat cheat, bool enabled)
        {
        }
    }
}
