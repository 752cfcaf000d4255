/*
 * Builds a "Clear ..." brush for a group that removes entities from the layer of the group's first
 * plain brush component, creating that component lazily.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PuzzleCore
{
	public class BrushGroupClearBrush : ABrush
	{
		private BrushGroup brushGroup;

		// prettify (filter "brushGroup"): "(?i)(.*)(Brushgroup)(.*)"											"$1$3"
		private static readonly Regex BRUSHGROUP_REGEX = new Regex("(?i)(.*)(Brushgroup)(.*)");

		public BrushGroupClearBrush(BrushGroup brushGroup) : base("Clear " + GetBrushGroupNameWithBrushGroup(brushGroup.name), brushGroup.sprite)
		{
			this.brushGroup = brushGroup;
			TrySetClearComponent();
		}

		private static string GetBrushGroupNameWithBrushGroup(string brushGroupName)
		{
			// Greedy groups cut the last case-insensitive "Brushgroup", so "WallBrushGroup"
			// becomes "Wall".
			var match = BRUSHGROUP_REGEX.Match(brushGroupName);
			if (match.Success)
			{
				return match.Groups[1].Value + match.Groups[3].Value;
			}

			return brushGroupName;
		}

		private void TrySetClearComponent()
		{
			if (brushComponents.Count == 0)
			{
				ABrushComponent aBrushComponent = brushGroup.brushes.SelectMany(b => b.brushComponents).OfType<BrushComponent>().FirstOrDefault();
				if (aBrushComponent != null)
				{
					// A rule with Allowed and no entity types matches no entity, so painting
					// replaces whatever is on that layer with nothing.
					FilterBrushComponent brushComponent = new FilterBrushComponent(FilterRule.Create(aBrushComponent.layer, null));
					brushComponent.layerIdForFadeSortingLayers = aBrushComponent.layerIdForFadeSortingLayers; // hack to Fade all entities of brush.layer
					brushComponents.Add(brushComponent);
				}
			}
		}

		public override bool Paint(IntVector2 gridPosition)
		{
			// Retried here because the group's brushes can gain a plain brush component after
			// construction.
			TrySetClearComponent(); // when clear is active but another brush is selected and brushcomponents are changed
			return base.Paint(gridPosition);
		}
	}
}
