/*
 * Maps bundle names to the BundleInfo entries of one manifest, indexed by name and variant, and
 * answers the resolver queries from that table; subclasses supply only where a bundle's file lies.
 * Every query method yields a single value, so each enumerator ends after one step; being
 * iterators, they throw for an unknown name on the first MoveNext, not when called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Coroutines;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Resolves bundle names against one manifest. A name without a variant resolves to the first
    /// active variant the manifest holds, else to the bundle without a variant.
    /// </summary>
    public abstract class BundleManifestResolver : IAssetBundleResolver
    {
        protected readonly Dictionary<AssetBundleName, BundleInfo> _bundles = new Dictionary<AssetBundleName, BundleInfo>();
        private readonly string[] _activeVariants;

        protected BundleManifestResolver(BundleManifest manifest, IEnumerable<string> activeVariants)
        {
            // A null variant list counts as empty; the order kept here is the order of preference.
            _activeVariants = (activeVariants ?? Enumerable.Empty<string>()).ToArray();
            foreach (var info in manifest)
            {
                // A later manifest entry with the same name and variant replaces an earlier one.
                _bundles[new AssetBundleName(info.Name, info.Variant)] = info;
            }
        }

        public bool TryResolveBundle(string bundleName, out BundleInfo bundleInfo)
        {
            var name = new AssetBundleName(bundleName);
            if (!name.HasVariant)
            {
                // With active variants hd then sd and a manifest holding only the sd and plain
                // copies, a plain name gets the sd copy; a name that carries its own variant skips
                // this loop.
                foreach (var variant in _activeVariants)
                {
                    if (_bundles.TryGetValue(new AssetBundleName(name.BaseName, variant), out bundleInfo))
                    {
                        return true;
                    }
                }
            }
            return _bundles.TryGetValue(name, out bundleInfo);
        }

        public BundleInfo ResolveBundle(string bundleName)
        {
            BundleInfo info;
            if (!TryResolveBundle(bundleName, out info))
            {
                throw new ArgumentException("Unknown asset bundle: " + bundleName, "bundleName");
            }
            return info;
        }

        public IEnumerator<bool> Contains(string bundleName)
        {
            BundleInfo info;
            yield return TryResolveBundle(bundleName, out info);
        }

        public IEnumerator<IList<string>> GetDependencies(string bundleName)
        {
            yield return ResolveBundle(bundleName).Dependencies;
        }

        public IEnumerator<IBundleInfo> Resolve(string bundleName)
        {
            yield return ResolveBundle(bundleName);
        }

        public IEnumerator<OptionalResult<IBundleInfo>> TryResolve(string bundleName)
        {
            BundleInfo info;
            yield return TryResolveBundle(bundleName, out info) ? new OptionalResult<IBundleInfo>(info) : OptionalResult<IBundleInfo>.None;
        }

        public abstract string GetUrlForAsset(IBundleInfo bundleInfo, bool cached);

        public abstract string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached);
    }
}
