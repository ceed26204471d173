// Stand-in for MultiSelectTreeView: the IsItemSelected attached property; setting it selects or deselects the tree item it is set on.
using System.Windows;
using System.Windows.Controls;

namespace MultiSelectTreeView
{
    public static class MultiSelectTreeView
    {
        public static readonly DependencyProperty IsItemSelectedProperty = DependencyProperty.RegisterAttached(
            "IsItemSelected", typeof(bool), typeof(MultiSelectTreeView), new PropertyMetadata(false, OnIsItemSelectedChanged));

        public static bool GetIsItemSelected(DependencyObject element)
        {
            return (bool)element.GetValue(IsItemSelectedProperty);
        }

        public static void SetIsItemSelected(DependencyObject element, bool value)
        {
            element.SetValue(IsItemSelectedProperty, value);
        }

        static void OnIsItemSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TreeViewItem item)
                item.IsSelected = (bool)e.NewValue;
        }
    }
}
