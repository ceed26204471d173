/*
 * Supports the designer's property grid: converters for bindings, helpers that expand or collapse
 * tree views, and editors that the PropertyEditor attributes register for specific properties of
 * AlveMex controls and data types. Each editor binds its main value through a path string fetched
 * from StringTable. Other code reads the filter and timing settings through a single UiDefaults
 * instance that can be replaced.
 */
using App.Converters;
using AlveMex;
using ICSharpCode.WpfDesign.PropertyGrid;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

/// <summary>
/// Convert strips the first nine characters and the last one from strings longer than ten
/// characters. For example, a 15-character string gives Substring(9, 5), which keeps characters 9
/// to 13. Shorter strings and non-string values pass through unchanged.
/// </summary>
public sealed class WrapperValueConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string str && str.Length > 10)
        {
            return str.Substring(9, str.Length - 10);
        }
        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string str && str.Length > 0)
        {
            // Non-empty strings are placed into a format string from StringTable. Empty strings
            // and non-string values are returned as they are.
            return string.Format(StringTable.GetString(1892161252), value);
        }
        return value;
    }
}

internal sealed class EqualityMultiConverter : IMultiValueConverter
{
    /// <summary>
    /// Returns true only when at least two values are supplied and the first two are the same
    /// instance. Because both are typed object, == checks reference identity here, not Equals. Any
    /// values after the second are ignored.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Length >= 2)
        {
            if (values[0] == values[1])
            {
                return true;
            }
            return false;
        }
        return false;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

public static class TreeViewExpandExtensions
{
    public static void CollapseTree(this TreeView tree)
    {
        tree.SetTreeExpanded(false);
    }

    public static void CollapseItem(this TreeViewItem item)
    {
        item.SetItemExpanded(false);
    }

    /// <summary>
    /// Only top-level items that already have a generated TreeViewItem container are visited.
    /// ContainerFromItem returns null for items that have no container, so those items are skipped.
    /// </summary>
    public static void SetTreeExpanded(this TreeView tree, bool expand)
    {
        foreach (var item in tree.Items)
        {
            if (tree.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem treeViewItem)
            {
                treeViewItem.SetItemExpanded(expand);
            }
        }
    }

    /// <summary>
    /// Sets this item first, then recurses into each child that has a realized container, so the
    /// whole realized subtree ends up in the same expanded state.
    /// </summary>
    public static void SetItemExpanded(this TreeViewItem item, bool expand)
    {
        item.IsExpanded = expand;
        foreach (var obj in item.Items)
        {
            if (item.ItemContainerGenerator.ContainerFromItem(obj) is TreeViewItem item2)
            {
                item2.SetItemExpanded(expand);
            }
            if (item.ItemContainerGenerator.ContainerFromItem(obj) is TreeViewItem treeViewItem)
            {
                treeViewItem.IsExpanded = expand;
            }
        }
    }
}

[PropertyEditor(typeof(AlveMex.Controls.DeviceBrowser), "DeviceGroup")]
public sealed class DeviceGroupPropertyEditor : PropertyEditorBase
{
    public DeviceGroupPropertyEditor()
    {
        IsReadOnly = true;
        ButtonClick += OnButtonClick;
        SetBinding(TextProperty, new Binding(StringTable.GetString(1892158035))
        {
            Mode = BindingMode.TwoWay,
            Converter = new BindingValueConverter(this)
        });
    }

    /// <summary>
    /// Opens a modal BindingDialog that offers the device group names in a combo box. The names
    /// array is cloned so the dialog gets its own array. The dialog's result is read but discarded.
    /// </summary>
    private void OnButtonClick(object sender, RoutedEventArgs e)
    {
        new AlveMex.Designer.Dialogs.BindingDialog
        {
            ValueControl = new ComboBoxBase
            {
                ItemsSource = (string[])AppViewModel.Current.DeviceGroupNames.Clone()
            },
            ValueProperty = ComboBox.TextProperty,
            Owner = Application.Current.MainWindow,
            DataContext = this,
            PropertyNode = (DataContext as PropertyNode)
        }.ShowDialog().GetValueOrDefault();
    }
}

[PropertyEditor(typeof(AlveMex.Data.Shortcut), "Icon")]
[PropertyEditor(typeof(AlveMex.Data.Group), "Icon")]
[PropertyEditor(typeof(AlveMex.Data.DeviceScene), "Icon")]
[PropertyEditor(typeof(AlveMex.Data.DeviceGroup), "Icon")]
[PropertyEditor(typeof(AlveMex.Data.Device), "Icon")]
[PropertyEditor(typeof(AlveMex.Data.GroupCollection), "Icon")]
[PropertyEditor(typeof(AlveMex.Data.Tab), "Icon")]
[PropertyEditor(typeof(AlveMex.Data.Scene), "Icon")]
public sealed class IconComboBox : ComboBoxBase
{
    public IconComboBox()
    {
        SetBinding(ComboBox.TextProperty, new Binding(StringTable.GetString(1892158035))
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });
        ItemTemplate = EditorResources.GetIconItemTemplate();
        ItemContainerStyle = EditorResources.GetIconItemContainerStyle();
        VerticalContentAlignment = VerticalAlignment.Center;
        // ItemsSource is rebuilt on every focus, so the list matches the icons available at that
        // moment rather than those at construction.
        GotFocus += OnGotFocus;
    }

    private void OnGotFocus(object sender, RoutedEventArgs e)
    {
        ItemsSource = AppViewModel.Current.GetAvailableIcons();
    }
}

[PropertyEditor(typeof(AlveMex.Controls.RadioButton), "IsChecked")]
[PropertyEditor(typeof(AlveMex.Controls.ListItem), "IsSelected")]
public sealed class ReadOnlyCheckBox : CheckBox
{
    public ReadOnlyCheckBox()
    {
        // Uses the theme's CheckBox style by resource reference, because an implicit style keyed
        // by CheckBox does not apply to this derived type on its own.
        SetResourceReference(StyleProperty, typeof(CheckBox));
        IsEnabled = false;
        Focusable = false;
        Height = 22.0;
        VerticalContentAlignment = VerticalAlignment.Center;
        // TargetNullValue makes a null source value display as unchecked.
        SetBinding(ToggleButton.IsCheckedProperty,
            new Binding(StringTable.GetString(1892158035))
            {
                Mode = BindingMode.TwoWay,
                TargetNullValue = false
            });
    }
}

public sealed partial class UiDefaults
{
    private static UiDefaults _instance = new UiDefaults();

    /// <summary>
    /// Wraps the selector and expected value in a FilterState and returns its Matches method as a
    /// predicate. Matches uses string ==, which is ordinal, so a null selector result matches only
    /// a null expected value.
    /// </summary>
    public Func<object, bool> CreateFilter(string expectedValue, Func<object, string> selector)
    {
        return new FilterState { Selector = selector, ExpectedValue = expectedValue }.Matches;
    }

    public int GetMaximumCount()
    {
        return int.MaxValue;
    }

    public TimeSpan GetDelay()
    {
        return TimeSpan.FromMilliseconds(300.0);
    }

    public static UiDefaults GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Replaces the shared instance that GetInstance returns; null is rejected.
    /// </summary>
    public static void SetInstance(UiDefaults instance)
    {
        if (instance == null)
        {
            throw new ArgumentNullException(StringTable.GetString(1892158022));
        }
        _instance = instance;
    }

    private sealed partial class FilterState
    {
        public Func<object, string> Selector;
        public string ExpectedValue;

        public bool Matches(object item) => Selector(item) == ExpectedValue;
    }
}
