/*
 * Loads asset bundles by name, each one's dependencies first and depth-first, through the resolver
 * (dependency lists, bundle info) and the loader (the file), then records each loaded bundle in
 * one name-keyed table that LoadAssetSync, LoadBundle and UnloadAssetBundle all read. A name
 * already in the table is not loaded again, so a preloaded bundle serves later async and sync
 * loads directly. Unloading drops only the named bundle; its dependencies stay in the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Coroutines;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Loads bundles (dependencies first) through the resolver and loader, keeps each loaded bundle
    /// by its name until it is unloaded, and loads assets out of them.
    /// </summary>
    public class AssetBundleManager : IAssetBundleManager
    {
        private readonly IAssetBundleResolver _resolver;
        private readonly AssetBundleLoader _loader;
        /// <summary>
        /// Keyed by the name as asked for, not by any variant the resolver picked for it; an entry
        /// lives from the end of a load until UnloadAssetBundle.
        /// </summary>
        private readonly Dictionary<string, AssetBundle> _loaded = new Dictionary<string, AssetBundle>();

        public AssetBundleManager(IAssetBundleResolver resolver, AssetBundleLoader loader)
        {
            _resolver = resolver;
            _loader = loader;
        }

        public IEnumerator<T> LoadAssetAsync<T>(string assetBundleName, string assetPath) where T : UnityEngine.Object
        {
            // Passes null as the download monitor; the asset is taken from the bundle only after
            // it and its dependencies are in the table.
            return LoadBundle(assetBundleName, null).ContinueWith<AssetBundle, T>(bundle => LoadAsset<T>(bundle, assetBundleName, assetPath));
        }

        /// <summary>Only for a bundle already loaded (preloaded); throws otherwise.</summary>
        public T LoadAssetSync<T>(string assetBundleName, string assetPath) where T : UnityEngine.Object
        {
            AssetBundle bundle;
            if (!_loaded.TryGetValue(assetBundleName, out bundle))
            {
                throw new InvalidOperationException("Asset bundle not loaded: " + assetBundleName);
            }
            return LoadAsset<T>(bundle, assetBundleName, assetPath);
        }

        public IEnumerator PreloadAssetBundle(string assetBundleName, DownloadMonitor monitor)
        {
            return LoadBundleRoutine(assetBundleName, monitor);
        }

        public void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects)
        {
            AssetBundle bundle;
            if (_loaded.TryGetValue(assetBundleName, out bundle))
            {
                // Removed before the Unload call, so the table never lists a bundle that has
                // already been unloaded.
                _loaded.Remove(assetBundleName);
                bundle.Unload(unloadAllLoadedObjects);
            }
        }

        private static T LoadAsset<T>(AssetBundle bundle, string assetBundleName, string assetPath) where T : UnityEngine.Object
        {
            var asset = bundle.LoadAsset<T>(assetPath);
            if (asset == null)
            {
                throw new AssetNotFoundException(assetPath + " not found in asset bundle " + assetBundleName);
            }
            return asset;
        }

        private IEnumerator<AssetBundle> LoadBundle(string assetBundleName, DownloadMonitor monitor)
        {
            // When the routine ends the bundle is in the table, from this run or an earlier one,
            // and is read back from there.
            return new Routine<AssetBundle>(LoadBundleRoutine(assetBundleName, monitor).ContinueWith(() => Coroutines.Coroutines.Yield(_loaded[assetBundleName])));
        }

        /// <summary>
        /// Each nested lookup is yielded (run inline) and its result read from its Current.
        /// </summary>
        private IEnumerator LoadBundleRoutine(string assetBundleName, DownloadMonitor monitor)
        {
            if (_loaded.ContainsKey(assetBundleName))
            {
                // Also ends a recursion into a dependency that an earlier branch already loaded,
                // so a shared dependency is loaded once.
                yield break;
            }
            var dependencies = _resolver.GetDependencies(assetBundleName);
            yield return dependencies;
            foreach (var dependency in dependencies.Current)
            {
                yield return LoadBundleRoutine(dependency, monitor);
            }
            var bundleInfo = _resolver.Resolve(assetBundleName);
            yield return bundleInfo;
            var bundle = _loader.LoadAssetBundle(bundleInfo.Current, monitor);
            yield return bundle;
            _loaded[assetBundleName] = bundle.Current;
        }
    }
}
