using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Collections.Generic
{
    /// <summary>
    /// Assumes the lists are already sorted ascending by CompareTo.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Inserts an item into the colleciton into it's sorted position.
        /// </summary>
        public static void InsertIntoSortedPosition<T>(this IList<T> collection, T newItem) where T : System.IComparable
        {
            // Insert the item at the right possition.
            for (int i = 0; i < collection.Count; i++)
            {
                T item = collection[i];
                // Strict less-than places a new item after any equal items, keeping insertion
                // order among ties.
                if (newItem.CompareTo(item) < 0)
                {
                    collection.Insert(i, newItem);
                    return;
                }
            }
            collection.Add(newItem);
        }

        /// <summary>
        /// Inserts an item into the ObservableCollection into it's sorted position.
        /// </summary>
        public static void AddAndMoveIntoSortedPosition<T>(this ObservableCollection<T> collection, T newItem) where T : System.IComparable
        {
            // Add the item to the end of the observable list.
            collection.Add(newItem);

            // The item just added sits at the last index, even when an equal element precedes it.
            int count = collection.Count - 1;
            // A -1 here means the item belongs at the end, where Add already put it, so no move is
            // needed.
            int newIndex = IndexOfIntoSortedPosition<T>(collection, newItem);
            if (newIndex >= 0 && newIndex != count)
            {
                // Move the new item to the correct sorted position.
                collection.Move(count, newIndex);
            }
        }

        /// <summary>
        /// Finds out the index of an item in a sorted list.
        /// </summary>
        private static int IndexOfIntoSortedPosition<T>(this IList<T> collection, T newItem) where T : System.IComparable
        {
            for (int i = 0; i < collection.Count; i++)
            {
                T item = collection[i];
                if (newItem.CompareTo(item) < 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces an object in the IList.
        /// </summary>
        public static void Replace<T>(this IList<T> collection, T oldDevice, T newDevice)
        {
            // If oldDevice is absent the index is -1 and Insert throws.
            int index = collection.IndexOf(oldDevice);
            collection.Remove(oldDevice);
            collection.Insert(index, newDevice);
        }

        /// <summary>
        /// Null keys are skipped and a duplicate key is overwritten only by a non-null value, so it
        /// never throws on duplicates.
        /// </summary>
        public static Dictionary<TKey, TElement> ToSafeDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector)
        {
            Dictionary<TKey, TElement> d = new Dictionary<TKey, TElement>();
            foreach (TSource element in source)
            {
                TKey key = keySelector(element);
                TElement value = elementSelector(element);
                if (key == null) continue;
                if (!d.ContainsKey(key))
                {
                    d.Add(key, value);
                }
                else if (value != null)
                {
                    d[key] = value;
                }
            }
            return d;
        }
    }
}
