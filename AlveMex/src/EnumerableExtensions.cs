/*
 * Adds enumeration helpers: Expand walks a tree depth-first, yielding each node before its
 * descendants, and Chunk splits an indexed list into fixed-size pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

static class EnumerableExtensions
{
    public static IEnumerable<T> Expand<T>(this T source, Func<T, IEnumerable<T>> evaluator)
    {
        yield return source;

        foreach (var item in evaluator(source).SelectMany(child => Expand(child, evaluator)))
        {
            yield return item;
        }
    }

    public static IEnumerable<IEnumerable<T>> Chunk<T>(this IList<T> enumerable, int pageSize)
    {
        // Float division rounds the page count up: 10 items with pageSize 4 gives 2.5, so pages 0,
        // 1 and 2 are yielded, the last holding 2.
        for (var i = 0; i < (float)enumerable.Count / pageSize; i++)
        {
            yield return enumerable.Skip(i * pageSize).Take(pageSize);
        }
    }
}
