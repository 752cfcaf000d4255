/*
 * Names the per-platform bundle folder from the running platform; the Windows and macOS editors
 * share their players' folders, so the editor reads the same bundles a player build would.
 */
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// The folder name bundles are built into for the running platform.
    /// </summary>
    public static class Platform
    {
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return "StandaloneWindows";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return "StandaloneOSX";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                default:
                    // Every platform not listed above, the Linux editor and player included, gets
                    // the Linux folder.
                    return "StandaloneLinux64";
            }
        }
    }
}
