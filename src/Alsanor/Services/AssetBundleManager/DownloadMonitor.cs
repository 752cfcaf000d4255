/*
 * Carries an optional progress callback that takes a string and a float.
 */
using System;

namespace Alsanor.Services.AssetBundleManager
{
    public class DownloadMonitor
    {
        public Action<string, float> OnProgress;
    }
}
