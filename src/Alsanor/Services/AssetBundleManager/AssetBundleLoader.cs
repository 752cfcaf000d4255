using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Loads the main manifest (a JSON BundleManifest) and bundles from the paths DownloadService
    /// finds.
    /// </summary>
    public class AssetBundleLoader
    {
        private readonly DownloadService _downloadService;

        public AssetBundleLoader(DownloadService downloadService)
        {
            _downloadService = downloadService;
        }

        public static IEnumerator<BundleManifest> LoadMainManifest(string url)
        {
            return LoadMainManifest(url, default(Hash128), false);
        }

        /// <summary>The hash and cached flag select the copy to fetch; a local file is read as it is.</summary>
        public static IEnumerator<BundleManifest> LoadMainManifest(string url, Hash128 hash, bool cached)
        {
            var path = DownloadService.ToLocalPath(url);
            if (!File.Exists(path))
            {
                throw new ABMInitialisationException("Could not load main manifest: " + url);
            }
            yield return BundleManifest.Parse(File.ReadAllText(path));
        }

        public IEnumerator<AssetBundle> LoadAssetBundle(IBundleInfo bundleInfo, DownloadMonitor monitor)
        {
            var path = _downloadService.Download(bundleInfo, monitor);
            var bundle = AssetBundle.LoadFromFile(path);
            if (bundle == null)
            {
                throw new IOException("Could not load asset bundle: " + path);
            }
            yield return bundle;
        }
    }
}
