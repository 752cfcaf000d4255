/*
 * Loads assets out of asset bundles for the shared AssetLoader registry. Each request is matched
 * to a bundle mapping from the core configuration, and the file path is built from that mapping's
 * base path. The bundle manager then loads the file, and a GameObject is narrowed to the requested
 * component type. The manager is held as a future that is created on the first async load or
 * preload, so synchronous loads only succeed once that future has finished. Unloading checks the
 * shared registry and drops a bundle once no registered proxy still refers to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace PuzzleCore {
	public class AssetBundleManagerLoader : AssetLoader {

		Configuration _configuration;

		Events _events;

		/// <summary>
		/// Future for the bundle manager. It stays null until the injecting constructor, an async
		/// load or a preload fills it.
		/// </summary>
		Future<IAssetBundleManager> manager;

		public AssetBundleManagerLoader() : base() {
		}

		public AssetBundleManagerLoader(IAssetBundleManager manager) : base() {
			this.manager = Future.FromResult(manager);
		}

		/// <summary>
		/// Resolved from the Injector on first access and cached afterwards.
		/// </summary>
		Configuration configuration => _configuration ?? (_configuration = Injector.Get<Configuration>());
		Events events => _events ?? (_events = Injector.Get<Events>());

		protected override IEnumerator<OptionalResult<T>> DoLoadAsync<T> (IProxy proxy) {
			Configuration.AssetBundleMapping mapping = configuration.core.GetAssetBundleMappingForAssetPath (proxy);
			if (mapping == null) {
				// An asset with no bundle mapping resolves to an empty result instead of failing,
				// so the caller records it as loaded with no asset.
				return Coroutines.Yield(OptionalResult<T>.None);
			}
			proxy.assetBundleName = mapping.assetBundleName;

			// A missing asset inside the bundle becomes an empty result; other exceptions are not
			// caught here.
			return GetAssetBundleManager ()
				.ContinueWith ((IAssetBundleManager m) => m.LoadAssetAsync<UnityEngine.Object> (mapping.assetBundleName, GetFullPath (proxy, mapping.basePath)))
				.ContinueWith ((UnityEngine.Object a) => OptionalResult.Create (GetRequestedAsset<T> (proxy, a) ) )
				.Catch ((AssetNotFoundException e) => OptionalResult<T>.None);
		}

		protected override T DoLoad<T> (IProxy proxy) {
			Configuration.AssetBundleMapping mapping = configuration.core.GetAssetBundleMappingForAssetPath (proxy);
			if (mapping == null) {
				return null;
			}

			// The synchronous path never creates the manager itself. Until an async load or a
			// preload has completed the future, every sync load returns null.
			bool managerAlreadyAvailable = manager != null && manager.IsCompleted && manager.Result != null;
			if (!managerAlreadyAvailable) {
				return null;
			}

			proxy.assetBundleName = mapping.assetBundleName;
			try {
				UnityEngine.Object asset = manager.Result.LoadAssetSync<UnityEngine.Object> (proxy.assetBundleName, GetFullPath (proxy, mapping.basePath));
				return GetRequestedAsset<T> (proxy, asset);
			} catch (AssetNotFoundException) {
				return null;
			}
		}

		string GetFullPath (IProxy proxy, string mappingBasePath) {
			// For example, basePath "Assets/Bundles/", assetId "Entities/Gem" and extension
			// ".prefab" give "Assets/Bundles/Entities/Gem.prefab". With an empty basePath the
			// configured AssetBasePath is used instead.
			return (string.IsNullOrEmpty (mappingBasePath) ? configuration.core.AssetBasePath : mappingBasePath) + proxy.assetId + proxy.extension;
		}

		IEnumerator<IAssetBundleManager> GetAssetBundleManager () {
			// The first caller decides the source: an injected manager is used as is, otherwise
			// one is created through the factory returned by the GetAssetBundleManagerFactory
			// event. Later calls await the same future.
			if (manager == null) {
				if (Injector.Has<IAssetBundleManager> ()) {
					manager = Future.FromResult (Injector.Get<IAssetBundleManager> ());
				} else {
					manager = Coroutines.Start (events.GetAssetBundleManagerFactory ().CreateManager ());
				}
			}
			return manager.Await ();
		}

		T GetRequestedAsset<T> (IProxy proxy, UnityEngine.Object asset) where T : UnityEngine.Object {
			GameObject go = asset as GameObject;
			// Bundles are loaded as plain Objects, so a prefab requested as a component type is
			// converted with GetComponent, which yields null when the prefab lacks that component.
			if (go != null && proxy.type != typeof(GameObject)) {
				return go.GetComponent (proxy.type) as T;
			}
			return asset as T;
		}

		protected override void DoUnloadAsset (IProxy proxy, bool unloadAssetBundleIfLastAsset) {
			// Release removes the proxy from the registry before calling this, so the scan only
			// sees the assets that remain.
			if (unloadAssetBundleIfLastAsset && NoAssetsFromAssetBundleLeft (proxy.assetBundleName)) {
				manager.Result.UnloadAssetBundle (proxy.assetBundleName, true);
			}
		}

		bool NoAssetsFromAssetBundleLeft (string assetBundleName) {
			// Proxies never mapped to a bundle have no bundle name and never trigger an unload.
			if (assetBundleName == null) {
				return false;
			}

			foreach (var pair in assets) {
				if (pair.Value.assetBundleName == assetBundleName) {
					return false;
				}
			}
			return true;
		}

		protected override void DoUnloadAll (bool unloadAssets) {
			// Unloads every configured bundle, whether or not any of its assets were loaded.
			foreach (var bundle in configuration.core.assetBundleMappings) {
				manager.Result.UnloadAssetBundle (bundle.assetBundleName, unloadAssets);
			}
		}

		public override IEnumerator PreloadAssetBundles (DownloadMonitor monitor) {
			// Once the manager is ready, all mapped bundles are preloaded concurrently, sharing
			// one progress monitor.
			return GetAssetBundleManager ().ContinueWith ((IAssetBundleManager m) => 
				Coroutines.StartAllAndAwait(configuration.core.assetBundleMappings, (Configuration.AssetBundleMapping mapping) => 
					m.PreloadAssetBundle(mapping.assetBundleName, monitor)
				)
			);
		}
	}
}
