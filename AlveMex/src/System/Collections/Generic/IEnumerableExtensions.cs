/*
 * Flatten walks a tree depth-first, yielding each node before its descendants, and Split cuts a
 * list into consecutive chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
    static class IEnumerableExtensions
    {
        public static IEnumerable<T> Flatten<T>(this T source, Func<T, IEnumerable<T>> selector)
        {
            yield return source;
            foreach (var item in selector(source).SelectMany(child => child.Flatten(selector)))
            {
                yield return item;
            }
        }

        public static IEnumerable<IEnumerable<T>> Split<T>(this IList<T> array, int size)
        {
            // Float division rounds the chunk count up: 10 items by 3 gives 3.33, so i runs 0 to 3
            // and the last chunk holds one item.
            for (var i = 0; i < (float)array.Count / size; i++)
            {
                yield return array.Skip(i * size).Take(size);
            }
        }
    }
}
