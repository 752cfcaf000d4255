/*
 * Persists User.State as JSON in user.json under Application.persistentDataPath. Save logs
 * failures as warnings instead of throwing. Open(string) returns a default state for empty text,
 * or when parsing throws, in which case it logs the error.
 */
using System;
using System.IO;
using UnityEngine;

namespace PuzzleCore {
	public class User {
		[System.Serializable]
		public class State {
			public int currentLevelIndex;
			public bool audioEnabled;
			/// <summary>
			/// This is a property, which JsonUtility does not write, so only the two fields reach
			/// the file.
			/// </summary>
			public GameResult gameResult { get; set; }
		}

		public State state;
	}

	public static class UserStateHelper {
		private const string FILENAME = "/user.json";

		public static void Save(User.State userState) {
			try {
				var json = Serialize(userState);
				File.WriteAllText(Application.persistentDataPath + FILENAME, json);
			} catch (Exception exception) {
				Debug.LogWarning($"Saving user state failed {exception}");
			}
		}

		public static string Serialize(User.State userState) {
			return JsonUtility.ToJson(userState);
		}

		public static User.State Deserialize(string json) {
			return JsonUtility.FromJson<User.State>(json);
		}

		public static void Reset() {
			File.Delete(Application.persistentDataPath + FILENAME);
		}

		public static User.State Open() {
			// File.ReadAllText throws when the file is missing; only parse errors are caught,
			// inside Open(json).
			var json = File.ReadAllText(Application.persistentDataPath + FILENAME);
			return Open(json);
		}

		public static User.State Open(string json) {
			if (json != string.Empty) {
				try {
					return Deserialize(json);
				} catch (Exception exception) {
					Debug.LogError($"Failed to open user state! State: \n {json}\n{exception}");
					return new User.State();
				}
			}
			return new User.State();
		}
	}
}
