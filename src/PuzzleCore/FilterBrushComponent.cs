/*
 * Applies one filter rule to a cell on the rule's layer, replacing the occupant when the rule
 * rejects it.
 */
using System.Collections;
using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// This Brush Component replaces Entities depending on its Filter Rule.
	/// </summary>
	public class FilterBrushComponent : ABrushComponent
	{
		public FilterRule filterRule;

		public FilterBrushComponent(FilterRule filterRule) : base(filterRule.layer)
		{
			this.filterRule = filterRule;
		}

		public override bool Paint(IntVector2 gridPosition)
		{
		    var replaceWith = filterRule.replaceWith;
			var e = grid.GetEntityIfValid((int)layer, gridPosition);
			bool changed = e == null && replaceWith != null;
			// An empty cell never matches, so it always counts as changed; occupied cells stay
			// under IsEmpty, and under Allowed or NotAllowed when their type is or is not listed.
			changed |= !EntityTypeMatchesFilterRule(e);

			if (changed)
				ReplaceEntity(gridPosition, replaceWith);
			return changed;
		}

		private bool EntityTypeMatchesFilterRule(Entity e)
		{
			if (filterRule.filterType == FilterRule.Type.IsEmpty)
				return e != null;
			bool inclusive = filterRule.filterType == FilterRule.Type.Allowed;
			IList types = filterRule.entityTypes;
			return e != null && types.Contains(e.type) == inclusive;
		}
	}
}
