using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// Sorting layers of the board's renderers: a piece in flight draws above the board, an effect
	/// above everything on it.
	/// </summary>
	public static class SortingLayerConstants
	{
		public const string Flying = "Flying";
		public const string Effects = "Effects";

		public static void MoveToFlyingLayer(Renderer renderer)
		{
			if (renderer != null)
			{
				renderer.sortingLayerName = Flying;
			}
		}

		public static void MoveToEffectsLayer(Renderer renderer)
		{
			if (renderer != null)
			{
				renderer.sortingLayerName = Effects;
			}
		}
	}
}
