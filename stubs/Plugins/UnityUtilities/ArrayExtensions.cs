// Stand-in for the UnityUtilities plug-in's array helper SubArray.
using System;

namespace UnityUtilities
{
	public static class ArrayExtensions
	{
		/// <summary>A copy of length elements starting at index.</summary>
		public static T[] SubArray<T>(this T[] data, int index, int length)
		{
			T[] result = new T[length];
			Array.Copy(data, index, result, 0, length);
			return result;
		}
	}
}
