/*
 * Holds one asset of type T together with its registry key and loading state. It exposes the asset
 * typed, and also through IProxy for the untyped loader code. A proxy counts as finished as soon
 * as any asset is set, including null.
 */
using System;
using UnityEngine;

namespace PuzzleCore {
	/// IProxy for a generic Object from the Resources folder.
	public class AssetProxy<T> : IProxy<T>
	where T : UnityEngine.Object {
		protected string _key;

		public Type type { get { return typeof(T); } }
		public string assetId { get; set; }
		public string extension { get; set; }

		public T asset { get; private set; }

		public bool finishedLoading { get; private set; }

		public void SetAsset(T asset) {
			this.asset = asset;
			finishedLoading = true;
		}

		public T GetAsset() {
			return asset;
		}

		void IProxy.SetAsset(UnityEngine.Object asset) {
			// An asset of the wrong type logs the id and both types, then rethrows.
			try {
				SetAsset((T)asset);
			} catch (Exception) {
				Debug.LogError("Could not cast " + assetId + " of type " + asset.GetType() + " to " + typeof(T));
				throw;
			}
		}

		UnityEngine.Object IProxy.GetAsset() {
			return asset;
		}

		/// <summary>
		/// The key is computed once, on first read; later changes to assetId or extension do not
		/// change it.
		/// </summary>
		public string key { get { return _key ?? (_key = AssetLoader.GetKey(assetId, extension, type)); } }

		public bool ignoreAssetNotFound { get; set; }
		public string assetBundleName { get; set; }

		public static implicit operator T(AssetProxy<T> obj) {
			// Reading through the implicit conversion before loading throws instead of returning
			// null.
			if (!obj.finishedLoading) {
				throw new Exception($"Asset {obj.assetId} (type: {obj.type}) hasn't finished loading. Make sure to load asset before accessing it.");
			}
			return obj.asset;
		}
	}
}
