using System;
using UnityEngine;

namespace Alsanor.DiamondDash.Utils
{
	/// <summary>
	/// Attach to check if a game object hierarchy was prepared correctly
	/// and no unnecessary gameobjects are enabled.
	///  e.g. `Magnet.prefab`
	/// </summary>
	public class CheckGameObjectInactive : MonoBehaviour
	{
		/// <summary>
		/// Awake only runs on an active object, so reaching this line means the hierarchy was left
		/// enabled.
		/// </summary>
		void Awake()
		{
			// Throwing makes the mistake show up in the log with the object's name.
			throw new Exception("This GameObject is supposed to be inactive! " + gameObject.name);
		}
	}
}
