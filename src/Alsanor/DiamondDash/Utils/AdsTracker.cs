/*
 * Sends one ad tracking event under a caller-chosen call name. The ad is timed from OnAdStarted,
 * and the gap since the last OnAdFinished is also reported. The origin and timestamps persist
 * between events, and missing values are sent as the string NULL.
 */
using System;
using Alsanor.Tracking;
using UnityEngine;

namespace Alsanor.DiamondDash.Utils
{
	public class AdsTracker
	{
		private DateTime _adStartedTime;
		private DateTime _adFinishedTime;
		private string _trackingOrigin;

		private readonly string _trackingCallName;

		public AdsTracker(string trackingCallName)
		{
			_trackingCallName = trackingCallName;
		}

		public void SetTrackingOrigin(string trackingOrigin)
		{
			_trackingOrigin = trackingOrigin;
		}

		public void OnAdStarted()
		{
			_adStartedTime = DateTime.UtcNow;
		}

		public void OnAdFinished()
		{
			_adFinishedTime = DateTime.UtcNow;
		}

		// Note: Provider is always Fyber at this point!
		public void TrackEvent(string userAction, bool sendAdDuration, int? currentDailyViews = null, int? maxDailyViews = null)
		{
			int? adDuration = null;
			int? deltaTime = null;

			if(sendAdDuration)
			{
				// Measured from the start up to now, not to the finish time, and clamped at zero.
				// For example, 30.6 seconds becomes 31.
				adDuration = Mathf.Max(0, Convert.ToInt32((DateTime.UtcNow - _adStartedTime).TotalSeconds));
			}

			// A default timestamp means no ad has finished yet, so deltatime is sent as NULL.
			if(_adFinishedTime != default(DateTime))
			{
				deltaTime = Mathf.Max(0, Convert.ToInt32((DateTime.UtcNow - _adFinishedTime).TotalSeconds));
			}

			var trackingData = new System.Collections.Generic.Dictionary<string, object>
			{
				{ "currentviewcap", (currentDailyViews.HasValue && maxDailyViews.HasValue) ? (maxDailyViews - currentDailyViews).ToString() : "NULL"},
				{ "dailyviewcap", maxDailyViews.HasValue ? maxDailyViews.ToString() : "NULL"},
				{ "orgn", string.IsNullOrEmpty(_trackingOrigin) ? "NULL" : _trackingOrigin },
				{ "provider", "fyber" },
				{ "user_action", userAction },
				{ "adtime", adDuration.HasValue ? adDuration.ToString() : "NULL"},
				{ "deltatime", deltaTime.HasValue ? deltaTime.ToString() : "NULL"}
			};

			Tracking.Tracking.Track(_trackingCallName, trackingData);
		}
	}
}
