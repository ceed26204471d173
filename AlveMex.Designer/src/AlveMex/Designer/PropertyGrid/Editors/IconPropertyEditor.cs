/*
 * Auto-complete combo box that edits the Icon property of shortcuts, tabs, devices, device groups,
 * device scenes, groups, group collections and scenes. Its text is bound two-way to the property
 * item's Value, and items are drawn with a shared icon template and container style. The icon list
 * is fetched again each time the box gains focus, so icons added since the last focus appear.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
using Binding = System.Windows.Data.Binding;
using System.Windows.Controls;
using DotNetKit.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex.Data;
using AlveMex.Designer.Controls;

namespace AlveMex.Designer.PropertyGrid.Editors;

[PropertyEditor(typeof(Shortcut), nameof(Shortcut.Icon))]
[PropertyEditor(typeof(Tab), nameof(Tab.Icon))]
[PropertyEditor(typeof(Device), nameof(Device.Icon))]
[PropertyEditor(typeof(DeviceGroup), nameof(DeviceGroup.Icon))]
[PropertyEditor(typeof(DeviceScene), nameof(DeviceScene.Icon))]
[PropertyEditor(typeof(GroupCollection), nameof(GroupCollection.Icon))]
[PropertyEditor(typeof(Group), nameof(Group.Icon))]
[PropertyEditor(typeof(Scene), nameof(Scene.Icon))]
public class IconPropertyEditor : AutoCompleteComboBox {
    
    public IconPropertyEditor() {
        // PropertyChanged writes every typed character to Value at once instead of waiting for
        // focus to leave.
        SetBinding(TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        ItemTemplate = global::App.Converters.EditorResources.GetIconItemTemplate();
        ItemContainerStyle = global::App.Converters.EditorResources.GetIconItemContainerStyle();
        VerticalContentAlignment = VerticalAlignment.Center;
        GotFocus += NavigatePagesEditor_GotFocus;
    }

    private void NavigatePagesEditor_GotFocus(object sender, RoutedEventArgs e) {
        // A fresh list from the view model replaces the previous one on every focus.
        ItemsSource = AppViewModel.Current.GetAvailableIcons();
    }
}
