/*
 * Extension helpers for dictionaries: building a URL query string, and lookups and inserts that
 * return false or null instead of throwing on null or missing keys. The Get overload with a
 * factory stores what it creates, so later lookups reuse it.
 */
using System;
using System.Collections.Generic;

namespace System.Collections.Generic
{
    static class DictionaryExtensions
    {
        /// <summary>
        /// "?name=value&amp;..." with names and values URL-encoded; an empty dictionary gives "".
        /// </summary>
        public static string ConvertToQueryString(this IDictionary<string, object> parameters)
        {
            var pairs = new List<string>();
            // Values are formatted with the invariant culture, so 1.5 stays "1.5" under any
            // locale, and a null value gives "name=".
            foreach (var parameter in parameters)
                pairs.Add(Uri.EscapeDataString(parameter.Key) + "=" + Uri.EscapeDataString(Convert.ToString(parameter.Value, System.Globalization.CultureInfo.InvariantCulture) ?? ""));
            return pairs.Count > 0 ? "?" + string.Join("&", pairs) : "";
        }

        public static bool TryGetString<T, U>(this Dictionary<T, U> dict, T key, out string value)
        {
            // A key whose value is present but not a string also yields false and null.
            if (dict.TryGetValue(key, out U v) && v is string s)
            {
                value = s;
                return true;
            }
            value = null;
            return false;
        }

        public static bool TryAdd<T, U>(this Dictionary<T, U> dict, T key, U value) where U: class
        {
            // Null and duplicate keys are refused with false instead of throwing as Add would.
            if (key != null && !dict.ContainsKey(key))
            {
                dict.Add(key, value);
                return true;
            }
            return false;
        }

        public static U Get<T, U>(this Dictionary<T, U> dict, T key) where U : class
        {
            if(key != null)
            {
                // On a miss, TryGetValue leaves value at its default, so null is returned.
                dict.TryGetValue(key, out U value);
                return value;
            }
            else
            {
                return null;
            }
        }

        public static U Get<T, U>(this Dictionary<T, U> dict, T key, Func<U> defaultValue) where U : class
        {
            if (key != null)
            {
                // The factory runs only on a miss, and its result, even null, is stored.
                if (!dict.TryGetValue(key, out U value))
                {
                    value = defaultValue();
                    dict.Add(key, value);
                }
                return value;
            }
            else
            {
                return null;
            }
        }
    }
}
