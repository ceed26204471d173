/*
 * An immutable holder that pairs a name with a list of ItemHandler entries and a list of
 * StateGroupItem tags, exposed through getter methods. The constructor stores the references it is
 * given, with no null checks.
 */
using System.Collections.Generic;

namespace AlveMex.App
{
    internal sealed class Item : StateItem
    {
        private readonly IReadOnlyList<ItemHandler> items;
        private readonly IReadOnlyList<StateGroupItem> tags;
        private readonly string name;

        public Item(string name, IReadOnlyList<ItemHandler> items, IReadOnlyList<StateGroupItem> tags)
        {
            this.name = name;
            this.items = items;
            this.tags = tags;
        }

        internal IReadOnlyList<ItemHandler> GetItems()
        {
            return items;
        }

        internal IReadOnlyList<StateGroupItem> GetTags()
        {
            return tags;
        }

        internal string GetName()
        {
            return name;
        }
    }
}
