using AlveMex.Data;
using AlveMex.Designer.Controls;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AlveMex.Designer
{
    /// <summary>
    /// Lets navigation menu entries be reordered by drag; all entries live in the start page's
    /// MenuItems list.
    /// </summary>
    public class NavigationPageTreeView : DraggableTreeView
    {
        public override System.Collections.IList GetItemList(DragTreeViewItem treeViewItem)
        {
            if (treeViewItem.DataContext is NavigationItem)
            {
                return AppViewModel.Current.StartPage.MenuItems;
            }
            else
            {
                return null;
            }
        }

        public override System.Collections.IList GetTargetList(DragTreeViewItem target)
        {
            var tag = target.Tag;

            // Dropping onto a navigation page or menu entry inserts into the same MenuItems list, so
            // drags never move entries between lists.
            if (target.DataContext is NavigationPage || target.DataContext is NavigationItem)
            {
                return AppViewModel.Current.StartPage.MenuItems;
            }


            return null;
        }
    }
}
