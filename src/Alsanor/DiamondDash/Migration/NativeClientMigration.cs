using UnityEngine;

namespace Alsanor.DiamondDash.Migration
{
    /// <summary>
    /// Moves the data of an older native client into this one on its first launch. Impl reads that
    /// client's data; it is null where no older client exists, and nothing is migrated.
    /// </summary>
    public static class NativeClientMigration
    {
        private const string MigratedKey = "NativeClientMigration.Migrated";
        private const string TrackingPendingKey = "NativeClientMigration.TrackingPending";
        private const string SyncPendingKey = "NativeClientMigration.SyncPending";

        public static IClientMigrationImpl Impl;

        public static bool NeedsMigration()
        {
            return Impl != null && !PlayerPrefs.HasKey(MigratedKey);
        }

        public static void Migrate()
        {
            if (!NeedsMigration())
            {
                return;
            }
            Impl.MigrateFacebookToken();
            PlayerPrefs.SetInt(MigratedKey, 1);
            PlayerPrefs.SetInt(TrackingPendingKey, 1);
            PlayerPrefs.SetInt(SyncPendingKey, 1);
            PlayerPrefs.Save();
        }

        public static bool NeedsMigrateTracking()
        {
            return PlayerPrefs.GetInt(TrackingPendingKey, 0) == 1;
        }

        public static void DidMigrateTracking()
        {
            PlayerPrefs.DeleteKey(TrackingPendingKey);
        }

        public static bool NeedsSyncWithBE()
        {
            return PlayerPrefs.GetInt(SyncPendingKey, 0) == 1;
        }

        public static void DidSyncWithBE()
        {
            PlayerPrefs.DeleteKey(SyncPendingKey);
        }
    }
}
