using System;
using System.Collections.Generic;
using Alsanor.Coroutines;

namespace PuzzleCore
{
	/// <summary>
	/// Small helpers over lists and board arrays. Random picks use UnityEngine.Random, so a seeded
	/// game repeats.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// A random element; default(T) for an empty list.
		/// </summary>
		public static T Random<T>(this IList<T> list)
		{
			if (list.Count == 0)
			{
				return default(T);
			}
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// Fisher-Yates shuffle in place.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
		}

		/// <summary>
		/// Adds the item unless the list already holds it (by Equals); true when it was added.
		/// </summary>
		public static bool Ensure<T>(this List<T> list, T item)
		{
			if (list.Contains(item))
			{
				return false;
			}
			list.Add(item);
			return true;
		}

		/// <summary>
		/// A shallow copy of the array: same elements, new array.
		/// </summary>
		public static T[,] Copy<T>(this T[,] array)
		{
			return (T[,])array.Clone();
		}

		/// <summary>
		/// Walks from (x, y), that cell included, one cell at a time in the direction (Up is y + 1)
		/// and returns the first answer the probe gives; the fallback when the walk leaves the
		/// array undecided.
		/// </summary>
		public static R SearchTowards<T, R>(this T[,] array, int x, int y, Direction direction, Func<int, int, OptionalResult<R>> probe, R fallback)
		{
			int dx = direction == Direction.Left ? -1 : direction == Direction.Right ? 1 : 0;
			int dy = direction == Direction.Down ? -1 : direction == Direction.Up ? 1 : 0;
			if (dx == 0 && dy == 0)
			{
				return fallback;
			}
			int width = array.GetLength(0);
			int height = array.GetLength(1);
			for (; x >= 0 && y >= 0 && x < width && y < height; x += dx, y += dy)
			{
				OptionalResult<R> answer = probe(x, y);
				if (answer.HasValue)
				{
					return answer.Value;
				}
			}
			return fallback;
		}

		/// <summary>
		/// Takes the first element out of the list and returns it; default(T) for an empty list.
		/// </summary>
		public static T PopFirst<T>(this List<T> list)
		{
			if (list.Count == 0)
			{
				return default(T);
			}
			T first = list[0];
			list.RemoveAt(0);
			return first;
		}

		/// <summary>
		/// Takes a random element out of the list and returns it; default(T) for an empty list.
		/// </summary>
		public static T PopRandom<T>(this List<T> list)
		{
			if (list.Count == 0)
			{
				return default(T);
			}
			int index = UnityEngine.Random.Range(0, list.Count);
			T item = list[index];
			list.RemoveAt(index);
			return item;
		}

		public static bool IsNullOrEmptyCollection<T>(this ICollection<T> collection)
		{
			return collection == null || collection.Count == 0;
		}

		/// <summary>
		/// Adds new elements (or default(T) for types without a parameterless constructor) until the list holds at least count.
		/// </summary>
		public static void EnsureAmount<T>(this List<T> list, int count)
		{
			while (list.Count < count)
			{
				list.Add(typeof(T).IsValueType || typeof(T).GetConstructor(Type.EmptyTypes) == null ? default(T) : Activator.CreateInstance<T>());
			}
		}

