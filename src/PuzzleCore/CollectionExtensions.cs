using System;
using System.Collections.Generic;
using Alsanor.Coroutines;

namespace PuzzleCore
{
	/// <summary>
	/// Small helpers over lists and board arrays. Random picks use UnityEngine.Random, so a seeded
	/// game repeats.
	/// </summary>
	public static class CollectionExtensions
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
		public static T[,] CreateResizedArrayAndCopyElements<T>(this T[,] array, IntVector2 size)
		{
			var result = new T[size.x, size.y];
			for (int x = 0; x < Math.Min(size.x, array.GetLength(0)); x++)
			{
				for (int y = 0; y < Math.Min(size.y, array.GetLength(1)); y++)
				{
					result[x, y] = array[x, y];
				}
			}
			return result;
		}
	}
}
