/*
 * Logs a fixed message when its object awakes, showing where it was loaded.
 */
using UnityEngine;

namespace PuzzleCore
{
	public class DebugOnAwake : MonoBehaviour
	{
		private void Awake ()
		{
			Debug.Log ("Was loaded here!");
		}
	}
}
