/*
 * Returns true as soon as a non-generic sequence yields one item, without enumerating the rest.
 */
using System.Collections;

internal static class EnumerableExtensions
{
    public static bool HasAnyItems(this IEnumerable enumerable)
    {
        foreach (var item in enumerable)
            return true;

        return false;
    }
}
