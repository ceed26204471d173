/*
 * Recursively expands or collapses tree views and their items, where CollapseAll is ExpandAll with
 * false. Each node's own flag is set before its children are visited.
 */
using System.Windows.Controls;

namespace AlveMex.Designer.Extensions;

public static class TreeViewExtensions
{
    public static void CollapseAll(this TreeView treeView)
    {
        treeView.ExpandAll(false);
    }

    public static void CollapseAll(this TreeViewItem treeViewItem)
    {
        treeViewItem.ExpandAll(false);
    }

    public static void ExpandAll(this TreeView treeView, bool isExpanded = true)
    {
        foreach (object item in treeView.Items)
        {
            if (treeView.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem container)
            {
                container.ExpandAll(isExpanded);
            }
        }
    }

    public static void ExpandAll(this TreeViewItem treeViewItem, bool isExpanded = true)
    {
        treeViewItem.IsExpanded = isExpanded;
        foreach (object item in treeViewItem.Items)
        {
            // ContainerFromItem yields null for items whose containers were never generated, such
            // as those under a never-expanded or virtualized parent. Those items and their
            // subtrees are skipped.
            TreeViewItem container = treeViewItem.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (container != null)
            {
                container.ExpandAll(isExpanded);
            }

            if (container != null)
            {
                container.IsExpanded = isExpanded;
            }
        }
    }
}
