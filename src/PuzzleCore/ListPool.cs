using System.Collections.Generic;

namespace PuzzleCore
{
	/// <summary>
	/// Reuses lists: Create hands out an empty list, Release clears it and keeps it for the next Create.
	/// </summary>
	public static class ListPool<T>
	{
		private static readonly Stack<List<T>> free = new Stack<List<T>>();

		public static List<T> Create()
		{
			return free.Count > 0 ? free.Pop() : new List<T>();
		}

		public static void Release(List<T> list)
		{
			list.Clear();
			free.Push(list);
		}
	}

	/// <summary>
	/// Hands out a new T for each Create.
	/// </summary>
	public static class Pool<T> where T : new()
	{
		public static T Create()
		{
			return new T();
		}
	}
}
