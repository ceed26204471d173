/*
 * Supplies the Event property of an event trigger with a combo box whose text is two-way bound to
 * the property node's Value. Its list of event names is rebuilt each time the box gets focus, from
 * the type XamlDesignService reports as selected, so it follows the selection without any other
 * notification.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using App.Converters;
using AlveMex;
using AlveMex.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;

[PropertyEditor(typeof(AlveMex.Data.EventTrigger), "Event")]
public sealed class EventNameComboBox : ComboBoxBase
{
    public EventNameComboBox()
    {
        // PropertyChanged pushes each typed character to Value at once, instead of waiting for
        // focus to leave the box.
        SetBinding(TextProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });
        GotFocus += OnGotFocus;
    }

    private void OnGotFocus(object sender, RoutedEventArgs e)
    {
        // Types are compared with ==, so only the exact type matches; a subclass of Button, or a
        // null result, falls through to the plain GotFocus/LostFocus list.
        var name = XamlDesignService.GetSelectedType();
        var items = new List<string>();
        if (name == typeof(AppBarButton))
        {
            items.Add("Click");
        }
        else
        {
            items.Add("GotFocus");
            items.Add("LostFocus");
            if (name == typeof(Button) || name == typeof(ImageButton))
            {
                items.Add("DoubleClick");
                items.Add("IsFocused");
                items.Add("Click");
                items.Add("Disable");
                items.Add("Enable");
                items.Add("Visible");
            }
            else if (name == typeof(ToggleSwitch))
            {
                items.Add("IsFocused");
                items.Add("Visible");
            }
            else if (name == typeof(GridView) || name == typeof(AlveMex.Controls.ComboBox))
            {
                items.Add("SelectionChanged");
            }
            else if (name == typeof(MediaBrowser))
            {
                items.Add("EnteringMediaPlayer");
                items.Add("EnteringMediaList");
            }
            else if (name == typeof(AlveMex.Controls.MediaElement))
            {
                items.Add("CurrentStateChanged");
                items.Add("MediaEnded");
                items.Add("MediaFailed");
                items.Add("MediaOpened");
                items.Add("TrackChanged");
            }
            else if (name == typeof(Tile))
            {
                items.Add("Click");
            }
            else if(name == typeof(ContentPage))
            {
                items.Add("PageClosing");
            }
        }
        // Names end up alphabetical whatever the insertion order; for a ToggleSwitch the list
        // becomes GotFocus, IsFocused, LostFocus, Visible.
        items.Sort();
        ItemsSource = items;
    }
}
