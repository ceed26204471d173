/*
 * Reads string values from a read-only string dictionary and converts them to a requested type.
 * The lenient variant substitutes defaults for a missing key or unparsable text, and the strict
 * variant throws instead.
 */
using System;
using System.Collections.Generic;

namespace AlveMex.Net.Upnp
{
  static class DictionaryExtensions
  {
    /// <summary>
    /// A missing key gives default(TValue). A present but unparsable value gives 0 for int and uint
    /// and null for Uri, so "abc" read as int yields 0, and a relative "/desc.xml" read as Uri
    /// yields null. Unsupported types still throw when the key exists.
    /// </summary>
    public static TValue GetValueOrDefault<TValue>(this IReadOnlyDictionary<string, string> instance, string key)
    {
      instance.EnsureNotNull(nameof(instance));

      if (instance.TryGetValue(key, out var value))
      {
        if (typeof(TValue) == typeof(int))
        {
          if (int.TryParse(value, out var intValue))
          {
            return (TValue)(object)intValue;
          }
          else
          {
            return (TValue)(object)0;
          }
        }

        if (typeof(TValue) == typeof(uint))
        {
          if (uint.TryParse(value, out var uintValue))
          {
            return (TValue)(object)uintValue;
          }
          else
          {
            return (TValue)(object)0u;
          }
        }
        if (typeof(TValue) == typeof(Uri))
        {
          if (Uri.TryCreate(value, UriKind.Absolute, out var uriValue))
          {
            return (TValue)(object)uriValue;
          }
          else
          {
            return (TValue)(object)null;
          }
        }
        if (typeof(TValue) == typeof(bool))
        {
          return (TValue)(object)value.ToBool();
        }
        if (typeof(TValue) == typeof(string))
        {
          return (TValue)(object)value;
        }

        // Reached only for a present key, so a type such as double throws here but returns its
        // default when the key is absent.
        throw new NotSupportedException($"The value type '{typeof(TValue).Name}' is not supported");
      }

      return default(TValue);
    }

    /// <summary>
    /// Unlike GetValueOrDefault, parse failures from int.Parse and uint.Parse propagate to the
    /// caller, and Uri is not supported.
    /// </summary>
    public static TValue GetValue<TValue>(this IReadOnlyDictionary<string, string> instance, string key)
    {
      instance.EnsureNotNull(nameof(instance));

      if (instance.TryGetValue(key, out var value))
      {
        if (typeof(TValue) == typeof(int))
        {
          return (TValue)(object)int.Parse(value);
        }
        if (typeof(TValue) == typeof(uint))
        {
          return (TValue)(object)uint.Parse(value);
        }
        if (typeof(TValue) == typeof(bool))
        {
          return (TValue)(object)value.ToBool();
        }
        if (typeof(TValue) == typeof(string))
        {
          return (TValue)(object)value;
        }

        throw new NotSupportedException($"The value type '{typeof(TValue).Name}' is not supported");
      }

      throw new KeyNotFoundException(string.Format("The key '{0}' was not present in the dictionary.", key));
    }
  }
}
