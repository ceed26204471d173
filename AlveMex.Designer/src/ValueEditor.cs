/*
 * Edits a Setter's Value as an editable field bound through BindingValueConverter, whose button
 * opens the binding dialog with a TextBox for plain values and resources visible. Before showing
 * it, the TargetType property in the same category decides whether multi-binding is offered.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using App.Converters;
using ICSharpCode.WpfDesign.PropertyGrid;

[PropertyEditor(typeof(AlveMex.Data.Setter), "Value")]
public sealed class ValueEditor : PropertyEditorBase
{
    public ValueEditor()
    {
        IsReadOnly = false;
        ButtonClick += OnBrowseClick;
        SetBinding(ValueProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            Converter = new BindingValueConverter(this)
        });
    }

    private void OnBrowseClick(object sender, RoutedEventArgs e)
    {
        var editor = new AlveMex.Designer.Dialogs.BindingDialog
        {
            ResourceVisibility = Visibility.Visible,
            ValueControl = new TextBox(),
            ValueProperty = TextBox.TextProperty,
            Owner = Application.Current.MainWindow,
            DataContext = this
        };
        editor.PropertyNode = DataContext as PropertyNode;
        var category = editor.PropertyNode?.Category;
        // Without a category the dialog's own multi-binding visibility is left unchanged.
        if (category is not null)
        {
            // A missing TargetType gives null, and null or a non-string fails the pattern below,
            // so multi-binding collapses; "Button" collapses it, "ImageButton" shows it.
            var name = category.Properties.Where(s => s.Name == "TargetType").FirstOrDefault()?.Value;
            if (name is "Image" or "ImageButton" or "MediaBrowser")
            {
                editor.MultiBindingVisibility = Visibility.Visible;
            }
            else
            {
                editor.MultiBindingVisibility = Visibility.Collapsed;
            }
        }
        editor.ShowDialog();
    }
}
