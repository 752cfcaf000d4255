/*
 * Accumulates integer deltas per key. A missing key counts as zero, so the first delta becomes the
 * key's value.
 */
using System.Collections.Generic;

namespace Alsanor.DiamondDash.Utils.Extensions
{
    public static class DictionaryExtensions
    {
		public static void AddDeltaFromZero<TKey> (this Dictionary<TKey, int> dictionary, TKey key, int delta)
		{
			if (!dictionary.ContainsKey (key)) {
				dictionary [key] = delta;
			}
			else
			{
				dictionary [key] = dictionary [key] + delta;
			}
		}
    }
}
