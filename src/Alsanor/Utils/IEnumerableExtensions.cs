/*
 * Null-or-empty checks for non-generic collections, by Count, and for any sequence, by trying to
 * move to its first element.
 */
using System.Collections;

namespace Alsanor.Utils
{
    public static class IEnumerableExtensions
    {
        public static bool IsNullOrEmptyCollection(this ICollection collection)
        {
            return collection == null || collection.Count == 0;
        }

        public static bool IsNullOrEmptyEnumerable(this IEnumerable enumerable)
        {
            return enumerable == null || !enumerable.GetEnumerator().MoveNext();
        }
    }
}
