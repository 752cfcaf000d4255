/*
 * Describes which entity types a layer may hold at a painted cell and what string to paint
 * instead; Create just forwards to the constructor.
 */
using System;

namespace PuzzleCore
{
	public class FilterRule
	{
		public enum Type
		{
			Allowed,
			NotAllowed,
			IsEmpty
		}

		public Layer layer;
		public Type filterType;
		public string[] entityTypes;
		public string replaceWith;

		/// <summary>
		/// Omitted entityTypes become an empty array.
		/// </summary>
		public FilterRule(Layer layer, string replaceWith, Type filterType = Type.Allowed, params string[] entityTypes)
		{
			this.layer = layer;
			this.filterType = filterType;
			this.entityTypes = entityTypes;
			this.replaceWith = replaceWith;
		}

		public static FilterRule Create(Layer layer, string replaceWith, Type filterType = Type.Allowed, params string[] entityTypes)
		{
			return new FilterRule(layer, replaceWith, filterType, entityTypes);
		}
	}
}
