using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Services.AssetBundleManager;
using Alsanor.Coroutines;

namespace PuzzleCore {
	public class StandardAssetBundleManagerFactory : Feature {
		public IAssetBundleManagerFactory OnGetAssetBundleManagerFactory() {
			return new Factory();
		}

		public class Factory : IAssetBundleManagerFactory {
			public IEnumerator<IAssetBundleManager> CreateManager() {
				// The manager is built from the global manifest; this setup is started as a
				// coroutine by the caller.
				return GlobalManifestAssetBundleManagerFactory.SetupManager();
			}
		}

	}
}
