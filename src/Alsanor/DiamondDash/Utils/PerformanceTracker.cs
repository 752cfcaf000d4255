using System;
using UnityEngine;

namespace Alsanor.DiamondDash.Utils
{
	public class PerformanceTrackerResult
	{
		public PerformanceTrackerData data;
		public bool wasInvalid;
		public float duration;
		public float highestFrameTime;
		public float aboveThresholdRatio;

		public void WriteToLog()
		{
			#if ENABLE_ALSANOR_LOGGING
			string message = string.Format(
				"Operation [{0}] | param [{1}] | duration [{2}] | highest_frame_time [{3}] | above_threshold_ratio [{4}]",
				data.operation, data.parameter, duration, highestFrameTime, aboveThresholdRatio
			);

			DiamondDash.Foundation.WooDebug.LogInternal(
				DiamondDash.Foundation.WooDebug.Category.PERFORMANCE,
				message);
			#endif
		}
	}

	public class PerformanceTrackerData
	{
		public string operation = "not set";
		public string parameter = string.Empty;

		/// <summary>
		/// in seconds. Equals to 1/FPS.
		/// </summary>
		public float threshold = 0.1f;

		public static PerformanceTrackerData WithParameter(string operation, string parameter)
		{
			return new PerformanceTrackerData
			{
				operation = operation,
				parameter = parameter
			};
		}
	}

	public class PerformanceTracker : MonoBehaviour
	{
		public PerformanceTrackerData data;

		private int _totalFrames;
		private int _framesAboveThreshold;
		private float _highestFrameTime;
		private DateTime _timeStarted;
		private bool _wasInvalid;
		private static GameObject _sharedGameObject;

		public static PerformanceTracker Run (PerformanceTrackerData data)
		{
			EnsureGameObjectExists ();
			PerformanceTracker perf = _sharedGameObject.AddComponent<PerformanceTracker>();
			perf.data = data;
			return perf;
		}

		static private void EnsureGameObjectExists()
		{
			if (_sharedGameObject == null) {
				_sharedGameObject = new GameObject("PerformanceTrackers");
				DontDestroyOnLoad(_sharedGameObject);
			}
		}

		protected void Awake()
		{
			_timeStarted = DateTime.UtcNow;
		}

		protected void Update()
		{
			float currentFrameTime = Time.unscaledDeltaTime;

			if(currentFrameTime > _highestFrameTime)
			{
				_highestFrameTime = currentFrameTime;
			}
			if(currentFrameTime > data.threshold)
			{
				_framesAboveThreshold ++;
			}
			_totalFrames ++;
		}

		protected void OnApplicationPause(bool pauseStatus)
		{
			_wasInvalid = true;
		}

		public PerformanceTrackerResult StopTracker()
		{
			float duration = (float)DateTime.UtcNow.Subtract(_timeStarted).TotalSeconds;
			float aboveThresholdRatio = (float)_framesAboveThreshold / _totalFrames;

			PerformanceTrackerResult result = new PerformanceTrackerResult
			{
				data = data, duration = duration, highestFrameTime = _highestFrameTime,
				aboveThresholdRatio = aboveThresholdRatio,
				wasInvalid = _wasInvalid
			};

			Destroy(this);
			return result;
		}
	}
}
