using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// Calls Update on every added IUpdatable once a frame, in the order they were added, from a
	/// hidden host object it makes on the first add.
	/// </summary>
	public static class UpdateManager
	{
		private static readonly List<IUpdatable> updatables = new List<IUpdatable>();

		private static Runner runner;

		public static void AddUpdatable(IUpdatable updatable)
		{
			if (!updatables.Contains(updatable))
			{
				updatables.Add(updatable);
			}
			if (runner == null)
			{
				var go = new GameObject("UpdateManager");
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
		}

		public static void RemoveUpdatable(IUpdatable updatable)
		{
			updatables.Remove(updatable);
		}

		public class Runner : MonoBehaviour
		{
			private void Update()
			{
				foreach (IUpdatable updatable in updatables.ToArray())
				{
					if (updatables.Contains(updatable))
					{
						updatable.Update();
					}
				}
			}
		}
	}
}
