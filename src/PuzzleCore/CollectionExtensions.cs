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
	}
}
