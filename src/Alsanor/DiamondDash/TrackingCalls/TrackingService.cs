/*
 * Configures the shared Tracking library for the app and sends a few game-specific events through
 * it. Initialize must run first. It sets the endpoint and environment, runs a one-time tracking
 * migration, and installs a session hook that blocks every session call. OnApplicationReady later
 * registers a parameter provider, sets the Facebook user id and swaps in a hook that lets session
 * calls through. Reset undoes the provider registration. SetupLaunchPerformanceTracker and
 * OnLaunchFinished measure bootstrap and report it as a perf event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;
using Alsanor.Legal;
using Alsanor.DiamondDash.Migration;
using Alsanor.Tracking;
using Alsanor.Tracking.Parameters;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;

using Environment = Alsanor.Tracking.Parameters.Environment;

namespace Alsanor.DiamondDash.TrackingCalls
{
	using Tracking = Alsanor.Tracking.Tracking;

	public class TrackingService
	{
		// INJECTS

		[Inject]
		private Injector _injector;

		[Inject]
		private IFacebookManager _facebookManager;

		[Inject]
		private WeeklyTournamentModel _wtModel;

		private PerformanceTracker _bootstrapPerformanceTracker;
		private IParameterProvider _trackingParametersProvider;

		// INIT

		public TrackingService ()
		{
		}

		public void Initialize ()
		{
			Tracking.Init ("t.tracker.example/ddua/w");

			// Production maps to Release and staging to Staging; every other environment value
			// falls through to CI.
			if (SbsEnvironment.Env == SbsEnvironment.Type.PRODUCTION)
			{
				Tracking.Environment = Environment.Release;
			}
			else if (SbsEnvironment.Env == SbsEnvironment.Type.STAGING)
			{
				Tracking.Environment = Environment.Staging;
			}
			else // DEVELOPMENT OR TEST
			{
				Tracking.Environment = Environment.CI;
			}

			// Both old launch calls are marked as sent before DidMigrateTracking is called, so a
			// migrated install does not report them as new launches.
			if (NativeClientMigration.NeedsMigrateTracking())
			{
				// mark old launch calls as sent
				Tracking.MarkAsSent("apa");
				Tracking.MarkAsSent("macd");
				NativeClientMigration.DidMigrateTracking();
			}

			// handle app lifecycle (session, etc.)
			Tracking.roundTracker.StartLifecycle(Tracking.persistentDataPath);

			// Here we need to delay the call to session start until the application is ready (after bootstrap).
			// Otherwise we cannot get the username when building the session call.
			Tracking.onSessionStart = OnSessionStartDelayUntilAppIsReady;
		}

		public void OnApplicationReady()
		{
			// GDPR parameters (client side)
			_trackingParametersProvider = new TrackingParametersProvider();
			// The provider is injected before it is registered, so its injected fields are already
			// set when Tracking holds it.
			_injector.Inject(_trackingParametersProvider);
			Tracking.AddParameterProvider(_trackingParametersProvider);

			// Tracking.Init() must be called before accessing facebookManager
			if (_facebookManager.MainUser != null)
			{
				Tracking.facebookUserId = _facebookManager.MainUser.UserId;
			}

			// This hook is replaced last, so session calls stay blocked until the provider and
			// Facebook id are in place.
			Tracking.onSessionStart = OnSessionStart;
		}

		public void Reset()
		{
			// The null check lets Reset run before OnApplicationReady, or twice, without error.
			if (_trackingParametersProvider != null)
			{
				Tracking.RemoveParameterProvider(_trackingParametersProvider);
			}
			_trackingParametersProvider = null;
		}

		// TRACKING CALLS

		private static bool OnSessionStartDelayUntilAppIsReady(Dictionary<string, object> data)
		{
			// session tracking blocked during bootstrap
			return false;
		}

		/// <summary>
		/// Returning true lets the session call go out. The friends count is added only when a
		/// Facebook main user exists; otherwise the data passes through unchanged.
		/// </summary>
		private bool OnSessionStart(Dictionary<string, object> data)
		{
			if (_facebookManager.MainUser != null)
			{
				data ["friends_playing"] = _wtModel.GetOpponentsCount ().ToString ();
			}
			return true;
		}

		public void TrackGdprPopup(string action)
		{
			var trackingData = new Dictionary<string, object>
			{
				{ "action", action },
				{ "ltp_version", TermsLocalisation.CurrentVersion.ToString() },
			};
			Tracking.Track("ltp", trackingData);
		}

		public void TrackPerformance (PerformanceTrackerResult result)
		{
			// Seconds become milliseconds and the ratio becomes a percentage, both rounded. For
			// example, a duration of 2.5 gives dur 2500 and a ratio of 0.25 gives at 25.
			Dictionary<string, object> sendData = new Dictionary<string, object>(StringComparer.Ordinal)
			{
				//Data about the collection process itself
				{ "op", result.data.operation },
				{ "param", result.data.parameter },
				{ "dur", Mathf.RoundToInt(result.duration * 1000) },
				{ "hft", Mathf.RoundToInt(result.highestFrameTime * 1000) },
				{ "at", Mathf.RoundToInt(result.aboveThresholdRatio * 100) },
			};

			Tracking.Track("perf", sendData);
		}

		public void SetupLaunchPerformanceTracker()
		{
			// The launch parameter stays empty unless a native-client migration is pending, in
			// which case the measurement is tagged first_launch.
			string migrationLaunch = string.Empty;
			if(NativeClientMigration.NeedsMigration())
			{
				migrationLaunch = "first_launch";
			}

			_bootstrapPerformanceTracker = PerformanceTracker.Run(PerformanceTrackerData.WithParameter("launch", migrationLaunch));
		}

		public void OnLaunchFinished()
		{
			// If no tracker was set up or it was already reported, this does nothing. StopTracker
			// destroys the component, so the field is cleared afterwards.
			if(_bootstrapPerformanceTracker != null)
			{
				TrackPerformance(_bootstrapPerformanceTracker.StopTracker());
			}
			_bootstrapPerformanceTracker = null;
		}
	}
}
