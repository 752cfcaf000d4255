using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// What IPinchHandler and IPinchEndHandler receive for a two-finger pinch.
	/// </summary>
	public class PinchEventData
	{
		public Vector2 center;
		public float scaleDelta;
	}
}
