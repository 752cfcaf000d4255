using System;

namespace PuzzleCore
{
	public static class EnumUtil
	{
		/// <summary>
		/// The enum member named by the text; the fallback for text that names none.
		/// </summary>
		public static T Parse<T>(string text, T fallback, bool ignoreCase) where T : struct
		{
			T result;
			return Enum.TryParse(text, ignoreCase, out result) && Enum.IsDefined(typeof(T), result) ? result : fallback;
		}
	}
}
