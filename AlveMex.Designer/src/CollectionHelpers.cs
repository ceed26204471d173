using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// Helpers for the observable collections of the project model.
/// </summary>
public static class CollectionHelpers
{
    /// <summary>
    /// Sorts the collection in place. Items are moved rather than removed and added again, so
    /// views bound to the collection keep their items (and the selection) while it is sorted.
    /// Equal items keep their order.
    /// </summary>
    public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
    {
        if (collection == null)
            return;
        var sorted = collection.Select((item, index) => (item, index))
            .OrderBy(x => x, Comparer<(T item, int index)>.Create((a, b) =>
            {
                var result = comparison(a.item, b.item);
                return result != 0 ? result : a.index.CompareTo(b.index);
            }))
            .Select(x => x.item)
            .ToList();
        for (var target = 0; target < sorted.Count; target++)
        {
            var current = collection.IndexOf(sorted[target], target);
            if (current != target)
                collection.Move(current, target);
        }
    }

    static int IndexOf<T>(this ObservableCollection<T> collection, T item, int start)
    {
        var comparer = EqualityComparer<T>.Default;
        for (var i = start; i < collection.Count; i++)
            if (comparer.Equals(collection[i], item))
                return i;
        return -1;
    }

    /// <summary>Appends value from startIndex to its end (nothing when it is shorter).</summary>
    public static void AppendFrom(System.Text.StringBuilder sb, string value, int startIndex)
    {
        if (value != null && value.Length > startIndex)
            sb.Append(value, startIndex, value.Length - startIndex);
    }
}