		public static void SetEntriesToDefault<T>(this IList<T> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				list[i] = default(T);
			}
		}

		/// <summary>
		/// Index of the largest value (the first one on a tie); -1 for an empty list.
		/// </summary>
		public static int MaxIndex(this IList<int> list)
		{
			int index = -1;
			for (int i = 0; i < list.Count; i++)
			{
				if (index == -1 || list[i] > list[index])
				{
					index = i;
				}
			}
			return index;
		}

		public static int SumBy<T>(this IEnumerable<T> items, Func<T, int> selector)
		{
			int sum = 0;
			foreach (T item in items)
			{
				sum += selector(item);
			}
			return sum;
		}

		public static T FindRandom<T>(this IList<T> list, Predicate<T> match)
		{
			var found = new List<T>();
			foreach (T item in list)
			{
				if (match(item))
				{
					found.Add(item);
				}
			}
			return found.Random();
		}

		/// <summary>
		/// Every cell of a board array, x within y, as a sequence.
		/// </summary>
		public static IEnumerable<T> Flatten<T>(this T[,] array)
		{
			foreach (T cell in array)
			{
				yield return cell;
			}
		}

		public static bool InBounds<T>(this T[,] array, IntVector2 pos)
		{
			return pos.x >= 0 && pos.y >= 0 && pos.x < array.GetLength(0) && pos.y < array.GetLength(1);
		}

		public static bool InBounds<T>(this T[,] array, int x, int y)
		{
			return x >= 0 && y >= 0 && x < array.GetLength(0) && y < array.GetLength(1);
		}

		/// <summary>
		/// Whether the position lies outside the array (the array is smaller than it needs).
		/// </summary>
		public static bool IsSmaller<T>(this T[,] array, IntVector2 pos)
		{
			return !array.InBounds(pos);
		}

		public static IEnumerable<T> SliceRow<T>(this T[,] array, int y)
		{
			for (int x = 0; x < array.GetLength(0); x++)
			{
				yield return array[x, y];
			}
		}

		public static IEnumerable<T> SliceColumn<T>(this T[,] array, int x)
		{
			for (int y = 0; y < array.GetLength(1); y++)
			{
				yield return array[x, y];
			}
		}

		/// <summary>
		/// The non-null cells of the eight around pos that lie inside the array.
		/// </summary>
		public static List<T> GetValidElementsAround<T>(this T[,] array, IntVector2 pos) where T : class
		{
			var result = new List<T>();
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					var p = new IntVector2(pos.x + dx, pos.y + dy);
					if ((dx != 0 || dy != 0) && array.InBounds(p) && array[p.x, p.y] != null)
					{
						result.Add(array[p.x, p.y]);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A new array of the given size holding the old cells that fit.
		/// </summary>
		public static T[,] CreateResizedArrayAndCopyElements<T>(this T[,] array, int width, int height)
		{
			var result = new T[width, height];
			for (int x = 0; x < Math.Min(width, array.GetLength(0)); x++)
			{
				for (int y = 0; y < Math.Min(height, array.GetLength(1)); y++)
				{
					result[x, y] = array[x, y];
				}
			}
			return result;
		}
			/// <summary>
		/// Every cell that matches, x within y, in a new list.
		/// </summary>
		public static List<T> Find<T>(this T[,] array, Predicate<T> match)
		{
			var result = new List<T>();
			foreach (T cell in array)
			{
				if (match(cell))
				{
					result.Add(cell);
				}
			}
			return result;
		}

		/// <summary>
		/// The matching cells inside the bound (and the array), x within y.
		/// </summary>
		public static List<T> Find<T>(this T[,] array, IntBound bound, Predicate<T> match)
		{
			var result = new List<T>();
			for (int y = Math.Max(0, bound.min.y); y <= Math.Min(bound.max.y, array.GetLength(1) - 1); y++)
			{
				for (int x = Math.Max(0, bound.min.x); x <= Math.Min(bound.max.x, array.GetLength(0) - 1); x++)
				{
					if (match(array[x, y]))
					{
						result.Add(array[x, y]);
					}
				}
			}
			return result;
		}

		public static bool Any<T>(this T[,] array, Func<T, bool> predicate)
		{
			foreach (T cell in array)
			{
				if (predicate(cell))
				{
					return true;
				}
			}
			return false;
		}

		public static bool All<T>(this T[,] array, Func<T, bool> predicate)
		{
			foreach (T cell in array)
			{
				if (!predicate(cell))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Calls func(x, y, direction) for every cell of the area inside the array and tells whether
		/// any call answered true. The direction is the area's trickling direction, or its reverse
		/// when reverse is set; lines (across that direction) are visited from the end the
		/// direction points to back against it, so a whole column moves one step in one pass.
		/// skipFirstLine leaves out that first line (nothing lies beyond it). Within a line the
		/// cells run from the side the area's secondary direction names (the diagonal side with
		/// useSecondaryDirection).
		/// </summary>
		public static bool Iterate<T>(this T[,] array, TricklingArea area, bool useSecondaryDirection, bool reverse, bool skipFirstLine, Func<int, int, Direction, bool> func)
		{
			Direction direction = reverse ? area.reverseDirection : area.direction;
			Direction side = area.GetSecondaryDirection(useSecondaryDirection);
			int minX = Math.Max(0, area.bound.min.x);
			int minY = Math.Max(0, area.bound.min.y);
			int maxX = Math.Min(area.bound.max.x, array.GetLength(0) - 1);
			int maxY = Math.Min(area.bound.max.y, array.GetLength(1) - 1);
			bool vertical = direction != Direction.Left && direction != Direction.Right;
			// Main axis: lines from the end the direction points to (Down starts at the lowest row).
			bool mainFromMax = direction == Direction.Up || direction == Direction.Right;
			bool sideFromMax = side == Direction.Up || side == Direction.Right;
			int mainMin = vertical ? minY : minX;
			int mainMax = vertical ? maxY : maxX;
			int sideMin = vertical ? minX : minY;
			int sideMax = vertical ? maxX : maxY;
			bool somethingHappened = false;
			for (int m = skipFirstLine ? 1 : 0; m <= mainMax - mainMin; m++)
			{
				int line = mainFromMax ? mainMax - m : mainMin + m;
				for (int s = 0; s <= sideMax - sideMin; s++)
				{
					int cross = sideFromMax ? sideMax - s : sideMin + s;
					somethingHappened |= vertical ? func(cross, line, direction) : func(line, cross, direction);
				}
			}
			return somethingHappened;
		}

		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (T item in items)
			{
				action(item);
			}
		}

		/// <summary>
		/// The array itself, or an empty one for null.
		/// </summary>
		public static T[] AsEmptyIfNull<T>(this T[] array)
		{
			return array ?? Array<T>.Empty;
		}

		/// <summary>
		/// A copy of the array grown to length; new slots hold fill. A null array counts as empty.
		/// </summary>
		public static T[] CreateExpandedArray<T>(this T[] array, int length, T fill)
		{
			var result = new T[length];
			int kept = array == null ? 0 : Math.Min(array.Length, length);
			for (int i = 0; i < length; i++)
			{
				result[i] = i < kept ? array[i] : fill;
			}
			return result;
		}

		/// <summary>
		/// A copy of the array without its last count elements.
		/// </summary>
		public static T[] CreateShrinkedArray<T>(this T[] array, int count)
		{
			var result = new T[Math.Max(0, array.Length - count)];
			System.Array.Copy(array, result, result.Length);
			return result;
		}

		/// <summary>
		/// The path with one separator at its end (added unless it already ends in one).
		/// </summary>
		public static string EnsureTrailingDirectorySeparatorChar(this string path, char separator)
		{
			return path.EndsWith(separator.ToString()) ? path : path + separator;
		}

		public static IntVector2 RoundToIntVector2(this UnityEngine.Vector3 v)
		{
			return new IntVector2(UnityEngine.Mathf.RoundToInt(v.x), UnityEngine.Mathf.RoundToInt(v.y));
		}

		public static IntVector2 Round(this UnityEngine.Vector2 v)
		{
			return new IntVector2(UnityEngine.Mathf.RoundToInt(v.x), UnityEngine.Mathf.RoundToInt(v.y));
		}
	}
}
