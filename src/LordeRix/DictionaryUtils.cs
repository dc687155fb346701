using System.Collections.Generic;

namespace LordeRix
{
    /// <summary>
    /// Dictionary helpers, callable as extension methods or as plain static calls.
    /// </summary>
    public static class DictionaryUtils
    {
        /// <summary>
        /// Returns the value stored under in_key, or default(V) when the key is absent.
        /// </summary>
        public static V TryGetValue<K, V>(this Dictionary<K, V> in_dictionary, K in_key)
        {
            V value;
            if (in_dictionary.TryGetValue(in_key, out value))
            {
                return value;
            }
            return default(V);
        }

        /// <summary>
        /// Returns the value stored under in_key, or in_defaultValue when the key is absent.
        /// </summary>
        public static V GetValueOrDefault<K, V>(this Dictionary<K, V> in_dictionary, K in_key, V in_defaultValue)
        {
            V value;
            if (in_dictionary.TryGetValue(in_key, out value))
            {
                return value;
            }
            return in_defaultValue;
        }

        /// <summary>
        /// Stores in_value under in_key, replacing any value already there.
        /// </summary>
        public static void AddOrUpdate<K, V>(this Dictionary<K, V> in_dictionary, K in_key, V in_value)
        {
            in_dictionary[in_key] = in_value;
        }
    }
}
