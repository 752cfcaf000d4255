/*
 * Holds a fixed catalogue of twelve picture patterns in two board sizes and hands them out either
 * as text rows or as EntityColor grids. The text rows live in shapes7x8 and shapes10x9. The static
 * constructor converts every entry once through BoardAccessor into the matching colour
 * dictionaries, so both forms exist before any getter runs. Callers ask for a random shape or a
 * named one for a LayoutSize. The random getters return null for Custom, the named getters throw
 * for it, and any other size value throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Lucky
{
	public class LuckyPatternModel : Model
	{
		/// <summary>
		/// Keys for both pattern tables. Each of the twelve members has an entry in shapes7x8 and
		/// in shapes10x9, so a lookup with any defined member finds a value. The random getters
		/// pick by casting an index over the member count. Adding a member therefore needs an entry
		/// in both text tables, or the dictionary indexer will throw KeyNotFoundException whenever
		/// that member is drawn.
		/// </summary>
		public enum ShapeName
		{
			Heart,
			Rainbow,
			Shape3,
			Note,
			Key,
			Alien,
			House,
			SnailHouse,
			CoolSmiley,
			Star,
			Smiley,
			Rain
		}

		/// <summary>
		/// Empty at declaration. It is filled only by the static constructor, with one grid per key
		/// of shapes7x8.
		/// </summary>
		private static readonly Dictionary<ShapeName, EntityColor[,]> shapesAsColors7x8 =
			new Dictionary<ShapeName, EntityColor[,]>();

		/// <summary>
		/// Each pattern here is eight strings of seven '|'-separated cells, with spaces around
		/// every token. The strings are returned to callers as they stand and are also fed to the
		/// converter, so edits show up in both forms.
		/// </summary>
		private static readonly Dictionary<ShapeName, string[]> shapes7x8 = new Dictionary<ShapeName, string[]>
		{
			{
				ShapeName.Heart, new[]
				{
					" o3 | o3 | o3 | o3 | o3 | o3 | o3 ", " o3 | o2 | o2 | o3 | o2 | o2 | o3 ",
					" o2 | o2 | o2 | o2 | o2 | o2 | o2 ", " o2 | o2 | o2 | o2 | o2 | o2 | o2 ",
					" o2 | o2 | o2 | o2 | o2 | o2 | o2 ", " o3 | o2 | o2 | o2 | o2 | o2 | o3 ",
					" o3 | o3 | o2 | o2 | o2 | o3 | o3 ", " o3 | o3 | o3 | o2 | o3 | o3 | o3 "
				}
			},
			{
				ShapeName.Rainbow, new[]
				{
					" o4 | o1 | o1 | o1 | o1 | o1 | o4 ", " o1 | o1 | o1 | o1 | o1 | o1 | o1 ",
					" o1 | o1 | o2 | o2 | o2 | o1 | o1 ", " o1 | o2 | o2 | o2 | o2 | o2 | o1 ",
					" o2 | o2 | o5 | o5 | o5 | o2 | o2 ", " o2 | o5 | o5 | o5 | o5 | o5 | o2 ",
					" o5 | o5 | o3 | o3 | o3 | o5 | o5 ", " o5 | o3 | o4 | o4 | o4 | o3 | o5 "
				}
			},
			{
				ShapeName.Shape3, new[]
				{
					" o1 | o1 | o1 | o1 | o1 | o1 | o1 ", " o2 | o2 | o2 | o2 | o2 | o2 | o2 ",
					" o2 | o4 | o2 | o2 | o2 | o4 | o2 ", " o2 | o2 | o2 | o2 | o2 | o2 | o2 ",
					" o1 | o1 | o2 | o2 | o2 | o1 | o1 ", " o2 | o2 | o2 | o2 | o2 | o2 | o2 ",
					" o1 | o1 | o2 | o2 | o2 | o1 | o1 ", " o1 | o2 | o2 | o1 | o2 | o2 | o1 "
				}
			},
			{
				ShapeName.Note, new[]
				{
					" o3 | o3 | o3 | o5 | o3 | o3 | o3 ", " o3 | o3 | o3 | o5 | o5 | o3 | o3 ",
					" o3 | o3 | o3 | o5 | o5 | o5 | o3 ", " o3 | o3 | o3 | o5 | o3 | o5 | o3 ",
					" o3 | o5 | o5 | o5 | o3 | o3 | o5 ", " o5 | o5 | o5 | o5 | o3 | o3 | o3 ",
					" o5 | o5 | o5 | o5 | o3 | o3 | o3 ", " o3 | o5 | o5 | o3 | o3 | o3 | o3 "
				}
			},
			{
				ShapeName.Key, new[]
				{
					" o3 | o3 | o4 | o4 | o4 | o3 | o3 ", " o3 | o3 | o4 | o3 | o4 | o3 | o3 ",
					" o3 | o3 | o4 | o4 | o4 | o3 | o3 ", " o3 | o3 | o3 | o4 | o3 | o3 | o3 ",
					" o3 | o3 | o3 | o4 | o3 | o3 | o3 ", " o3 | o3 | o4 | o4 | o3 | o3 | o3 ",
					" o3 | o3 | o3 | o4 | o3 | o3 | o3 ", " o3 | o3 | o4 | o4 | o3 | o3 | o3 "
				}
			},
			{
				ShapeName.Alien, new[]
				{
					" o3 | o4 | o4 | o4 | o4 | o4 | o3 ", " o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o4 | o1 | o1 | o4 | o1 | o1 | o4 ", " o4 | o1 | o1 | o4 | o1 | o1 | o4 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 ", " o4 | o4 | o4 | o2 | o4 | o4 | o4 ",
					" o3 | o4 | o4 | o4 | o4 | o4 | o3 ", " o3 | o4 | o3 | o4 | o3 | o4 | o3 "
				}
			},
			{
				ShapeName.House, new[]
				{
					" o3 | o3 | o3 | o3 | o3 | o3 | o3 ", " o3 | o3 | o3 | o4 | o3 | o3 | o3 ",
					" o3 | o3 | o4 | o4 | o4 | o3 | o3 ", " o3 | o4 | o4 | o4 | o4 | o4 | o3 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 ", " o4 | o5 | o5 | o4 | o1 | o1 | o4 ",
					" o4 | o5 | o5 | o4 | o1 | o1 | o4 ", " o4 | o4 | o4 | o4 | o1 | o1 | o4 "
				}
			},
			{
				ShapeName.SnailHouse, new[]
				{
					" o1 | o1 | o5 | o5 | o5 | o1 | o1 ", " o1 | o5 | o5 | o5 | o5 | o5 | o1 ",
					" o5 | o1 | o1 | o1 | o1 | o5 | o5 ", " o5 | o1 | o5 | o5 | o1 | o1 | o5 ",
					" o5 | o1 | o5 | o1 | o5 | o1 | o5 ", " o1 | o1 | o5 | o1 | o1 | o1 | o5 ",
					" o1 | o1 | o5 | o5 | o1 | o5 | o5 ", " o1 | o1 | o1 | o5 | o5 | o5 | o1 "
				}
			},
			{
				ShapeName.CoolSmiley, new[]
				{
					" o3 | o4 | o4 | o4 | o4 | o4 | o3 ", " o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o4 | o5 | o5 | o5 | o5 | o5 | o4 ", " o4 | o5 | o5 | o4 | o5 | o5 | o4 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 ", " o4 | o2 | o2 | o2 | o2 | o2 | o4 ",
					" o4 | o4 | o2 | o2 | o2 | o4 | o4 ", " o3 | o4 | o4 | o4 | o4 | o4 | o3 "
				}
			},
			{
				ShapeName.Star, new[]
				{
					" o2 | o2 | o2 | o4 | o2 | o2 | o2 ", " o2 | o2 | o2 | o4 | o2 | o2 | o2 ",
					" o2 | o2 | o4 | o4 | o4 | o2 | o2 ", " o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o2 | o4 | o4 | o4 | o4 | o4 | o2 ", " o2 | o4 | o4 | o2 | o4 | o4 | o2 ",
					" o4 | o4 | o2 | o2 | o2 | o4 | o4 ", " o4 | o2 | o2 | o2 | o2 | o2 | o4 "
				}
			},
			{
				ShapeName.Smiley, new[]
				{
					" o5 | o5 | o4 | o4 | o4 | o5 | o5 ", " o5 | o4 | o4 | o4 | o4 | o4 | o5 ",
					" o4 | o4 | o5 | o4 | o5 | o4 | o4 ", " o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o4 | o5 | o4 | o4 | o4 | o5 | o4 ", " o4 | o4 | o5 | o5 | o5 | o4 | o4 ",
					" o5 | o4 | o4 | o4 | o4 | o4 | o5 ", " o5 | o5 | o4 | o4 | o4 | o5 | o5 "
				}
			},
			{
				ShapeName.Rain, new[]
				{
					" o4 | o5 | o4 | o4 | o4 | o5 | o4 ", " o5 | o4 | o5 | o5 | o5 | o4 | o5 ",
					" o4 | o5 | o4 | o4 | o4 | o5 | o4 ", " o5 | o4 | o5 | o5 | o5 | o4 | o5 ",
					" o4 | o5 | o4 | o4 | o4 | o5 | o4 ", " o5 | o4 | o5 | o5 | o5 | o4 | o5 ",
					" o4 | o5 | o4 | o4 | o4 | o5 | o4 ", " o5 | o4 | o5 | o5 | o5 | o4 | o5 "
				}
			}
		};

		/// <summary>
		/// Counterpart of shapesAsColors7x8 for the larger patterns. It starts empty and is filled
		/// by the static constructor from shapes10x9.
		/// </summary>
		private static readonly Dictionary<ShapeName, EntityColor[,]> shapesAsColors10x9 =
			new Dictionary<ShapeName, EntityColor[,]>();

		/// <summary>
		/// Each pattern here is nine strings of ten '|'-separated cells, and this table is what the
		/// getters return for LayoutSize.NineByTen.
		/// </summary>
		private static readonly Dictionary<ShapeName, string[]> shapes10x9 = new Dictionary<ShapeName, string[]>
		{
			{
				ShapeName.Heart, new[]
				{
					" o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 ",
					" o3 | o3 | o2 | o2 | o3 | o3 | o2 | o2 | o3 | o3 ",
					" o3 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o3 ",
					" o3 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o3 ",
					" o3 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o3 ",
					" o3 | o3 | o2 | o2 | o2 | o2 | o2 | o2 | o3 | o3 ",
					" o3 | o3 | o3 | o2 | o2 | o2 | o2 | o3 | o3 | o3 ",
					" o3 | o3 | o3 | o3 | o2 | o2 | o3 | o3 | o3 | o3 ",
					" o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 "
				}
			},
			{
				ShapeName.Rainbow, new[]
				{
					" o4 | o1 | o1 | o1 | o1 | o1 | o1 | o1 | o1 | o4 ",
					" o4 | o1 | o1 | o1 | o1 | o1 | o1 | o1 | o1 | o4 ",
					" o1 | o1 | o1 | o2 | o2 | o2 | o2 | o1 | o1 | o1 ",
					" o1 | o1 | o2 | o2 | o2 | o2 | o2 | o2 | o1 | o1 ",
					" o1 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o1 ",
					" o1 | o2 | o5 | o5 | o5 | o5 | o5 | o5 | o2 | o1 ",
					" o2 | o2 | o5 | o5 | o5 | o5 | o5 | o5 | o2 | o2 ",
					" o2 | o5 | o5 | o3 | o3 | o3 | o3 | o5 | o5 | o2 ",
					" o2 | o5 | o3 | o4 | o4 | o4 | o4 | o3 | o5 | o2 "
				}
			},
			{
				ShapeName.Shape3, new[]
				{
					" o1 | o1 | o1 | o1 | o1 | o1 | o1 | o1 | o1 | o1 ",
					" o1 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o1 | o1 ",
					" o1 | o2 | o4 | o2 | o2 | o2 | o4 | o2 | o1 | o1 ",
					" o1 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o1 | o1 ",
					" o1 | o1 | o1 | o2 | o2 | o2 | o1 | o1 | o1 | o1 ",
					" o1 | o2 | o2 | o2 | o2 | o2 | o2 | o2 | o1 | o1 ",
					" o1 | o1 | o1 | o2 | o2 | o2 | o1 | o1 | o1 | o1 ",
					" o1 | o1 | o2 | o2 | o1 | o2 | o2 | o1 | o1 | o1 ",
					" o1 | o1 | o1 | o1 | o1 | o1 | o1 | o1 | o1 | o1 "
				}
			},
			{
				ShapeName.Note, new[]
				{
					" o3 | o3 | o3 | o5 | o5 | o5 | o5 | o5 | o5 | o5 ",
					" o3 | o3 | o3 | o5 | o3 | o3 | o3 | o3 | o3 | o5 ",
					" o3 | o3 | o3 | o5 | o5 | o5 | o5 | o5 | o5 | o5 ",
					" o3 | o3 | o3 | o5 | o3 | o3 | o3 | o3 | o3 | o5 ",
					" o3 | o3 | o3 | o5 | o3 | o3 | o3 | o3 | o3 | o5 ",
					" o3 | o5 | o5 | o5 | o3 | o3 | o3 | o5 | o5 | o5 ",
					" o5 | o5 | o5 | o5 | o3 | o3 | o5 | o5 | o5 | o5 ",
					" o5 | o5 | o5 | o5 | o3 | o3 | o5 | o5 | o5 | o5 ",
					" o3 | o5 | o5 | o3 | o3 | o3 | o3 | o5 | o5 | o3 "
				}
			},
			{
				ShapeName.Key, new[]
				{
					" o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 ",
					" o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 ",
					" o3 | o4 | o4 | o4 | o3 | o3 | o3 | o3 | o3 | o3 ",
					" o4 | o3 | o4 | o4 | o4 | o3 | o3 | o3 | o3 | o3 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o4 | o4 | o4 | o4 | o4 | o3 | o3 | o4 | o3 | o4 ",
					" o3 | o4 | o4 | o4 | o3 | o3 | o3 | o3 | o3 | o3 ",
					" o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 ",
					" o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 | o3 "
				}
			},
			{
				ShapeName.Alien, new[]
				{
					" o3 | o3 | o4 | o4 | o4 | o4 | o4 | o4 | o3 | o3 ",
					" o3 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o3 ",
					" o4 | o4 | o1 | o1 | o4 | o4 | o1 | o1 | o4 | o4 ",
					" o4 | o4 | o1 | o1 | o4 | o4 | o1 | o1 | o4 | o4 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o4 | o4 | o4 | o4 | o2 | o2 | o4 | o4 | o4 | o4 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o3 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o3 ",
					" o3 | o4 | o4 | o3 | o4 | o4 | o3 | o4 | o4 | o3 "
				}
			},
			{
				ShapeName.House, new[]
				{
					" o3 | o3 | o3 | o3 | o4 | o4 | o3 | o3 | o3 | o3 ",
					" o3 | o3 | o3 | o4 | o4 | o4 | o4 | o3 | o3 | o3 ",
					" o3 | o3 | o4 | o4 | o4 | o4 | o4 | o4 | o3 | o3 ",
					" o3 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o3 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o3 | o4 | o5 | o5 | o5 | o4 | o1 | o1 | o4 | o3 ",
					" o3 | o4 | o5 | o5 | o5 | o4 | o1 | o1 | o4 | o3 ",
					" o3 | o4 | o5 | o5 | o5 | o4 | o1 | o1 | o4 | o3 ",
					" o3 | o4 | o4 | o4 | o4 | o4 | o1 | o1 | o4 | o3 "
				}
			},
			{
				ShapeName.SnailHouse, new[]
				{
					" o1 | o1 | o5 | o5 | o5 | o5 | o5 | o5 | o1 | o1 ",
					" o1 | o5 | o1 | o1 | o1 | o1 | o5 | o5 | o5 | o1 ",
					" o5 | o1 | o1 | o5 | o5 | o1 | o1 | o5 | o5 | o5 ",
					" o5 | o1 | o5 | o5 | o5 | o5 | o1 | o1 | o5 | o5 ",
					" o5 | o1 | o5 | o1 | o1 | o5 | o1 | o1 | o5 | o5 ",
					" o5 | o1 | o5 | o1 | o1 | o1 | o1 | o1 | o5 | o5 ",
					" o1 | o1 | o1 | o5 | o1 | o1 | o1 | o1 | o5 | o5 ",
					" o1 | o1 | o1 | o5 | o5 | o5 | o5 | o5 | o5 | o1 ",
					" o1 | o1 | o1 | o1 | o1 | o5 | o5 | o5 | o1 | o1 "
				}
			},
			{
				ShapeName.CoolSmiley, new[]
				{
					" o3 | o3 | o4 | o4 | o4 | o4 | o4 | o4 | o3 | o3 ",
					" o3 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o3 ",
					" o4 | o5 | o5 | o5 | o5 | o5 | o5 | o5 | o5 | o4 ",
					" o4 | o5 | o5 | o5 | o4 | o4 | o5 | o5 | o5 | o4 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o4 | o4 | o2 | o2 | o2 | o2 | o2 | o2 | o4 | o4 ",
					" o3 | o4 | o4 | o2 | o2 | o2 | o2 | o4 | o4 | o3 ",
					" o3 | o3 | o4 | o4 | o4 | o4 | o4 | o4 | o3 | o3 "
				}
			},
			{
				ShapeName.Star, new[]
				{
					" o2 | o2 | o2 | o2 | o4 | o4 | o2 | o2 | o2 | o2 ",
					" o2 | o2 | o2 | o2 | o4 | o4 | o2 | o2 | o2 | o2 ",
					" o2 | o2 | o2 | o4 | o4 | o4 | o4 | o2 | o2 | o2 ",
					" o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 ",
					" o2 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o2 ",
					" o2 | o2 | o4 | o4 | o4 | o4 | o4 | o4 | o2 | o2 ",
					" o2 | o2 | o4 | o4 | o4 | o4 | o4 | o4 | o2 | o2 ",
					" o2 | o4 | o4 | o4 | o2 | o2 | o4 | o4 | o4 | o2 ",
					" o2 | o4 | o4 | o2 | o2 | o2 | o2 | o4 | o4 | o2 "
				}
			},
			{
				ShapeName.Smiley, new[]
				{
					" o5 | o5 | o5 | o4 | o4 | o4 | o4 | o5 | o5 | o5 ",
					" o5 | o5 | o4 | o4 | o4 | o4 | o4 | o4 | o5 | o5 ",
					" o5 | o4 | o4 | o5 | o4 | o4 | o5 | o4 | o4 | o5 ",
					" o5 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o4 | o5 ",
					" o5 | o4 | o5 | o4 | o4 | o4 | o4 | o5 | o4 | o5 ",
					" o5 | o4 | o4 | o5 | o5 | o5 | o5 | o4 | o4 | o5 ",
					" o5 | o5 | o4 | o4 | o4 | o4 | o4 | o4 | o5 | o5 ",
					" o5 | o5 | o5 | o4 | o4 | o4 | o4 | o5 | o5 | o5 ",
					" o5 | o5 | o5 | o5 | o5 | o5 | o5 | o5 | o5 | o5 "
				}
			},
			{
				ShapeName.Rain, new[]
				{
					" o4 | o5 | o4 | o4 | o4 | o4 | o4 | o4 | o5 | o4 ",
					" o5 | o4 | o5 | o5 | o5 | o5 | o5 | o5 | o4 | o5 ",
					" o4 | o5 | o4 | o4 | o4 | o4 | o4 | o4 | o5 | o4 ",
					" o5 | o4 | o5 | o5 | o5 | o5 | o5 | o5 | o4 | o5 ",
					" o4 | o5 | o4 | o4 | o4 | o4 | o4 | o4 | o5 | o4 ",
					" o5 | o4 | o5 | o5 | o5 | o5 | o5 | o5 | o4 | o5 ",
					" o4 | o5 | o4 | o4 | o4 | o4 | o4 | o4 | o5 | o4 ",
					" o5 | o4 | o5 | o5 | o5 | o5 | o5 | o5 | o4 | o5 ",
					" o4 | o5 | o4 | o4 | o4 | o4 | o4 | o4 | o5 | o4 "
				}
			}
		};

		/// <summary>
		/// Runs once, before the first use of any static member and after every static field
		/// initializer. Both text tables are therefore populated when it reads them. Each entry is
		/// converted with invertOrder set and stored under the same key. The getters hand these
		/// grids out directly, so every caller asking for a given shape and size receives the same
		/// array instance.
		/// </summary>
		static LuckyPatternModel()
		{
			foreach (var pair in shapes7x8)
			{
				// Uses indexer assignment rather than Add, so a repeated key would overwrite
				// instead of throwing. The source dictionary is keyed by the enum, so its keys are
				// already unique.
				shapesAsColors7x8[pair.Key] = DiamondDash.CoreGame.Ingame.Utils.BoardAccessor.ConvertLevelFieldDefinitionToEntityColorGrid(pair.Value, invertOrder:true);
			}

			// This pass is independent of the one above. Each loop writes only its own colour
			// table, so their order does not matter.
			foreach (var pair in shapes10x9)
			{
				shapesAsColors10x9[pair.Key] = DiamondDash.CoreGame.Ingame.Utils.BoardAccessor.ConvertLevelFieldDefinitionToEntityColorGrid(pair.Value, invertOrder: true);
			}
		}

		/// <summary>
		/// Picks a shape uniformly. Enum.GetValues yields twelve members, and
		/// UnityEngine.Random.Range with integer bounds excludes the upper bound. The index
		/// therefore runs from 0 to 11 and always casts to a defined ShapeName. The draw happens
		/// before the size is checked, so a Custom or invalid layout still consumes one random
		/// value.
		/// </summary>
		public static string[] GetRandomLevelLayout(LayoutSize currentLayout)
		{
			ShapeName shape = (ShapeName) UnityEngine.Random.Range(0, Enum.GetValues(typeof(ShapeName)).Length);
			switch (currentLayout)
			{
				case LayoutSize.SevenByEight:
					// Returns the stored array itself, not a copy, so writing into it changes the
					// pattern for every later caller.
					return shapes7x8[shape];
				case LayoutSize.NineByTen:
					return shapes10x9[shape];
				// Custom has no built-in pattern. Null comes back instead of an exception, so
				// callers of the random getters must check for it.
				case LayoutSize.Custom:
					return null;
				default:
					// Any other LayoutSize value, including an integer cast to the enum that names
					// no member, ends here.
					throw new ArgumentOutOfRangeException(nameof(currentLayout), currentLayout, null);
			}
		}
		
		/// <summary>
		/// Uses the same selection as GetRandomLevelLayout but draws independently. Calling both
		/// does not guarantee the same shape, so to get matching text and colour forms, pick the
		/// shape once and use the ForShape getters.
		/// </summary>
		public static EntityColor[,] GetRandomLevelLayoutAsColors(LayoutSize currentLayout)
		{
			ShapeName shape = (ShapeName)UnityEngine.Random.Range(0, Enum.GetValues(typeof(ShapeName)).Length);
			switch (currentLayout)
			{
				case LayoutSize.SevenByEight:
					// Hands out the grid built in the static constructor. It is shared across all
					// calls, so callers should treat it as read-only.
					return shapesAsColors7x8[shape];
				case LayoutSize.NineByTen:
					return shapesAsColors10x9[shape];
				case LayoutSize.Custom:
					return null;
				default:
					throw new ArgumentOutOfRangeException(nameof(currentLayout), currentLayout, null);
			}
		}

		/// <summary>
		/// Looks up a named shape with no randomness. Unlike the random getters, Custom is not
		/// handled and falls to the default branch, throwing ArgumentOutOfRangeException. A
		/// ShapeName cast from an integer outside 0 to 11 passes the switch but makes the
		/// dictionary indexer throw KeyNotFoundException.
		/// </summary>
		public static string[] GetLevelLayoutForShape(ShapeName shape, LayoutSize currentLayout)
		{
			switch (currentLayout)
			{
				case LayoutSize.SevenByEight:
					return shapes7x8[shape];
				case LayoutSize.NineByTen:
					return shapes10x9[shape];
				default:
					throw new ArgumentOutOfRangeException(nameof(currentLayout), currentLayout, null);
			}
		}
		
		/// <summary>
		/// Colour-grid twin of GetLevelLayoutForShape, with the same size handling and the same
		/// exceptions. The result is the shared instance from the static colour table, so changes
		/// to it would affect every later lookup of that shape and size.
		/// </summary>
		public static EntityColor[,] GetLevelLayoutForShapeAsColors(ShapeName shape, LayoutSize currentLayout)
		{
			switch (currentLayout)
			{
				case LayoutSize.SevenByEight:
					return shapesAsColors7x8[shape];
				case LayoutSize.NineByTen:
					return shapesAsColors10x9[shape];
				default:
					throw new ArgumentOutOfRangeException(nameof(currentLayout), currentLayout, null);
			}
		}
	}
}
