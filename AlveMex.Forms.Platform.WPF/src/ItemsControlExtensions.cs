/*
 * Gets the container WPF generated for an item, or null if none exists yet.
 */
using System.Windows;
using System.Windows.Controls;

internal static class ItemsControlExtensions
{
    internal static DependencyObject GetContainerFromItem(this ItemsControl items, object item)
    {
        return items.ItemContainerGenerator.ContainerFromItem(item);
    }
}
