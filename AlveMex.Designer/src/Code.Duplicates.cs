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

[PropertyEditor(typeof(AlveMex.Controls.Slider), "Value")]
[PropertyEditor(typeof(AlveMex.Controls.MediaElement), "Source")]
[PropertyEditor(typeof(AlveMex.Controls.Button), "Text")]
[PropertyEditor(typeof(AlveMex.Controls.Label), "Text")]
[PropertyEditor(typeof(AlveMex.Controls.WebImage), "Source")]
[PropertyEditor(typeof(Selector), "SelectedValue")]
[PropertyEditor(typeof(AlveMex.Data.MethodAction), "Parameters")]
[PropertyEditor(typeof(AlveMex.Data.DataAction), "Value")]
[PropertyEditor(typeof(AlveMex.Controls.ComboBox), "ItemsSource")]
[PropertyEditor(typeof(AlveMex.Controls.GridView), "ItemsSource")]
[PropertyEditor(typeof(AlveMex.Controls.WebBrowser), "Url")]
[PropertyEditor(typeof(AlveMex.Controls.Slider), "Minimum")]
[PropertyEditor(typeof(AlveMex.Data.PropertyAction), "Value")]
[PropertyEditor(typeof(AlveMex.Controls.TextBox), "Text")]
[PropertyEditor(typeof(AlveMex.Controls.Slider), "Maximum")]
[PropertyEditor(typeof(AlveMex.Controls.ListItem), "Text")]
[PropertyEditor(typeof(AlveMex.Controls.MediaBrowser), "ItemsSource")]
[PropertyEditor(typeof(AlveMex.Controls.RadioButton), "Text")]
public sealed class TextPropertyEditor : PropertyEditorBase
{
    public TextPropertyEditor()
    {
        IsReadOnly = false;
        ButtonClick += OnButtonClick;
        GotFocus += OnGotFocus;
        // PropertyChanged writes every keystroke to the property, not only when focus leaves.
        SetBinding(TextProperty, new Binding(StringTable.GetString(1892158035))
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            Converter = new BindingValueConverter(this)
        });
    }

    private void OnGotFocus(object sender, RoutedEventArgs e)
    {
        // Checked again on every focus: a value held by a MultiBinding is read-only in the box and
        // can be changed only through the dialog.
        var multiBinding = (DataContext as PropertyNode)?.ValueItem?.Component as MultiBinding;
        int num;
        if (multiBinding != null)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        IsReadOnly = (num != 0);
    }

    private void OnButtonClick(object sender, RoutedEventArgs e)
    {
        new AlveMex.Designer.Dialogs.BindingDialog
        {
            MultiBindingVisibility = Visibility.Visible,
            ValueControl = new TextBox
            {
                TextWrapping = TextWrapping.Wrap,
                AcceptsReturn = true
            },
            ValueProperty = TextBox.TextProperty,
            Owner = Application.Current.MainWindow,
            DataContext = this,
            PropertyNode = (DataContext as PropertyNode)
        }.ShowDialog().GetValueOrDefault();
    }
}

[PropertyEditor(typeof(AlveMex.Data.Trigger), "Value")]
public sealed class TriggerPropertyComboBox : ComboBoxBase
{
    public TriggerPropertyComboBox()
    {
        SetBinding(ComboBox.TextProperty, new Binding(StringTable.GetString(1892158035))
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });
        GotFocus += OnGotFocus;
    }

    private void OnGotFocus(object sender, RoutedEventArgs e)
    {
        // Rebuilt on each focus from the trigger's current Property. Only three property names get
        // the two suggested values; any other gives an empty list.
        var list = new List<string>();
        if ((((DataContext as PropertyNode)?.FirstProperty)?.DesignItem?.Component) is AlveMex.Data.Trigger trigger)
        {
            string property = trigger.Property;
            if (property == StringTable.GetString(1892174413) || property == StringTable.GetString(1892174429) || property == StringTable.GetString(1892174381))
            {
                list.Add(StringTable.GetString(1892174397));
                list.Add(StringTable.GetString(1892174345));
            }
        }
        ItemsSource = list;
    }
}

