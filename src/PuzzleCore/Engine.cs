using System;
using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// The board's host object (one per scene, made from the "Engine" resource): the engine's
	/// clock, its log, and the switch for user input. Input is not recorded, so there is never a
	/// playback and a new stream keeps the level index it is given.
	/// </summary>
	public class Engine : MonoBehaviour
	{
		public static Engine instance;

		public EnginePrefs prefs = new EnginePrefs();

		/// <summary>
		/// The input module that feeds the board; the level editor swaps it for its own.
		/// </summary>
		public Behaviour inputModule;

		private static bool userInputActive = true;

		/// <summary>
		/// Game time in seconds, on the player's clock.
		/// </summary>
		public static float time
		{
			get { return Time.time; }
		}

		public static float deltaTime
		{
			get { return Time.deltaTime; }
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC.
		/// </summary>
		public static double epochTime
		{
			get { return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }
		}

		public static bool isPlayback
		{
			get { return false; }
		}

		public static bool isUserInputActive
		{
			get { return userInputActive; }
		}

		public static void Log(string tag, string message)
		{
			Debug.Log("[" + tag + "] " + message);
		}

		/// <summary>
		/// Logs under a tag and a sub-tag; the message is a format string for args.
		/// </summary>
		public static void Log(string tag, string subTag, string message, params object[] args)
		{
			Debug.Log("[" + tag + "] [" + subTag + "] " + (args.Length > 0 ? string.Format(message, args) : message));
		}

		/// <summary>
		/// Turns the board's input module on or off (off while the game is paused).
		/// </summary>
		public static void ActivateUserInput(bool active)
		{
			userInputActive = active;
			if (instance != null && instance.inputModule != null)
			{
				instance.inputModule.enabled = active;
			}
		}

		/// <summary>
		/// Starts a new input stream for the level and returns the level index it plays.
		/// </summary>
		public int CreateNewStream(int levelIndex)
		{
			return levelIndex;
		}

		private void Awake()
		{
			instance = this;
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
