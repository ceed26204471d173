/*
 * Guards arguments by throwing ArgumentNullException, naming the parameter, for a null object or
 * an empty string.
 */
using System;

namespace AlveMex.Net.Upnp
{
  internal static class ObjectExtenstions
  {
    public static void EnsureNotNull(this object obj, string name)
    {
      if (obj == null)
      {
        throw new ArgumentNullException(name);
      }

      if (obj is string val
        && string.IsNullOrEmpty(val))
      {
        throw new ArgumentNullException(name);
      }
    }
  }
}
