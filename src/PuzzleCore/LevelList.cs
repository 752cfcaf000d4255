/*
 * Loads the level list from JSON through Unity's JsonUtility, reading either a Resources text
 * asset at the configured path or a file. Deserialize throws unless formatVersion equals
 * FORMAT_VERSION (2). By default it drops inactive levels from the returned list in place.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PuzzleCore {
	[System.Serializable]
	public class LevelList : Model {
		public const int FORMAT_VERSION = 2;

		public List<Level> levels;
		public int formatVersion = 1;
	}

	public static class LevelListHelper {
		public static List<Level> Open(bool onlyActiveLevels = true) {
			var config = Injector.Get<Configuration>();
			var textAsset = Resources.Load<TextAsset>(config.core.LevelPathInsideResources);
			return Deserialize(textAsset.text, onlyActiveLevels);
		}

		public static List<Level> OpenFromFile(string path, bool onlyActiveLevels = true) {
			var json = File.ReadAllText(path);
			return Deserialize(json, onlyActiveLevels);
		}

		public static List<Level> Deserialize(string json, bool onlyActiveLevels = true) {
			var container = JsonUtility.FromJson<LevelList>(json);

			if (container.formatVersion != LevelList.FORMAT_VERSION) {
				throw new System.Exception("Outdated json! Please run migration under PuzzleCore/Migration");
			}

			var levels = container.levels;

			if (onlyActiveLevels) {
				// Loops backward so that RemoveAt does not shift entries that are still to be
				// checked.
				for (int i = levels.Count - 1; i >= 0; i--) {
					if (!levels[i].active) {
						levels.RemoveAt(i);
					}
				}
			}

			return levels;
		}
	}
}
