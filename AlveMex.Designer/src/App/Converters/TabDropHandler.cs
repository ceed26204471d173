/*
 * Drop rule for the outline tree that allows tabs to be reordered only within their own tabbed
 * page. CanInsert takes the tab collection of the first dragged item. It rejects the drop if any
 * dragged item's data is not in that collection. It accepts the drop only when the collection
 * resolved from the drop parent is that same list instance.
 */
using AlveMex.Data;
using ICSharpCode.WpfDesign.Designer.Services;
using System;
using System.Linq;
using System.Collections;
using System.Windows;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using AlveMex;

namespace App.Converters
{
    public sealed class TabDropHandler : OutlineDropBase
    {
        protected override bool CanInsert(DragTreeViewItem dragItemsControl, DragTreeViewItem[] dragItems,
         DragTreeViewItem targetItemsControl, bool before)
        {
            var dragItem = dragItems.FirstOrDefault();

            var dragContentControl = dragItem as DragTreeViewItem;
            if (dragContentControl != null)
            {
                IList dragContainer = GetTabbedPageTabs(dragContentControl);
                if (dragContainer != null)
                {
                    foreach (var item in dragItems)
                    {
                        if (!dragContainer.Contains(item.DataContext))
                        {
                            return false;
                        }
                    }

                    // The comparison is by reference. Dragging a tab of page A onto page B gives
                    // two different Tabs lists, so CanInsert returns false.
                    var targetContainer = GetTabCollection(dragItemsControl);
                    if (targetContainer == dragContainer)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the collection that owns a tab through the view model. A non-tab item, or a tab
        /// with no page, gives null, and the drag is then rejected.
        /// </summary>
        public override IList GetTabbedPageTabs(DragTreeViewItem dragItem)
        {
            object item = dragItem.DataContext;
            if (item is Tab)
            {
                return AppViewModel.Current.GetTabbedPage((Tab)item)?.Tabs;
            }
            return null;
        }

        /// <summary>
        /// Accepts either the tabbed page itself or one of its tabs as the target, so dropping onto
        /// a sibling tab resolves to the same Tabs list.
        /// </summary>
        public override IList GetTabCollection(DragTreeViewItem targetItemsControl)
        {
            object item = targetItemsControl.DataContext;
            if (item is TabbedPage)
            {
                return (item as TabbedPage).Tabs;
            }
            if (item is Tab)
            {
                return ((Tab)item).TabbedPageControl?.Tabs;
            }
            return null;
        }
    }
}
