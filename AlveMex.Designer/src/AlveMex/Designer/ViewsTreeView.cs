/*
 * Handles drag-and-drop for a views tree that holds pages, page folders, group collections, groups
 * and group devices. GetItemList finds the list a dragged item currently lives in, and
 * GetTargetList maps a drop target, found by its Tag or its data type, to the list it receives
 * into. Insert runs the base move and, when pages were moved, asks the view model to rebuild its
 * list of pages that can be navigated to.
 */
using AlveMex.Data;
using AlveMex.Designer.Controls;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AlveMex.Designer
{
    public class ViewsTreeView : DraggableTreeView
    {

        protected override void Insert(DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy)
        {
            // Only the first dragged item is checked, so the refresh happens when the selection
            // starts with a page reference.
            var isPageCollection = items?.FirstOrDefault()?.DataContext is PageReferenceBase;

            base.Insert(target, items, after, copy);

            if (isPageCollection)
            {
                AppViewModel.Current.RefreshNavigatePagesList();
            }
        }

        public override System.Collections.IList GetItemList(DragTreeViewItem treeViewItem)
        {
            var dataContext = treeViewItem.DataContext;

            if (dataContext is PageFolder || dataContext is PageReference)
            {
                return GetPageContainer(treeViewItem);
            }
            else if (dataContext is GroupCollection)
            {
                return AppViewModel.Current.Groups;
            }
            else if (dataContext is Group)
            {
                return AppViewModel.Current.GetGroupCollection(dataContext as Group).Groups;
            }
            else if (dataContext is GroupDevice)
            {
                return AppViewModel.Current.GetGroup(dataContext as GroupDevice).Devices;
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

            // The root nodes are recognised by their Tag strings: "PAGES_TAG" maps to the
            // top-level page list and "ROOMS_TAG" to the groups.
            if (tag?.ToString() == "PAGES_TAG")
            {
                return AppViewModel.Current.Pages;
            }
            else if (dataContext?.GetType() == typeof(PageFolder))
            {
                return (dataContext as PageFolder).Pages;
            }
            else if (tag?.ToString() == "ROOMS_TAG")
            {
                return AppViewModel.Current.Groups;
            }
            else if (dataContext?.GetType() == typeof(GroupCollection))
            {
                return (dataContext as GroupCollection).Groups;
            }
            else if (dataContext?.GetType() == typeof(Group))
            {
                return (dataContext as Group).Devices;
            }

            return null;
        }

        /// <summary>
        /// A page's list is decided by its parent tree item: the pages root gives the top-level
        /// Pages, and a folder gives that folder's Pages.
        /// </summary>
        public System.Collections.IList GetPageContainer(TreeViewItem treeViewItem)
        {
            var parent = GetTreeViewItemParent(treeViewItem);

            if (parent?.Tag?.ToString() == "PAGES_TAG")
            {
                return AppViewModel.Current.Pages;
            }

            var parentDataContext = parent.DataContext;

            if (parentDataContext is PageFolder)
            {
                return (parentDataContext as PageFolder).Pages;
            }

            // A parent that is neither the pages root nor a folder shows a message and returns
            // null, so the drag has no source list.
            MessageBox.Show("Unknown parent.");

            return null;
        }
    }
}
