/*
 * Builds a resolver over the bundles shipped in the app: CreateResolver reads the shipped manifest
 * from the platform folder, or uses an empty one when that file is absent, and the base class
 * indexes it. HasCopyOf checks a bundle against that index by name, variant and hash, and the URL
 * methods give the file's path under the same folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Resolves the bundles shipped with the app under StreamingAssets/AssetBundles/&lt;platform&gt;,
    /// listed in that folder's mainmanifest (JSON); no manifest there means no shipped bundles.
    /// </summary>
    public class StreamingAssetsResolver : BundleManifestResolver
    {
        private readonly string _root;

        private StreamingAssetsResolver(string root, BundleManifest manifest, IEnumerable<string> activeVariants) : base(manifest, activeVariants)
        {
            _root = root;
        }

        public static IEnumerator<StreamingAssetsResolver> CreateResolver(IEnumerable<string> activeVariants)
        {
            var root = Path.Combine(Application.streamingAssetsPath, AssetBundleManagerFactory.AssetBundlesOutputPath, Platform.GetPlatformName());
            var manifestPath = Path.Combine(root, GlobalManifestAssetBundleManagerFactory.ManifestName);
            // With no manifest file every lookup fails, so HasCopyOf answers false for any bundle.
            var manifest = File.Exists(manifestPath)
                ? BundleManifest.Parse(File.ReadAllText(manifestPath))
                : BundleManifest.CreateWith(new BundleInfo[0]);
            yield return new StreamingAssetsResolver(root, manifest, activeVariants);
        }

        /// <summary>Whether the shipped copy of the bundle is the one the given info names.</summary>
        public bool HasCopyOf(IBundleInfo bundleInfo)
        {
            BundleInfo shipped;
            var name = new AssetBundleName(bundleInfo.Name, bundleInfo.Variant).QualifiedName;
            // Hashes are compared by their text form.
            return TryResolveBundle(name, out shipped) && shipped.Hash128.ToString() == bundleInfo.Hash128.ToString();
        }

        public override string GetUrlForAsset(IBundleInfo bundleInfo, bool cached)
        {
            // The file name is name_hash, with .variant appended when there is a variant: name
            // tiles, hash h and variant hd give tiles_h.hd; the cached flag plays no part.
            var file = new StringBuilder(bundleInfo.Name).Append('_').Append(bundleInfo.Hash128);
            if (!string.IsNullOrEmpty(bundleInfo.Variant))
            {
                file.Append('.').Append(bundleInfo.Variant);
            }
            return Path.Combine(_root, file.ToString());
        }

        public override string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached)
        {
            return new[] { GetUrlForAsset(bundleInfo, cached) };
        }
    }
}
