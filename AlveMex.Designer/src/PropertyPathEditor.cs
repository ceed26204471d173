/*
 * Edits every PropertyPath-typed property through a combo box whose text converts to and from a
 * path and whose choices are the app's variables.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ICSharpCode.WpfDesign.PropertyGrid;
using App.Converters;

[TypeEditor(typeof(PropertyPath))]
public sealed class PropertyPathEditor : ComboBoxBase
{
    public PropertyPathEditor()
    {
        SetBinding(TextProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            Converter = new App.Converters.PropertyPathConverter()
        });

        ItemsSource = AlveMex.AppViewModel.Current.Variables;
    }
}
