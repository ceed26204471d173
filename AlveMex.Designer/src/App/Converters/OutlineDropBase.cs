using System.Collections;
using System.Linq;
using ICSharpCode.WpfDesign.Designer.OutlineView;

namespace App.Converters
{
    /// <summary>
    /// A project outline tree whose items move by drag and drop within the project's lists. The
    /// subclasses name the list an item may be dropped into (menu items, tabs); an item without
    /// one is no drop target.
    /// </summary>
    public abstract class OutlineDropBase : DragTreeView
    {
        public virtual IList GetNavigationItemsForDrop(DragTreeViewItem item) => null;

        public virtual IList GetPageItemsForDrop(DragTreeViewItem item) => null;

        public virtual IList GetTabbedPageTabs(DragTreeViewItem dragItem) => null;

        public virtual IList GetTabCollection(DragTreeViewItem targetItemsControl) => null;

        IList GetDropList(DragTreeViewItem item)
        {
            return GetNavigationItemsForDrop(item) ?? GetPageItemsForDrop(item) ?? GetTabbedPageTabs(item) ?? GetTabCollection(item);
        }

        protected override bool CanInsert(DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy)
        {
            var list = GetDropList(target);
            return list != null && items.All(item => item != target && list.Contains(item.DataContext));
        }

        /// <summary>The dragged items move in their list to the place of the target item.</summary>
        protected override void Insert(DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy)
        {
            var list = GetDropList(target);
            foreach (var item in items)
            {
                list.Remove(item.DataContext);
                int index = list.IndexOf(target.DataContext);
                list.Insert(index < 0 ? list.Count : index, item.DataContext);
            }
        }
    }
}
