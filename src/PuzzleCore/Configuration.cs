/*
 * Loads the core settings from the Settings/Core JSON text asset in Resources when the model is
 * constructed. It answers two path questions from them: which asset bundle mapping covers a
 * proxy's asset path, and where the level path sits relative to its Resources folder.
 */
using System;
using System.IO;
using UnityEngine;

namespace PuzzleCore {

    [Global]
    public class Configuration : Model {
		public Core core;

		public Configuration() {
			var json = Resources.Load<TextAsset>("Settings/Core").text;
			core = JsonUtility.FromJson<Core>(json);
		}

		[System.Serializable]
		public class AssetBundleMapping {
			public string assetBundleName;
			public string[] relativeAssetPaths;
			public string basePath;
		}

		public class Core {
			public int powerUpChargerValue;
			public string defaultBoardBackgroundPath;
			public string levelPath;
			/// <summary>
			/// Defaults to empty, so lookups find no mapping rather than fail when the JSON omits
			/// the list.
			/// </summary>
			public AssetBundleMapping[] assetBundleMappings = Array<AssetBundleMapping>.Empty;
			public PowerUpConfig defaultPowerUpConfig = new PowerUpConfig();
			public AnimationConfig animations;
			[SerializeField] string assetBasePath;

			public string AssetBasePath {
			get {
				// Adds a trailing '/' so paths can be appended directly; an empty or missing value
				// stays empty.
				return !string.IsNullOrEmpty (assetBasePath)
					? Extensions.EnsureTrailingDirectorySeparatorChar (assetBasePath, '/')
					: string.Empty;
			}
		}

		public AssetBundleMapping GetAssetBundleMappingForAssetPath (IProxy proxy)
		{
			if (assetBundleMappings == null) {
				return null;
			}
			string assetPath = proxy.assetId + proxy.extension;
			for (int i = 0; i < assetBundleMappings.Length; i++) {
				AssetBundleMapping mapping = assetBundleMappings[i];
				for (int k = 0; k < mapping.relativeAssetPaths.Length; k++) {
					string path = mapping.relativeAssetPaths[k];
					bool isWildcard = path[path.Length-1] == '*';
					if ((isWildcard && assetPath.StartsWith (path.Substring (0, path.Length - 1))) || assetPath == path) {
						proxy.assetBundleName = assetPath;
						return mapping;
					}
				}
			}
			Debug.LogWarning ("Could not determine AssetBundle Mapping for asset " + proxy.assetId);
			return null;
		}

			public string LevelPathInsideResources {
				get {
					string levelFolderName = Path.GetFileNameWithoutExtension(levelPath);
					var dir = new FileInfo (levelPath).Directory;
					// For example, "Assets/Resources/Levels/L1.json" gives "Levels/L1". Directory
					// names are prepended while walking up, until a folder named Resources or the
					// root is reached.
					while (dir.Name != "Resources" && dir.Parent != null) {
						levelFolderName = dir.Name + "/" + levelFolderName;
						dir = dir.Parent;
					}
					return levelFolderName;
				}
			}
		}
    }
}
