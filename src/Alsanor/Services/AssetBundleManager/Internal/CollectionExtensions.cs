/*
 * Dictionary lookups that fall back to a default value, or to a caller-supplied function, when the
 * key is absent.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Services.AssetBundleManager.Internal
{
    public static class CollectionExtensions
    {
        public static V Get<K, V>(this Dictionary<K, V> dict, K key, V defaultValue = default(V))
        {
            V value;

            // A stored value equal to defaultValue cannot be told apart from a missing key.
            if (!dict.TryGetValue(key, out value))
            {
                value = defaultValue;
            }

            return value;
        }

        public static T Select<K, V, T>(this Dictionary<K, V> dict, K key, Func<V, T> found, Func<T> missing)
        {
            V value;
            // Exactly one of the two functions runs, so missing is evaluated only for absent keys.
            if (dict.TryGetValue(key, out value)) {
                return found(value);
            } else {
                return missing();
            }
        }
    }
}
