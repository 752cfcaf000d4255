using UnityEngine;

namespace Alsanor.DiamondDash.Utils
{
	/// <summary>
	/// Attach to disable game objects in store.
	/// </summary>
	public class CheatModeOnlyObject : MonoBehaviour
	{
		void Awake()
		{
			// Deactivates the object as soon as it wakes, so it never stays visible.
			gameObject.SetActive(false);
		}
	}
}
