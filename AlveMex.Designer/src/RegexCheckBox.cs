/*
 * Presents IsRegularExpression on triggers and conditions, and IsChecked on toggle buttons, as a
 * check box two-way bound to the property node's Value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ICSharpCode.WpfDesign.PropertyGrid;

[PropertyEditor(typeof(AlveMex.Data.X.Trigger), "IsRegularExpression")]
[PropertyEditor(typeof(AlveMex.Data.X.Condition), "IsRegularExpression")]
[PropertyEditor(typeof(ToggleButton), "IsChecked")]
public sealed class RegexCheckBox : CheckBox
{
    public RegexCheckBox()
    {
        this.SetResourceReference(StyleProperty, typeof(CheckBox));
        Focusable = false;
        Height = 22;
        VerticalContentAlignment = VerticalAlignment.Center;
        // TargetNullValue makes a null Value show as unchecked rather than indeterminate.
        SetBinding(ToggleButton.IsCheckedProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            TargetNullValue = false
        });
    }
}
