namespace Alsanor.Notifications
{
    public interface INotificationService
    {
        void Schedule(NotificationSettings settings);
        void CancelAll();
        void ClearAll();
        /// <summary>
        /// Cancel targets one notification by id. CancelAll and ClearAll take no id.
        /// </summary>
        void Cancel(int id);

        /// <summary>
        /// As an out parameter, userInfo is assigned on every return, even when the result is
        /// false.
        /// </summary>
        bool CheckForLaunchFromNotification(out string userInfo);
    }

    /// <summary>
    /// Priority levels for notification logging
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Lowest level, used for development only
        /// </summary>
        Debug,

        /// <summary>
        /// Medium level, notifies about bad states detected by the service which it autocorrected
        /// </summary>
        Warning,

        /// <summary>
        /// Higest level, notifies about unrecoverable errors during service execution
        /// </summary>
        Error
    }
}
