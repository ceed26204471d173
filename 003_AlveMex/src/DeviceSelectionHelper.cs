using System;
using System.Collections.Generic;
using System.Linq;
using AlveMex.App;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlveMex.App.Views;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Device = AlveMex.Data.Device;

internal static class DeviceSelectionHelper
{
    /// <summary>
    /// Shows the devices in a multi-select list inside an alert. Returns the chosen devices on OK.
    /// On Cancel or any exception it returns selectedDevices unchanged.
    /// </summary>
    public static async Task<IEnumerable<Device>> SelectDevicesAsync(
      IEnumerable<Device> devices,
      IEnumerable<Device> selectedDevices)
    {
      try
      {
        ExtendedObservableCollection<Device> items = new ExtendedObservableCollection<Device>();
        items.AddRange(devices);
        SelectableItemsView editor;
        if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
        {
          // iOS 13 and later use the theme foreground; earlier iOS versions use black text.
          Color color = DeviceInfo.Version.Major >= 13 ? Theme.ForegroundColor : Xamarin.Forms.Color.Black;
          editor = new ExtendedListView()
          {
            RowHeight = 44
          };
          editor.ItemTemplate = BindingTemplates.b("DisplayName", color);
        }
        else if (Xamarin.Forms.Device.RuntimePlatform == "WPF")
        {
          Xamarin.Forms.Color black = Xamarin.Forms.Color.Black;
          editor = LayoutHelpers.a(35.0);
          editor.ItemTemplate = BindingTemplates.a("DisplayName", black);
        }
        else if (Xamarin.Forms.Device.RuntimePlatform == "Android")
        {
          Xamarin.Forms.Color color = Theme.ForegroundColor;
          editor = LayoutHelpers.a(40.0);
          editor.ItemTemplate = BindingTemplates.c("DisplayName", color);
          editor.Margin = new Thickness(18.0, 0.0);
          editor.WidthRequest = 400.0;
        }
        else
        {
          Xamarin.Forms.Color foregroundColor = Theme.ForegroundColor;
          editor = LayoutHelpers.a(44.0);
          editor.ItemTemplate = BindingTemplates.b("DisplayName", foregroundColor);
        }
        editor.SelectionMode = SelectionMode.Multiple;
        editor.BackgroundColor = Xamarin.Forms.Color.Transparent;
        editor.ItemsSource = items;
        // The current members are copied into a new list, so changing the selection in the editor
        // does not alter the caller's sequence.
        editor.SelectedItems = new List<object>(selectedDevices);
        if (await AppManagerBase.Current.DisplayFormsAlert("Group", "OK", "Cancel", editor))
          return editor.SelectedItems.Cast<Device>();
      }
      catch
      {
      }
      return selectedDevices;
    }
}
