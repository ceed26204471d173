/*
 * Property-grid editor for a trigger's Value, built as an autocomplete combo box. Its text is
 * two-way bound to Value and written back only when focus leaves. Each time it gets focus it
 * rebuilds its suggestions: False and True when the trigger's Property is IsEnabled, IsChecked or
 * IsPressed, and an empty list otherwise.
 */
using System.Collections.Generic;
using System.Windows;
using ICSharpCode.WpfDesign.PropertyGrid;
using DotNetKit.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls;

namespace AlveMex.Designer.PropertyGrid.Editors
{
    [PropertyEditor(typeof(AlveMex.Data.Trigger), nameof(AlveMex.Data.Trigger.Value))]
    public class TriggerValueEditor : AutoCompleteComboBox
    {
        public TriggerValueEditor() : base()
        {
            // The path resolves against the DataContext, so typing changes nothing until the box
            // loses focus.
            SetBinding(ComboBox.TextProperty, new Binding(nameof(AlveMex.Data.Trigger.Value)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus } );
            GotFocus += NavigatePagesEditor_GotFocus;
        }

        private void NavigatePagesEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            List<string> list = new List<string>();
            if (DataContext is PropertyNode node)
            {
                if (node.FirstProperty.DesignItem.Component is AlveMex.Data.Trigger trigger)
                {
                    string propertyName = trigger.Property;

                    // The match is exact and case-sensitive; any other name, including null,
                    // leaves no suggestions.
                    if (propertyName == "IsEnabled" || propertyName == "IsChecked" || propertyName == "IsPressed")
                    {
                        list.Add("False");
                        list.Add("True");
                    }
                }
            }

            // Assigned even when empty, so suggestions from an earlier focus never carry over.
            ItemsSource = list;
        }
    }
}
