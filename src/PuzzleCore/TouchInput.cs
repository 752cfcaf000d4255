using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// One touch on the screen: its finger id, screen position and phase (Began by default).
	/// </summary>
	public class TouchItem
	{
		public int id;
		public Vector2 position;
		public TouchPhase phase;
		internal int servedFrame = -1;
	}

	/// <summary>
	/// The touches the board reads this frame. A touch added (by the input or a robot) is seen by
	/// every reader during the first frame it is read, then dropped.
	/// </summary>
	public static class TouchInput
	{
		private static readonly List<TouchItem> _touches = new List<TouchItem>();

		public static List<TouchItem> touches
		{
			get
			{
				var frame = Time.frameCount;
				_touches.RemoveAll(t => t.servedFrame >= 0 && t.servedFrame < frame);
				foreach (var touch in _touches)
				{
					if (touch.servedFrame < 0)
					{
						touch.servedFrame = frame;
					}
				}
				return _touches;
			}
		}
	}
}
