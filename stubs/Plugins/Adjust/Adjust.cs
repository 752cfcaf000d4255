// Stand-in for the Adjust SDK for Unity (com.adjust.sdk Adjust, AdjustConfig, AdjustEvent): logs what it is asked to track; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Sandbox, Production }

	public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

	public class AdjustConfig
	{
		/// <summary>
		/// allowSuppressLogLevel is dropped in this stub, while the Adjust SDK keeps it so that the
		/// Suppress log level can be set.
		/// </summary>
		public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
		{
			this.appToken = appToken;
			this.environment = environment;
		}

		public string appToken { get; private set; }
		public AdjustEnvironment environment { get; private set; }
		public AdjustLogLevel logLevel { get; private set; }

		public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }
	}

	public class AdjustEvent
	{
		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

		public string eventToken { get; private set; }
		public double? revenue { get; private set; }
		public string currency { get; private set; }

		public void setRevenue(double amount, string currency)
		{
			revenue = amount;
			this.currency = currency;
		}
	}

	public static class Adjust
	{
		public static void addSessionCallbackParameter(string key, string value) { Debug.Log("[Adjust stand-in] session callback parameter " + key + "=" + value); }

		public static void addSessionPartnerParameter(string key, string value) { Debug.Log("[Adjust stand-in] session partner parameter " + key + "=" + value); }

		public static void start(AdjustConfig adjustConfig) { Debug.Log("[Adjust stand-in] start " + adjustConfig.environment); }

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Debug.Log("[Adjust stand-in] trackEvent " + adjustEvent.eventToken + (adjustEvent.revenue.HasValue ? " revenue " + adjustEvent.revenue + " " + adjustEvent.currency : ""));
		}
	}
}
