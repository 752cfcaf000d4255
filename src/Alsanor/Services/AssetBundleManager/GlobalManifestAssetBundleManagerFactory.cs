/*
 * Locates the main bundle manifest and builds an asset bundle manager around it. The manifest path
 * is the platform name, an optional folder and the manifest name. Where it is fetched from depends
 * on BundleMode and on the config's UseConfigService flag. Setup then chains manifest loading, a
 * streaming assets resolver for the active variants, a caching resolver wrapping the global
 * manifest resolver, and finally the shared factory that waits for Unity's cache.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils;
using Alsanor.Coroutines;
using Alsanor.Services.ConfigService;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Services.AssetBundleManager
{
    public static class GlobalManifestAssetBundleManagerFactory
    {
        public const string ManifestName = "mainmanifest";

        public static IEnumerator<BundleManifest> CreateManifest(string manifestFolder = null)
        {
            // With no folder the middle segment is empty, and the "//" replacement collapses it:
            // "platform//mainmanifest" becomes "platform/mainmanifest".
            var relativePath =
                string.Format("{0}/{1}/{2}", Platform.GetPlatformName(), manifestFolder, ManifestName).Replace("//", "/");
            Func<string, IEnumerator<BundleManifest>> loader;
            string url;

            switch (AssetBundleManagerFactory.BundleMode) {
                case AssetBundleManagerFactory.AssetBundleMode.SimulationMode:
                    // Simulation gets an empty in-memory manifest without any download.
                    return Coroutines.Coroutines.Yield<BundleManifest>(ScriptableObject.CreateInstance<BundleManifest>());

                case AssetBundleManagerFactory.AssetBundleMode.LocalServer:
                    var localRoot = DownloadService.GetLocalServerBaseUrl();
                    // Adds the trailing slash that the relative path needs.
                    localRoot = localRoot.EndsWith("/") ? localRoot : (localRoot + '/');
                    url = localRoot + relativePath;

                    loader = AssetBundleLoader.LoadMainManifest;
                    break;

                default:
                    var bundleConfig = AssetBundleManagerFactory.GetBundleManagerConfig();

                    // With the config service, the manifest name, including its hash, is read at
                    // runtime instead of using the fixed name.
                    if(bundleConfig.UseConfigService)
                    {
                        return 
                            SBS.GetConfigService()
                            .Yield()
                            .ContinueWith((SbsConfigService configService) =>
                                {
                                    // No folder selects "assetbundles"; folder "x" selects
                                    // "assetbundles_x".
                                    var configName = string.IsNullOrEmpty(manifestFolder) 
                                        ? "assetbundles"
                                        : "assetbundles_" + manifestFolder;
                                    
                                    var assetbundlesConfig = configService.GetConfig(configName);
                                    // A missing config stops setup here with an initialisation
                                    // exception.
                                    if(assetbundlesConfig == null)
                                        throw new ABMInitialisationException("Could not load SBS config: " + configName);
                                    
                                    var mainManifestName = assetbundlesConfig
                                        .GetNode("manifests")
                                        .GetString("main");

                                    Log.DebugFormatted("Use config service manifest");

                                    // The new manifestname is expected to have the following format: 'basename_hash'. Hence, we need to split the name and
                                    // use the basename with the url and don't touch the hash
                                    var newManifestPath = relativePath.Replace(ManifestName, mainManifestName);

                                    // The hash is taken from the rewritten path; for example,
                                    // "platform/main_" plus 32 hex digits yields those digits.
                                    var hash = AssetBundleName.GetHash(newManifestPath);
                                    var cdnRoot = AssetBundleManagerFactory.GetBundleManagerConfig().CdnBaseUrl;
                                    // The CDN base URL already ends with a slash, so no separator
                                    // is added. This branch loads from the CDN rather than from
                                    // the origin used below.
                                    url = cdnRoot + newManifestPath;

                                    // Unlike the origin and local server branches, this call also
                                    // passes the expected hash parsed above.
                                    return AssetBundleLoader.LoadMainManifest(url, Hash128.Parse(hash), true);
                                });
                    }

                    var originRoot = bundleConfig.OriginBaseUrl;
                    originRoot = originRoot.EndsWith("/") ? originRoot : (originRoot + '/');
                    url = originRoot + relativePath;

                    loader = AssetBundleLoader.LoadMainManifest;
                    break;
            }

            // Only the LocalServer branch and the plain CDN branch reach here; the other two
            // return their own coroutines.
            return loader(url);
        }

        public static IEnumerator<IAssetBundleManager> SetupManager(IEnumerable<string> activeVariants = null, string manifestFolder = null)
        {
            // Null variants become an empty sequence, so the resolvers always receive a sequence.
            activeVariants = activeVariants ?? Enumerable.Empty<string>();
            return
                CreateManifest(manifestFolder)
                .ContinueWith<BundleManifest, IAssetBundleManager>(mainManifest =>
                    {
                        var config = AssetBundleManagerFactory.GetBundleManagerConfig();
                        var originBaseUrl = config.OriginBaseUrl;
                        // The primary CDN comes first and the fallback second; this order is
                        // handed to the resolver unchanged.
                        var cdnUrls = new [] { config.CdnBaseUrl, config.FallbackCdnBaseUrl };

                        return SetupManager(mainManifest, originBaseUrl, cdnUrls, activeVariants, manifestFolder);
                    });
        }

        private static IEnumerator<IAssetBundleManager> SetupManager(BundleManifest mainManifest, string originBaseUrl, string[] cdnBaseUrls, IEnumerable<string> activeVariants, string folder)
        {
            // The streaming assets resolver is created first and then passed as the second
            // resolver of the caching wrapper. The finished resolver goes to the shared factory.
            return
                StreamingAssetsResolver
                .CreateResolver(activeVariants)
                .ContinueWith<StreamingAssetsResolver, CachingManifestResolver>((streamingAssetsResolver)=>
                    {
                        var resolver = new GlobalManifestAssetBundleResolver(originBaseUrl, cdnBaseUrls, mainManifest, folder, activeVariants);
                        return new CachingManifestResolver(resolver, streamingAssetsResolver);
                    })
                .ContinueWith<CachingManifestResolver, IAssetBundleManager>((resolver) => {
                        return AssetBundleManagerFactory.SetupManager(resolver);
                    });
        }
    }
}
