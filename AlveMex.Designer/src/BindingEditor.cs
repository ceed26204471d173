using System;
using System.Windows;
using System.Windows.Data;
using App.Converters;
using ICSharpCode.WpfDesign.PropertyGrid;

/// <summary>
/// Read-only editor for a data action's Binding; the value can only be changed through the picker
/// dialog.
/// </summary>
[PropertyEditor(typeof(AlveMex.Controls.DataAction), "Binding")]
public sealed class BindingEditor : PropertyEditorBase
{
    public BindingEditor()
    {
        IsReadOnly = true;
        BrowseClick += OnBrowseClick;
        // "Value" is the path on the property node's data context; the converter receives this
        // editor as well as the value.
        SetBinding(ValueProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            Converter = new BindingValueConverter(this)
        });
    }

    private void OnBrowseClick(object sender, RoutedEventArgs e)
    {
        new AlveMex.Designer.Dialogs.BindingDialog
        {
            // Literal values and element bindings are hidden, so only the remaining picker options
            // apply here.
            ValueVisibility = Visibility.Collapsed,
            ElementBindingVisibility = Visibility.Collapsed,
            Owner = Application.Current.MainWindow,
            DataContext = this,
            PropertyNode = DataContext as PropertyNode
        }.ShowDialog();
    }
}
