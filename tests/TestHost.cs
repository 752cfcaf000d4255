using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Each test starts a fresh stand-in player: no objects, a clean PlayerPrefs folder, scripts' exceptions rethrown.</summary>
	public abstract class PlayerTest : IDisposable
	{
		protected PlayerTest()
		{
			PlayerLoop.Reset();
			PlayerLoop.ThrowExceptions = true;
			UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "alsanor-tests", Guid.NewGuid().ToString("N"));
			PlayerPrefs.Reload();
			Facebook.Unity.FB.LogOut();
		}

		private static int _serverPort;

		/// <summary>Starts the game's server stand-in in this process (once) and points the code's backend hosts at it, as the start command does.</summary>
		protected static void UseServerStandIn()
		{
			if (_serverPort == 0) _serverPort = BackendServer.Program.Listen(0);
			Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + _serverPort);
		}

		public void Dispose()
		{
			PlayerLoop.Reset();
		}
	}
}
