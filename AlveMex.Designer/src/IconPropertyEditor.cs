/*
 * Property grid editor for Icon properties that shows the value, blocks typing when the property
 * holds a MultiBinding, and opens a dialog to pick an icon. Value is bound two-way to the grid
 * node through a BindingValueConverter that receives this editor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using App.Converters;
using AlveMex;
using AlveMex.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using Button = AlveMex.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;

[PropertyEditor(typeof(AppBarButton), "Icon")]
[PropertyEditor(typeof(ListItem), "Icon")]
[PropertyEditor(typeof(Button), "Icon")]
[PropertyEditor(typeof(IconElement), "Icon")]
public sealed class IconPropertyEditor : PropertyEditorBase
{
    public IconPropertyEditor()
    {
        // Editable by default, and OnGotFocus decides this again on each focus.
        IsReadOnly = false;
        ButtonClick += OnIconChanged;
        GotFocus += OnGotFocus;

        SetBinding(PropertyEditorBase.ValueProperty, new Binding(StringTable.Get(1892158035))
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            Converter = new BindingValueConverter(this)
        });
    }

    private void OnGotFocus(object sender, RoutedEventArgs e)
    {
        // Read-only exactly when the node's current value is a MultiBinding. A null anywhere in
        // the chain leaves it editable.
        var multiBinding = (DataContext as ICSharpCode.WpfDesign.PropertyGrid.PropertyNode)?.ValueItem?.Component as MultiBinding;
        IsReadOnly = multiBinding != null;
    }

    private void OnIconChanged(object sender, RoutedEventArgs e)
    {
        var icons = AppViewModel.Current.GetAvailableIcons();
        // The dialog gets this editor as data context plus the grid node, and lists the available
        // icons in a combo box whose Text is the edited value. ShowDialog blocks until the dialog
        // closes.
        var editor = new AlveMex.Designer.Dialogs.BindingDialog
        {
            ValueControl = new ComboBoxBase
            {
                ItemsSource = icons,
                ItemTemplate = EditorResources.GetIconItemTemplate(),
                ItemContainerStyle = EditorResources.GetIconItemContainerStyle(),
                VerticalContentAlignment = VerticalAlignment.Center,
            },
            ValueProperty = ComboBox.TextProperty,
            Owner = Application.Current.MainWindow,
            DataContext = this,
            PropertyNode = this.DataContext as ICSharpCode.WpfDesign.PropertyGrid.PropertyNode,
        };

        editor.ShowDialog();
    }
}
