// Stand-in for the maker's tracking library (Alsanor.Tracking): logs each call it is asked to send.
using System;
using System.Collections.Generic;
using Alsanor.Tracking.Parameters;
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.Tracking
{
	public static class Tracking
	{
		private static readonly List<IParameterProvider> _providers = new List<IParameterProvider>();
		private static readonly HashSet<string> _sent = new HashSet<string>();

		public static Parameters.Environment Environment;
		public static RoundTracker roundTracker = new RoundTracker();
		public static Func<Dictionary<string, object>, bool> onSessionStart;
		public static string facebookUserId;
		public static string sbsUserId;

		public static string persistentDataPath
		{
			get { return UnityEngine.Application.persistentDataPath; }
		}

		public static void Init(string endpoint)
		{
			Debug.Log("Tracking: init " + endpoint);
		}

		public static void MarkAsSent(string callName)
		{
			_sent.Add(callName);
		}

		public static void AddParameterProvider(IParameterProvider provider)
		{
			_providers.Add(provider);
		}

		public static void RemoveParameterProvider(IParameterProvider provider)
		{
			_providers.Remove(provider);
		}

		public static void Track(string callName, Dictionary<string, object> data)
		{
			data = data ?? new Dictionary<string, object>();
			foreach (IParameterProvider provider in _providers.ToArray())
			{
				provider.AddParametersTo(data);
			}
			Debug.Log("Tracking: " + callName + " " + JsonConvert.SerializeObject(data));
		}
	}
}
