// Stand-in for the maker's crash-reporting library (Alsanor.Services.ErrorAnalytics): logs what it is asked and hands script exceptions to the callback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Services.ErrorAnalytics
{
	public static class ErrorAnalytics
	{
		private static Action<ParsedException> _callback;
		private static IParsedExceptionUpdater _updater;
		private static bool _hooked;

		public static readonly List<string> Breadcrumbs = new List<string>();

		public static void Init(string gameId, int maxBreadcrumbs, bool catchExceptions)
		{
			Debug.Log("ErrorAnalytics: init " + gameId);
			if (catchExceptions && !_hooked)
			{
				_hooked = true;
				UnityEngine.Application.logMessageReceived += OnLog;
			}
		}

		public static void SetExceptionCallback(Action<ParsedException> callback)
		{
			_callback = callback;
		}

		public static void SetParsedExceptionUpdater(IParsedExceptionUpdater updater)
		{
			_updater = updater;
		}

		public static void NotifyStart()
		{
			Debug.Log("ErrorAnalytics: session start");
		}

		public static void UpdateSbsInfo(string deviceId, string sbsUserId)
		{
			Debug.Log("ErrorAnalytics: sbs info " + deviceId + " " + sbsUserId);
		}

		public static void AddBreadcrumb(string breadcrumb)
		{
			Breadcrumbs.Add(breadcrumb);
		}

		private static void OnLog(string condition, string stackTrace, LogType type)
		{
			if (type != LogType.Exception || _callback == null)
			{
				return;
			}
			int colon = condition.IndexOf(':');
			var parsed = new ParsedException
			{
				errorClass = colon > 0 ? condition.Substring(0, colon) : condition,
				errorMessage = colon > 0 ? condition.Substring(colon + 1).Trim() : string.Empty,
				stackTrace = stackTrace ?? string.Empty,
			};
			if (_updater != null)
			{
				_updater.UpdateParsedException(parsed);
			}
			_callback(parsed);
		}
	}

	public class ParsedException
	{
		public string errorClass;
		public string errorMessage;
		public string stackTrace;
	}

	public static class Log
	{
		public static void Warning(string errorType, string message)
		{
			Debug.Log("ErrorAnalytics: warning " + errorType + ": " + message);
		}

		public static void Error(string errorType, string message)
		{
			Debug.Log("ErrorAnalytics: error " + errorType + ": " + message);
		}

		public static void Error(Exception exception, string message)
		{
			Debug.Log("ErrorAnalytics: error " + (exception == null ? "null" : exception.GetType().Name) + ": " + message);
		}
	}
}
