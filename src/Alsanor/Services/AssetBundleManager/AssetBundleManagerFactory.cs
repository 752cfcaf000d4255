/*
 * Loads the bundle manager settings from Resources, writes them back to the editor asset, and
 * builds an asset bundle manager for a given resolver. Setup first waits until Unity's Caching
 * system reports ready. It then wires a DownloadService into an AssetBundleLoader and both into an
 * AssetBundleManager. Other factories consult BundleMode to pick where manifests come from.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Alsanor.Coroutines;
using Alsanor.Utils;

namespace Alsanor.Services.AssetBundleManager
{
    public static class AssetBundleManagerFactory
    {
        public enum AssetBundleMode { CDN, LocalServer, SimulationMode }

        public const string ConfigTemplatePath = "AssetBundleManager/Config.template.json";
        public const string ConfigAssetPath = "Assets/AssetBundleManager/Resources/AssetBundleManager/Config.json.txt";
        public const string ConfigPath = "AssetBundleManager/Config.json";
        public const string AssetBundlesOutputPath = "AssetBundles";
        public const string AssetBundleModeKey = "AssetBundleMode";

        public static BundleManagerConfig GetBundleManagerConfig()
        {
            // Select is lazy, so the template is loaded only when the real config is missing.
            // Resources.Load gives null for an absent asset, and FirstOrDefault skips it.
            var configAsset =
                new [] { ConfigPath, ConfigTemplatePath}
                .Select(Resources.Load<TextAsset>)
                .FirstOrDefault(resource => resource != null);

            if (configAsset == null)
            {
                throw new Exception("Bundle Manager Config not found: " + ConfigPath);
            }

            return BundleManagerConfig.Parse(configAsset.text);
        }


        public static void SaveBundleManagerConfig(BundleManagerConfig config)
        {
            // Writes straight to the project file on disk, relative to the working directory.
            // Resources.Load drops the extension, so this .json.txt file is the one ConfigPath
            // finds.
            File.WriteAllText(ConfigAssetPath, JsonConvert.SerializeObject(config));
        }

        public static IEnumerator<IAssetBundleManager> SetupManager(IAssetBundleResolver bundleResolver)
        {
            Log.DebugFormatted("Setup Manager with resolver: {0}", bundleResolver);
            return
                WaitForCachingSystem()
                .ContinueWith(() =>
                    {
                        var downloadService = new DownloadService(bundleResolver);
                        var assetBundleLoader = new AssetBundleLoader(downloadService);
                        return (IAssetBundleManager) new AssetBundleManager(bundleResolver, assetBundleLoader);
                    });
        }

        public static AssetBundleMode BundleMode
        {
            get {
                // Returns CDN unconditionally, so the SimulationMode and LocalServer branches in
                // the global manifest factory are not reached.
                return AssetBundleMode.CDN;
            }
        }

        private static IEnumerator WaitForCachingSystem()
        {
            while (!Caching.ready)
                yield return null;
        }
    }
}
