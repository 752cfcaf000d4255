using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// This Brush deletes Entities depending on its Brush Components.
	/// </summary>
	public class ClearBrush : ABrush
	{
		public ClearBrush(Sprite sprite) : base(typeof(ClearBrush).Name, sprite)
		{
			// Null replacement with an empty allow list removes anything on these three layers.
			AddBrushComponents
			(
				new FilterBrushComponent(FilterRule.Create(Layer.Field, null)),
				new FilterBrushComponent(FilterRule.Create(Layer.Item, null)),
				new FilterBrushComponent(FilterRule.Create(Layer.Cover, null))
			);
		}
	}
}
