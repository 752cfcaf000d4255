/*
 * Opens Helpshift FAQ screens, either all of them or one by id, and reads the unread notification
 * count. Each FAQ call takes a provider that supplies user, device, progress, currency and build
 * details.
 */
using System;

namespace Alsanor.DiamondDash.Services.Helpshift
{
    public interface IHelpshiftService
    {
        void Initialize();
        void ShowFAQ(IHelpshiftServiceMetaDataProvider metaData);
        void ShowSingleFAQ(string faqId, IHelpshiftServiceMetaDataProvider metaData);

        //Reads number of unread notifications from Helpshift.
        int GetNotificationCount();
    }

    public interface IHelpshiftServiceMetaDataProvider
    {
        string GetUserId();
        string GetDeviceId();
        string GetUsername();
        string GetAppVersion();
        int GetPlayerLevel();
        int GetWeeklyHighscore();
        int GetPlayedRounds();
        int GetAmountOfGold();
        int GetAmountOfCoins();
        bool IsPaidUser();
        /// <summary>
        /// Nullable, so a provider can report no install date.
        /// </summary>
        DateTime? GetInstallDate();
        string GetPlatformAsShortenedString();
        string GetBuildEnvironment();
    }
}
