/*
 * Limits drag-and-drop in a tree of tabbed pages so a tab can only be reordered among the tabs of
 * its own page. GetItemList finds the Tabs list that holds a dragged Tab, and GetTargetList finds
 * the list a drop target stands for. CanInsert accepts a drop only when every dragged item is in
 * the source list and both lists are the same object.
 */
using AlveMex.Data;
using AlveMex.Designer.Controls;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AlveMex.Designer
{
    public class TabbedPageTreeView : DraggableTreeView
    {
        protected override bool CanInsert(DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy)
        {
            var firstItem = items?.FirstOrDefault();

            if (firstItem != null)
            {
                var sourceList = GetItemList(firstItem);

                if (sourceList != null)
                {
                    foreach (var item in items)
                    {
                        // The source list comes from the first item only, so a selection that
                        // mixes tabs from different pages fails here.
                        if (!sourceList.Contains(item.DataContext))
                            return false;
                    }

                    var targetList = GetTargetList(target);

                    // The lists are compared by reference. Dropping a tab onto a different tabbed
                    // page, or onto one of its tabs, gives another Tabs list and is rejected.
                    if (targetList == sourceList)
                        return true;
                }
            }
            return false;
        }

        public override System.Collections.IList GetItemList(DragTreeViewItem treeViewItem)
        {
            var dataContext = treeViewItem.DataContext;

            if (dataContext is Tab tab)
            {
                return AppViewModel.Current.GetTabbedPage(tab)?.Tabs;
            }
            else
            {
                return null;
            }
        }

        public override System.Collections.IList GetTargetList(DragTreeViewItem target)
        {
            var tag = target.Tag;
            var dataContext = target.DataContext;

            if (dataContext is TabbedPage tabbedPage)
            {
                return tabbedPage.Tabs;
            }
            else if (dataContext is Tab tabControl)
            {
                // Dropping onto a tab targets the list of its owning page, so the dragged tab ends
                // up as its sibling.
                return tabControl.TabbedPageControl?.Tabs;
            }

            return null;
        }
    }
}
