using System;

namespace Alsanor.DiamondDash.Utils
{
	public static class MathUtils
	{
		/// <summary>
		/// Clamp the given val between min and max.
		/// </summary>
		/// <typeparam name="T">Clampable type</typeparam>
		/// <param name="min">Minimum.</param>
		/// <param name="max">Maximum.</param>
		/// <param name="val">Val.</param>
		public static T Clamp<T>(T val, T min, T max) where T : IComparable<T>
		{
			// Assumes min is not greater than max; otherwise min is checked first and wins.
			if (val.CompareTo(min) < 0)
				return min;
			if (val.CompareTo(max) > 0)
				return max;
			return val;
		}

		/// <summary>
		/// The modulus operator (%) of the language (C++, C#, etc) is not actually a modulus, it is a remainder.
		/// Since both a modulus and remainder are natural functions useful in different situations, both need to be handled.
		/// </summary>
		/// <param name="i">Value to operate upon.</param>
		/// <param name="N">Modulus value.</param>
		public static int CircularModulus(int i, int N) {
			// Result always lies in 0..N-1 for positive N, e.g. (-1, 5) gives 4, while -1 % 5
			// gives -1.
			return (i % N + N) % N;
		}

		public static int RoundOff (this int i, int interval) {
			// Rounds to the nearest multiple; Math.Round uses banker's rounding, so 5 with
			// interval 10 gives 0 while 15 gives 20.
			return (int)System.Math.Round((float)i / interval) * interval;
		}
	}
}
