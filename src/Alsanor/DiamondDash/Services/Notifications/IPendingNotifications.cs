/*
 * Displays pending notifications as a Unity coroutine, with CanDisplayNotifications as a check and
 * signals for when display begins and ends.
 */
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.Notifications
{
    public interface IPendingNotifications
    {
        TemporalNotificationData TemporalData { get; }
        Signal DisplayBegan { get; }
        Signal DisplayEnded { get; }
        void Initialize();
        bool CanDisplayNotifications();
        Coroutine DisplayNotifications();
    }
}
