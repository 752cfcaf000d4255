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
		}

		public void Dispose()
		{
			PlayerLoop.Reset();
		}
	}
}
