/*
 * Loads assets from the Resources folder using the asset id and the proxy's type. The extension is
 * not part of the path, and no asset bundles are involved.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Coroutines;

namespace PuzzleCore {
	public class ResourcesLoader : AssetLoader {
		protected override IEnumerator<OptionalResult<T>> DoLoadAsync<T>(IProxy proxy) {
			return Coroutines.Yield<ResourceRequest>(Resources.LoadAsync(proxy.assetId, proxy.type)).ContinueWith(request => {
				return OptionalResult.Create((T)request.asset);
			});
		}

		protected override T DoLoad<T>(IProxy proxy) {
			return Resources.Load(proxy.assetId, proxy.type) as T;
		}
	}
}
