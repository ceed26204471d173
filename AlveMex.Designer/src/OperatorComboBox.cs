/*
 * Edits the Operator property of both DataAction types through a fixed, non-editable choice of =,
 * + or -, with the selection two-way bound to the property node's Value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ICSharpCode.WpfDesign.PropertyGrid;

[PropertyEditor(typeof(AlveMex.Data.X.DataAction), "Operator")]
[PropertyEditor(typeof(AlveMex.Data.DataAction), "Operator")]
public sealed class OperatorComboBox : ComboBox
{
    public OperatorComboBox()
    {
        // A subclass would not pick up an implicit style keyed on ComboBox, so that style is
        // looked up dynamically under the base type's key.
        this.SetResourceReference(StyleProperty, typeof(ComboBox));
        IsEditable = false;
        Items.Add("=");
        Items.Add("+");
        Items.Add("-");
        SetBinding(SelectedValueProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });
    }
}
