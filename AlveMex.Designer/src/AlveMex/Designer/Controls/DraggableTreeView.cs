/*
 * A drag-and-drop tree view that moves data items between lists supplied by subclasses:
 * GetItemList gives the list a dragged item leaves, and GetTargetList gives the drop target's
 * list. CanInsert accepts a drop only when all dragged items share one runtime type that the
 * target list's generic element type can hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.WpfDesign.Designer.OutlineView;

namespace AlveMex.Designer.Controls;

public abstract class DraggableTreeView : DragTreeView
{
    public abstract IList GetItemList (DragTreeViewItem treeViewItem);
    public abstract IList GetTargetList (DragTreeViewItem target);

    protected override bool CanInsert (DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy)
    {
        var type = GetItemsDataType (items);
        if (type is not null)
        {
            var list = GetTargetList (target);
            Type b = list?.GetType ().GetGenericArguments ().Single ();
            return b is not null && b.IsAssignableFrom(type);
        }
        return false;
    }

    protected override void Insert (DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy)
    {
        var targetList = GetTargetList (target);
        // Going in reverse with a fixed insertion point keeps the dragged order. Dropping X,Y
        // after A in [A,B] gives [A,Y,B], then [A,X,Y,B].
        foreach (var dragItem in items.Reverse())
        {
            object item = dragItem.DataContext;
            // The item leaves its source list first, so for a move within one list the index of
            // after is found in the shortened list.
            GetItemList (dragItem).Remove (item);
            if (after != null)
            {
                int i = targetList.IndexOf (after.DataContext) + 1;
                targetList.Insert (i, item);
            }
            else
            {
                targetList.Insert (0, item);
            }
        }
    }

    public Type GetItemsDataType (IEnumerable<DragTreeViewItem> items)
    {
        // Returns null unless exactly one distinct DataContext type is present.
        var result = items?.Select(x => x.DataContext?.GetType())?.Distinct();
        var types = result as Type[] ?? result?.ToArray();
        return types is not null && types.Count() == 1 ? types.FirstOrDefault() : null;
    }

    public ItemsControl GetTreeViewItemParent (TreeViewItem item)
    {
        DependencyObject parent = VisualTreeHelper.GetParent(item);
        while (parent != null && !(parent is TreeViewItem || parent is TreeView))
            parent = VisualTreeHelper.GetParent(parent);
        return parent as ItemsControl;
    }
}
