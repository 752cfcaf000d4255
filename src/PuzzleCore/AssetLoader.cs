/*
 * Keeps one static registry of asset proxies keyed by id, extension and type, and routes loads to
 * the single active loader subclass, which supplies the synchronous and asynchronous backend.
 * Proxies are registered first, through LoadLater or the register helpers during level
 * initialization. LoadAllAsync then fills them in bulk, and any proxy still empty when read is
 * loaded synchronously with a warning. Loading a component also fills a GameObject proxy for the
 * same asset, so other component types can later be taken from it without another load. Release
 * and ReleaseAll empty proxies, remove them from the registry and hand unloading to the backend.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace PuzzleCore {

	/// <summary> Provides access to a certain type of asset source. Synchronous and asynchronous versions available. You must enable
	/// one progression of Features that inherit from AssetLoader for the app to work. Multiple AssetLoaders for one app will result in an exception</summary>
	public abstract class AssetLoader : Feature {
		/// <summary>
		/// Turns off the warning Load prints when it has to fall back to a synchronous load.
		/// </summary>
		public static bool logWarningWhenLoadingSync = true;
		/// <summary>
		/// Shared by every loader instance. Keys come from GetKey, so the same asset requested as
		/// two types gets two separate proxies.
		/// </summary>
		protected static readonly Dictionary<string, IProxy> assets = new Dictionary<string, IProxy>();

		private Round _round;

		private Pool _pool;

		private Events _events;

		public AssetLoader() {
			// A second instance of the same loader type replaces the stored instance. An instance
			// of a different type throws, so only one backend can be active.
			if (instance != null && instance.GetType() != GetType()) {
				throw new System.Exception("Enable only one of the Features that inherit from AssetLoader.");
			}
			instance = this;
		}

		private Round round => _round ?? (_round = Injector.Get<Round>());
		private Pool pool => _pool ?? (_pool = Injector.Get<Pool>());
		private Events events => _events ?? (_events = Injector.Get<Events>());

		static AssetLoader instance;
		static readonly System.Type gameObjectType = typeof(GameObject);
		static readonly System.Type componentType = typeof(Component);
		static AssetLoader GetInstance() {
			return instance;
		}

		protected abstract IEnumerator<OptionalResult<T>> DoLoadAsync<T>(IProxy proxy) where T : Object;
		protected abstract T DoLoad <T>(IProxy proxy) where T : Object;

		protected virtual void DoUnloadAsset(IProxy proxy, bool unloadAssetBundleIfLastAsset) { }

		protected virtual void DoUnloadAll(bool unloadAssets) { }

		[Priority(100)]
		public void OnLevelInitialized() {
			// Scratch entity reused for each spawning entry. InitItem fills its type and prefab
			// from the definition, so the view proxy can be registered without spawning anything.
			var e = new Entity();
			for (int j = 0; j < pool.entities.Count; j++) {
				Entity entity = pool.entities[j];
				// Only pool entities that have a type get a view proxy.
				if (entity.type != null) {
					RegisterEntityViewAssetProxy(entity);
				}
			}

			for (int i = 0; i < round.currentLevel.spawningSets.Count; i++) {
				SpawningSet set = round.currentLevel.spawningSets[i];
				for (int j = 0; j < set.entries.Count; j++) {
					SpawningSet.Entry entry = set.entries[j];
					e.definition = entry.definition;
					events.InitItem(e);
					if (e.type != null) {
						RegisterEntityViewAssetProxy(e);
					}
				}
			}

			for (int i = 0; i < round.objectiveProgress.Count; i++) {
				// Objective art is optional: with ignoreAssetNotFound set, LoadAllAsync loads
				// these proxies with assertLoaded false.
				Objective.ProxyForObjectiveSprite(round.objectiveProgress[i]).ignoreAssetNotFound = true;
				Objective.ProxyForObjectiveEntityTypeGameObject(round.objectiveProgress[i]).ignoreAssetNotFound = true;
			}

			//only preload assets from the level JSON, everything else will be loaded either synchoronously or asynchronously later on in the loading flow
			events.RegisterAssetProxiesToPreload();
		}

		public IEnumerator OnLoadAssets() {
			// Loads every registered proxy that has not finished, then raises AssetsLoaded.
			return LoadAllAsync().OnComplete(events.AssetsLoaded);
		}
		
		//we expose DownloadMonitor and not {float download, float max} so we can pass
		//dowload progress bubbling through events later on ans pass to services
		public IEnumerator OnPreloadAssetBundles(DownloadMonitor monitor) {
			return PreloadAssetBundles(monitor);
		}

		public virtual IEnumerator PreloadAssetBundles(DownloadMonitor monitor) {
			return Coroutines.Empty();
		}

		// Load assets automatically from GameObject without considering its components, but their scripts have to implement:
		// T asset { get { return AssetLoader.Load<T>(assetId); } }
		public static AssetProxy<GameObject> LoadLater(string id, string extension = ".prefab", bool ignoreAssetNotFound = false) {
			return LoadLater<GameObject>(id, extension, ignoreAssetNotFound);
		}

		/// <summary>
		/// Returns the registered proxy for the key or creates one, so repeated calls share a
		/// proxy. For a component type whose GameObject proxy has already finished loading, the new
		/// proxy is filled at once from GetComponent&lt;T&gt; and takes that proxy's bundle name.
		/// Otherwise it starts empty and waits for a load.
		/// </summary>
		public static AssetProxy<T> LoadLater<T>(string id, string extension = ".prefab", bool ignoreAssetNotFound = false) where T : Object {
			IProxy proxy;
			var type = typeof(T);
			var key = GetKey(id, extension, type);
			if (!assets.TryGetValue(key, out proxy)) {
				if (componentType.IsAssignableFrom(type) && assets.TryGetValue(GetKey(id, extension, gameObjectType), out proxy) && proxy.finishedLoading) {
					var p = new AssetProxy<T> {
						assetId = id,
						extension = extension,
						assetBundleName = proxy.assetBundleName
					};
					p.SetAsset(((GameObject)proxy.GetAsset()).GetComponent<T>());
					proxy = p;
				} else {
					proxy = new AssetProxy<T> { assetId = id, extension = extension, ignoreAssetNotFound = ignoreAssetNotFound };
				}
				assets[key] = proxy;
			}
			try {
				return (AssetProxy<T>)proxy;
			} catch {
				Debug.LogErrorFormat("Casting exception for proxy {0}. Has Type {1}, tried casting to {2}", proxy.assetId, proxy.type, typeof(T));
				throw;
			}
		}

		/// <summary>
		/// For example, ("Entities/Gem", ".prefab", typeof(GameObject)) gives
		/// "Entities/Gem.prefabUnityEngine.GameObject". A null type gives just
		/// "Entities/Gem.prefab", which Release uses as a prefix.
		/// </summary>
		public static string GetKey(string id, string extension, System.Type type) {
			return id + extension + type;
		}

		/// <summary>
		/// Registers the proxy without loading it. The return value says whether it has finished,
		/// and the asset may still be null even when it has.
		/// </summary>
		public static bool TryGet<T>(string id, out T asset, string extension = ".prefab") where T : Object {
			var proxy = LoadLater<T>(id, extension, false);
			asset = proxy.GetAsset();

			return proxy.finishedLoading;
		}

		/// <summary>
		/// Loads synchronously if needed and returns true only for a non-null asset.
		/// </summary>
		public static bool TryLoad<T>(string id, out T asset, string extension = ".prefab") where T : Object {
			asset = Load<T>(id, extension, false);
			return asset != null;
		}

		public static T Load<T>(string id, string extension = ".prefab", bool assertLoaded = true) where T : Object {
			return Load(LoadLater<T>(id, extension), assertLoaded);
		}

		public static  T Load<T>(AssetProxy<T> proxy, bool assertLoaded = true) where T : Object {
			// AssignAsset marks the proxy finished even with a null asset, so a failed sync load
			// is not retried on later calls.
			if (!proxy.finishedLoading) {
				if (logWarningWhenLoadingSync) {
					Debug.LogWarningFormat("Asset {0} (type: {1}) hasn't been preloaded, will try to load it synchronosuly", proxy.assetId, proxy.type);
				}
				var asset = GetInstance().DoLoad<T>(proxy);
				AssignAsset(proxy, asset, assertLoaded);
			}

			return proxy.GetAsset();
		}

		public static IEnumerator LoadAllAsync() {
			// The values are copied with ToArray first because AssignAsset can add GameObject
			// proxies to the dictionary while loads complete. Each proxy's assertLoaded is the
			// inverse of its ignoreAssetNotFound.
			return Coroutines.StartAllAndAwait(assets.Values.ToArray().Where(p => !p.finishedLoading), p => LoadAsync(p, !p.ignoreAssetNotFound));
		}

		public static IEnumerator<IProxy> LoadAsync(IProxy proxy, bool assertLoaded) {
			// Loads as the base Object type. An empty result becomes null through ValueOrDefault,
			// and the proxy's own SetAsset casts the asset to its type.
			return GetInstance().DoLoadAsync<Object>(proxy).ContinueWith(result => {
				return AssignAsset(proxy, result.ValueOrDefault, assertLoaded);
			});
		}

		static IProxy AssignAsset(IProxy proxy, Object asset, bool assertLoaded) {
			if (assertLoaded && asset == null) {
			}

			// A loaded component also fills the GameObject proxy for the same id and extension,
			// creating it if needed. LoadLater can later derive other components from that proxy.
			if (asset != null && componentType.IsAssignableFrom(proxy.type)) {
				string keyWithoutType = GetKey(proxy.assetId, proxy.extension, gameObjectType);
				IProxy gameObjectProxy;
				if (!assets.TryGetValue(keyWithoutType, out gameObjectProxy)) {
					gameObjectProxy = new AssetProxy<GameObject> { assetId = proxy.assetId, extension = proxy.extension, assetBundleName = proxy.assetBundleName };
					assets[keyWithoutType] = gameObjectProxy;
				}
				gameObjectProxy.SetAsset(((Component)asset).gameObject);
			}
			proxy.SetAsset(asset);

			return proxy;
		}

		public static bool Has<T>(string id, string extension = ".prefab") where T : Object {
			return assets.ContainsKey(GetKey(id, extension, typeof(T)));
		}

		public static void Release(IProxy proxy, bool unloadAssetBundleIfLastAsset) {
			// Removal comes before the backend call so that DoUnloadAsset sees only the remaining
			// proxies.
			assets.Remove(proxy.key);
			proxy.SetAsset(null);
			if (componentType.IsAssignableFrom(proxy.type)) {
				//also make all component proxies local only
				string keyWithoutType = GetKey(proxy.assetId, proxy.extension, null);
				// keyWithoutType is id plus extension, a prefix of the key of every proxy for this
				// asset regardless of type. If exactly one such proxy is left, for example the
				// GameObject proxy made by AssignAsset, it is removed and emptied as well.
				var otherTypes = assets.Values.Where(p => p.key.StartsWith(keyWithoutType)).ToArray();
				if (otherTypes.Length == 1) {
					var p = otherTypes[0];
					assets.Remove(p.key);
					p.SetAsset(null);
				}
			}

			GetInstance().DoUnloadAsset(proxy, unloadAssetBundleIfLastAsset);
		}

		public static void ReleaseAll(bool unloadAssets) {
			// Emptied proxies stay marked finished with a null asset, so code still holding them
			// does not reload.
			foreach (var proxy in assets.Values) {
				proxy.SetAsset(null);
			}
			assets.Clear();
			GetInstance().DoUnloadAll(unloadAssets);
		}

		static void RegisterEntityViewAssetProxy(Entity e) {
			// Uses the entity's prefab name when set, otherwise its type name.
			RegisterEntityViewAssetProxy(e.prefab ?? e.type);
		}

		public static void RegisterEntityViewAssetProxy(string id) {
			// For example, id "Gem" registers "Entities/Gem.prefab" as an EntityView. An existing
			// registration is kept.
			var assetId = "Entities/" + id;
			var extension = ".prefab";
			var key = GetKey(assetId, extension, typeof(EntityView));
			if (!assets.ContainsKey(key)) {
				var proxy = new AssetProxy<EntityView> { assetId = assetId, extension = extension };
				assets[key] = proxy;
			}
		}

		/// <summary>
		/// Same as the EntityView variant, but registers the prefab as a plain GameObject.
		/// </summary>
		public static void RegisterEntityGameObjectAssetProxy(string id) {
			var assetId = "Entities/" + id;
			var extension = ".prefab";
			var key = GetKey(assetId, extension, typeof(GameObject));
			if (!assets.ContainsKey(key)) {
				var proxy = new AssetProxy<GameObject> { assetId = assetId, extension = extension };
				assets[key] = proxy;
			}
		}
	}
}
