/*
 * Holds a named, cycled list of brushes for one entity type, plus a clear brush derived from them
 * when one can be built.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
	public class BrushGroup
	{
		public readonly string name;
		public readonly Sprite sprite;
		public readonly List<ABrush> brushes;
		public int index;

		public BrushGroup(string name, Sprite sprite, List<ABrush> brushes)
		{
			this.name = name;
			this.sprite = sprite;
			this.brushes = brushes;
			BrushGroupClearBrush clearBrush = new BrushGroupClearBrush(this);
			// The clear brush sees only the brushes passed in; adding it grows the caller's list
			// too, because that same list object is stored.
			if (clearBrush.brushComponents.Count > 0) // could be 0 when BrushGroup contains a different Brush than SimpleBrush
			{
				this.brushes.Add(clearBrush);
			}
		}

		public BrushGroup(string name, Sprite sprite, ABrush brush) : this(name, sprite, new List<ABrush> { brush })
		{
		}

		public ABrush CurrentBrush
		{
			get { return brushes.IsNullOrEmptyCollection() ? null : brushes[index]; }
		}

		public void MovePrevious()
		{
			MoveDelta(-1);
		}

		public void MoveNext()
		{
			MoveDelta(1);
		}

		public void MoveToFirst()
		{
			index = 0;
		}

		public void MoveToLast()
		{
			index = brushes.Count - 1;
		}

		/// <summary>
		/// Wraps to the opposite end rather than by remainder: index 0 with delta -1 gives Count -
		/// 1.
		/// </summary>
		public void MoveDelta(int delta)
		{
			index += delta;
			if (index < 0)
				index = brushes.Count - 1;
			else if (index >= brushes.Count)
				index = 0;
		}
	}
}
