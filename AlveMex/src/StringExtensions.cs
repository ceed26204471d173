/*
 * String helpers for formatting, splitting text into lines, and reading a truthy flag.
 */
using System;

internal static class StringExtensions
{
    public static string FormatWith(this string text, object[] args)
    {
        return string.Format(text, args);
    }

    public static string[] SplitLines(this string text)
    {
        // Empty entries are removed, so "\r\n" pairs and blank lines produce no items.
        return text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    public static string[] SplitLinesLimited(this string text, int count)
    {
        // At most count pieces are returned, and the last one holds the unsplit remainder.
        return text.Split(new[] { '\r', '\n' }, count, StringSplitOptions.RemoveEmptyEntries);
    }

    public static bool IsTrueText(this string text)
    {
        // Null gives false. "TRUE" counts, while "1" must match exactly.
        return text != null && ((string.Compare(text, "true", StringComparison.OrdinalIgnoreCase) == 0) || text == "1");
    }
}
