/*
 * Implements IErrorService with every method empty, so initialization, session, breadcrumb,
 * warning and error calls made through it are accepted and discarded.
 */
using System;

namespace Alsanor.DiamondDash.Services
{
    public class EmptyErrorService: IErrorService
    {
        public void Init()
        {
        }

        public void NotifySessionStart()
        {
        }

        public void UpdateSbsInfo(string deviceId, string sbsUserId)
        {
        }

        public void AddBreadcrumb(string breadcrumb)
        {
        }

        public void LogWarning(string errorType, string message)
        {
        }

        public void LogError(string errorType, string message)
        {
        }

        public void LogError(Exception exception, string message)
        {
        }
    }
}
