using System;
using System.Collections.Generic;

namespace AlveMex.Upnp
{
    /// <summary>
    /// C# helper functions for dictionaries.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds a value to a list at the specified key.
        /// </summary>
        /// <typeparam name="TKey">Key type.</typeparam>
        /// <typeparam name="TValue">Collection value type.</typeparam>
        /// <param name="listDictionary">The list dictionary.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value to add.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public static void Add<TKey, TValue>(this IDictionary<TKey, List<TValue>> listDictionary, TKey key, TValue value)
        {
            // Only the dictionary is checked; a null key is left to the dictionary's TryGetValue.
            if (listDictionary == null)
            {
                throw new ArgumentNullException();
            }

            List<TValue> values;

            if (!listDictionary.TryGetValue(key, out values))
            {
                // The first value for a key creates its list, and the chained assignment stores
                // the same list appended to below.
                listDictionary[key] = values = new List<TValue>();
            }

            // Duplicates are kept.
            values.Add(value);
        }
    }
}
