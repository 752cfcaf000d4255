using UnityEngine;
using PuzzleCore;

namespace PuzzleCore
{
	/// <summary>
	/// Playback speed is set so the clip lasts the given length. For example, a 2 second clip
	/// played in 0.5 seconds runs at speed 4.
	/// </summary>
	public static class AnimationExtensions
	{
		// Fits the currenlty playing animation to the given length.
		public static void Play (this Animation animation, string clipName, float length)
		{
			var state = animation[clipName];
			var baseLength = state.clip.length;
			// A length of zero gives an infinite speed.
			state.speed = baseLength / length;
			animation.Play (clipName);
		}
	}
}
