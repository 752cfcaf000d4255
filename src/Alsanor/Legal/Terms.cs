using UnityEngine;

namespace Alsanor.Legal
{
    /// <summary>
    /// The terms version the player accepted, kept in PlayerPrefs. The terms count as accepted
    /// while that version is at least TermsLocalisation.CurrentVersion.
    /// </summary>
    public static class Terms
    {
        private const string AcceptedVersionKey = "terms_accepted_version";

        public static bool HasAccepted()
        {
            long version;
            return long.TryParse(PlayerPrefs.GetString(AcceptedVersionKey, ""), out version)
                   && version >= TermsLocalisation.CurrentVersion;
        }

        /// <summary>
        /// Stores the current version as accepted. fromBackend only says where the acceptance came
        /// from; the backend learns of a local acceptance at the next game setup.
        /// </summary>
        public static void OnAccepted(bool fromBackend)
        {
            SaveVersion(TermsLocalisation.CurrentVersion);
        }

        public static void SaveVersion(long version)
        {
            PlayerPrefs.SetString(AcceptedVersionKey, version.ToString());
            PlayerPrefs.Save();
        }

        public static void DebugReset()
        {
            PlayerPrefs.DeleteKey(AcceptedVersionKey);
            PlayerPrefs.Save();
        }
    }
}
