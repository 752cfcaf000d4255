// Stand-in for UnityEngine.Application, Screen, Input, SystemInfo and their enums: plain values for a desktop player.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Application
	{
		private static string _persistentDataPath;

		/// <summary>The folder of PlayerPrefs and saved files: the UNITY_PERSISTENT_DATA_PATH setting, else a folder under the system temp folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				return _persistentDataPath ?? (_persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
					?? Path.Combine(Path.GetTempPath(), "AlsanorPlayer"));
			}
			set { _persistentDataPath = value; }
		}

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		public static int targetFrameRate { get; set; } = -1;

		public static bool isPlaying { get { return true; } }

		public static bool isEditor { get { return false; } }

		/// <summary>
		/// Fixed at LinuxPlayer here, with isEditor always false and isPlaying always true, while
		/// Unity reports the platform and mode it is actually running in.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static string version { get; set; } = "1.0.0";

		public static string identifier { get { return "com.alsanor.diamonddash"; } }

		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		/// <summary>Reachability: the UNITY_OFFLINE setting, or a test, makes the player offline.</summary>
		public static NetworkReachability internetReachability { get; set; } =
			Environment.GetEnvironmentVariable("UNITY_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;

		public static event Action<string, string, LogType> logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		public static event Action quitting;

		/// <summary>
		/// Only logs the address, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		/// <summary>
		/// Unity shuts the player down after this call; this stub only raises quitting, sends
		/// OnApplicationQuit, saves PlayerPrefs and sets QuitRequested, leaving the stop to the
		/// host.
		/// </summary>
		public static void Quit()
		{
			quitting?.Invoke();
			PlayerLoop.Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		/// <summary>Set once the code asked to quit; the host stops its loop.</summary>
		public static bool QuitRequested { get; private set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Settable and starting at a portrait phone size, where Unity's width and height are
		/// read-only and report the real window.
		/// </summary>
		public static int width { get; set; } = 750;

		public static int height { get; set; } = 1334;

		public static float dpi { get; set; } = 326f;

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

		public static int sleepTimeout { get; set; }

		public static bool autorotateToPortrait { get; set; }

		public static bool autorotateToPortraitUpsideDown { get; set; }

		public static bool autorotateToLandscapeLeft { get; set; }

		public static bool autorotateToLandscapeRight { get; set; }

	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift = 304, LeftControl = 306, Mouse0 = 323 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static bool multiTouchEnabled { get; set; }

		/// <summary>
		/// Input here never reports touches, keys or mouse buttons, where Unity reads the device.
		/// </summary>
		public static int touchCount { get { return 0; } }

		public static bool mousePresent { get { return false; } }

		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key) { return false; }

		public static bool GetKeyDown(KeyCode key) { return false; }

		public static bool GetKeyUp(KeyCode key) { return false; }

		public static bool GetMouseButton(int button) { return false; }

	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		public static string deviceModel { get { return "StandInPlayer"; } }

		public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }

		/// <summary>
		/// Answers true for any format, where Unity asks the graphics device.
		/// </summary>
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}
}
