using System;
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Loads assets out of asset bundles by bundle name and asset path.
    /// </summary>
    public interface IAssetBundleManager
    {
        IEnumerator<T> LoadAssetAsync<T>(string assetBundleName, string assetPath) where T : UnityEngine.Object;

        T LoadAssetSync<T>(string assetBundleName, string assetPath) where T : UnityEngine.Object;

        IEnumerator PreloadAssetBundle(string assetBundleName, DownloadMonitor monitor);

        void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects);
    }

    /// <summary>
    /// Thrown when a bundle does not hold the asset asked for.
    /// </summary>
    public class AssetNotFoundException : Exception
    {
        public AssetNotFoundException(string message) : base(message)
        {
        }
    }
}
