/*
 * Defines a moves view with Init and a timed fly-to-value animation; destroyAfter defaults to
 * true.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PuzzleCore
{
	public interface IMovesView
	{
		void Init();
		void FlyToMovesValue(GameObject target, float duration, bool destroyAfter = true);
	}
}
