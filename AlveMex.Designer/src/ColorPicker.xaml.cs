/*
 * Provides the property-grid editor for every Brush-typed property: the text field is read-only,
 * and the button opens a binding dialog whose value control is a BrushHost color picker.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ICSharpCode.WpfDesign.PropertyGrid;
using App.Converters;

[TypeEditor(typeof(System.Windows.Media.Brush))]
public sealed class BrushEditor : PropertyEditorBase
{
    public BrushEditor()
    {
        IsReadOnly = true;
        ButtonClick += BrushEditor_ButtonClick;
        SetBinding(ValueProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            Converter = new BindingValueConverter(this)
        });
    }

    void BrushEditor_ButtonClick(object sender, RoutedEventArgs e)
    {
        // The dialog gets this editor as its data context, and it gets the grid's property node
        // from the editor's own data context.
        new AlveMex.Designer.Dialogs.BindingDialog
        {
            ResourceVisibility = Visibility.Visible,
            ValueControl = new BrushHost(),
            ValueProperty = BrushHost.brushProperty,
            Owner = Application.Current.MainWindow,
            DataContext = this,
            PropertyNode = DataContext as PropertyNode
        }.ShowDialog();
    }
}
