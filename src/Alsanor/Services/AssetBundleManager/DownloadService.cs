using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Finds the files of bundles on this machine; nothing is fetched from outside. A file path or
    /// file:// address is used as it is; an http(s) address is looked up under the local bundle
    /// cache folder by its path (host dropped).
    /// </summary>
    public class DownloadService
    {
        private readonly IAssetBundleResolver _resolver;

        public DownloadService(IAssetBundleResolver resolver)
        {
            _resolver = resolver;
        }

        /// <summary>The local bundle cache: persistentDataPath/AssetBundles.</summary>
        public static string CacheFolder
        {
            get { return Path.Combine(Application.persistentDataPath, AssetBundleManagerFactory.AssetBundlesOutputPath); }
        }

        /// <summary>The bundles built into the working directory's AssetBundles folder.</summary>
        public static string GetLocalServerBaseUrl()
        {
            return new Uri(Path.GetFullPath(AssetBundleManagerFactory.AssetBundlesOutputPath)).AbsoluteUri;
        }

        public static string ToLocalPath(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return url;
            }
            if (uri.IsFile)
            {
                return uri.LocalPath;
            }
            return Path.Combine(CacheFolder, Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/')));
        }

        /// <summary>
        /// The local path of the bundle, trying the cached addresses first, then origin; throws
        /// when no address has a copy here.
        /// </summary>
        public string Download(IBundleInfo bundleInfo, DownloadMonitor monitor)
        {
            var urls = new List<string>(_resolver.GetUrlsForAsset(bundleInfo, true));
            urls.AddRange(_resolver.GetUrlsForAsset(bundleInfo, false));
            foreach (var url in urls)
            {
                var path = ToLocalPath(url);
                if (Directory.Exists(path) || File.Exists(path))
                {
                    if (monitor.HasProgressMonitor())
                    {
                        monitor.OnProgress(bundleInfo.Name, 1f);
                    }
                    return path;
                }
            }
            throw new IOException("Asset bundle not available: " + string.Join(", ", urls.ToArray()));
        }
    }
}
