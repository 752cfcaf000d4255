/*
 * Wraps a resolver for the main manifest: names, dependencies and bundle info all come from it,
 * and only the file addresses switch to the shipped StreamingAssets copy when HasCopyOf finds one
 * with the same name, variant and hash. A bundle listed only in the shipped manifest is therefore
 * unknown here.
 */
using System.Collections.Generic;
using Alsanor.Coroutines;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Resolves against the main manifest; a bundle whose same version ships with the app is
    /// taken from StreamingAssets instead of its remote addresses.
    /// </summary>
    public class CachingManifestResolver : IAssetBundleResolver
    {
        private readonly IAssetBundleResolver _resolver;
        private readonly StreamingAssetsResolver _streamingAssetsResolver;

        public CachingManifestResolver(IAssetBundleResolver resolver, StreamingAssetsResolver streamingAssetsResolver)
        {
            _resolver = resolver;
            _streamingAssetsResolver = streamingAssetsResolver;
        }

        public IEnumerator<bool> Contains(string bundleName)
        {
            return _resolver.Contains(bundleName);
        }

        public IEnumerator<IList<string>> GetDependencies(string bundleName)
        {
            return _resolver.GetDependencies(bundleName);
        }

        public IEnumerator<IBundleInfo> Resolve(string bundleName)
        {
            return _resolver.Resolve(bundleName);
        }

        public IEnumerator<OptionalResult<IBundleInfo>> TryResolve(string bundleName)
        {
            return _resolver.TryResolve(bundleName);
        }

        public string GetUrlForAsset(IBundleInfo bundleInfo, bool cached)
        {
            // The check runs on every call, so a bundle whose hash differs from the shipped copy
            // gets the wrapped resolver's addresses, for cached and uncached requests alike.
            return _streamingAssetsResolver.HasCopyOf(bundleInfo)
                ? _streamingAssetsResolver.GetUrlForAsset(bundleInfo, cached)
                : _resolver.GetUrlForAsset(bundleInfo, cached);
        }

        public string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached)
        {
            return _streamingAssetsResolver.HasCopyOf(bundleInfo)
                ? _streamingAssetsResolver.GetUrlsForAsset(bundleInfo, cached)
                : _resolver.GetUrlsForAsset(bundleInfo, cached);
        }
    }
}
