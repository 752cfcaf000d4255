// Stand-in for UnityEngine.Time: a clock advanced by PlayerLoop, 1/60 s a frame, so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		public const float FrameSeconds = 1f / 60f;

		public static float timeScale { get; set; } = 1f;

		public static int frameCount { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float time { get; private set; }

		public static float realtimeSinceStartup { get { return unscaledTime; } }

		public static float deltaTime { get { return FrameSeconds * timeScale; } }

		public static float unscaledDeltaTime { get { return FrameSeconds; } }

		internal static void Advance()
		{
			frameCount++;
			unscaledTime += FrameSeconds;
			time += deltaTime;
		}

		internal static void Reset()
		{
			timeScale = 1f;
		}
	}
}
