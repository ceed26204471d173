/*
 * Combo box editor for a Setter's Property, offering the public property names of the type
 * selected in the designer, minus the ones the property grid hides.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using App.Converters;
using AlveMex;
using AlveMex.Designer.PropertyGrid;
using ICSharpCode.WpfDesign.PropertyGrid;

[PropertyEditor(typeof(AlveMex.Data.Setter), "Property")]
public sealed class SetterPropertyEditor : ComboBoxBase
{
    public SetterPropertyEditor()
    {
        this.SetBinding(ComboBox.TextProperty, new Binding(StringTable.Get(1892158035)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        this.GotFocus += OnGotFocus;
    }

    private void OnGotFocus(object sender, RoutedEventArgs e)
    {
        List<string> list = new List<string>();
        var type = XamlDesignService.GetSelectedType();

        if (type != null)
        {
            // Public instance and static properties, inherited ones included.
            var props = type.GetProperties();

            foreach (var item in props)
            {
                // Skips the name from the same string table entry ButtonDefaultInitializer uses
                // for the events collection.
                if (item.Name == StringTable.Get(1892169239))
                    continue;

                // Names the property grid does not show (no group, or event handlers) are excluded.
                switch (XamlPropertyGrid.MapNameToCategoryKey(item.Name))
                {
                    case FilterResult.no:
                    case FilterResult.event_handler:
                        continue;
                }

                // Reflection can return one name twice when a derived type hides a property with
                // new, and only the first is kept.
                if (!list.Contains(item.Name))
                    list.Add(item.Name);
            }
        }

        // With no selected type the list stays empty.
        list.Sort();
        this.ItemsSource = list;
    }
}
