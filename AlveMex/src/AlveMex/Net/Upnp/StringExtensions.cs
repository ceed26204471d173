/*
 * String helpers for format shorthand, splitting on any carriage return or line feed, and lenient
 * boolean parsing.
 */
using System;

namespace AlveMex.Net.Upnp
{
  static class StringExtensions
  {
    public static string F(this string st, params object[] args)
    {
      return string.Format(st, args);
    }

    public static string[] SplitIntoLines(this string text)
    {
      return text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    public static string[] SplitIntoLines(this string text, int maxNumberOfLines)
    {
      // The last element holds the unsplit remainder.
      return text.Split(new char[] { '\r', '\n' }, maxNumberOfLines, StringSplitOptions.RemoveEmptyEntries);
    }

    public static bool ToBool(this string source)
    {
      // Case-insensitive, so "TRUE" and "1" give true, while null or "yes" give false.
      return source != null && (string.Compare(source, "true", StringComparison.OrdinalIgnoreCase) == 0 || source == "1");
    }
  }
}
