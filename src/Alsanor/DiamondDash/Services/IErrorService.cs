/*
 * Declares error reporting: warnings and errors keyed by a type string or an Exception,
 * breadcrumbs, a session start notice, and device and user ids through UpdateSbsInfo.
 */
using System;
using UnityEngine;

namespace Alsanor.DiamondDash.Services
{
    public interface IErrorService
    {
        void Init();
        void NotifySessionStart();
        void UpdateSbsInfo(string deviceId, string sbsUserId);
        void AddBreadcrumb(string breadcrumb);
        void LogWarning(string errorType, string message);
        void LogError(string errorType, string message);
        void LogError(Exception exception, string message);
    }
}
