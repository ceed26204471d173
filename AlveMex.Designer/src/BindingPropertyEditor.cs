/*
 * Combo box editor for the Binding property of conditions, triggers and data actions, offering the
 * app's variables as choices.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using App.Converters;
using AlveMex;
using ICSharpCode.WpfDesign.PropertyGrid;

[PropertyEditor(typeof(AlveMex.Data.X.Condition), "Binding")]
[PropertyEditor(typeof(AlveMex.Data.X.Trigger), "Binding")]
[PropertyEditor(typeof(AlveMex.Data.X.DataAction), "Binding")]
public sealed class BindingPropertyEditor : ComboBoxBase
{
    public BindingPropertyEditor()
    {
        // The two-way binding with a PropertyChanged trigger writes each keystroke through
        // ValueBindingConverter to the data context at the string table path.
        this.SetBinding(ComboBox.TextProperty, new Binding(StringTable.Get(1892158035)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = new ValueBindingConverter() });
        this.GotFocus += OnGotFocus;
    }

    private void OnGotFocus(object sender, RoutedEventArgs e)
    {
        ItemsSource = AppViewModel.Current.Variables;
    }
}
