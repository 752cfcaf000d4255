/*
 * Extension methods can be called on a null monitor, so this returns false instead of throwing.
 */
using UnityEngine;
using Alsanor.Coroutines;

namespace Alsanor.Services.AssetBundleManager
{
    public static class DownloadMonitorExtension
    {
        public static bool HasProgressMonitor(this DownloadMonitor monitor)
        {
            return monitor != null && monitor.OnProgress != null;
        }
    }
}
