using System;
using System.Collections.Generic;
using System.Linq;
using AlveMex.App.Pages;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlveMex.App.Views;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Device = AlveMex.Data.Device;

namespace AlveMex.App
{
internal abstract partial class AppManagerBase
{
    /// <summary>
    /// Shows the devices in a multi-select list inside an alert. Returns the chosen devices on OK.
    /// On Cancel or any exception it returns selectedDevices unchanged.
    /// </summary>
    public async Task<IEnumerable<Device>> SelectDevices(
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
          editor.ItemTemplate = CollectionViewTemplates.GenerateDefaultTemplate("DisplayName", color);
        }
        else if (Xamarin.Forms.Device.RuntimePlatform == "WPF")
        {
          Xamarin.Forms.Color black = Xamarin.Forms.Color.Black;
          editor = ControlFactory.CreateCollectionView(35.0);
          editor.ItemTemplate = CollectionViewTemplates.GenerateSmallTemplate("DisplayName", black);
        }
        else if (Xamarin.Forms.Device.RuntimePlatform == "Android")
        {
          Xamarin.Forms.Color color = Theme.ForegroundColor;
          editor = ControlFactory.CreateCollectionView(40.0);
          editor.ItemTemplate = CollectionViewTemplates.GenerateCheckBoxTemplate("DisplayName", color);
          editor.Margin = new Thickness(18.0, 0.0);
          editor.WidthRequest = 400.0;
        }
        else
        {
          Xamarin.Forms.Color foregroundColor = Theme.ForegroundColor;
          editor = ControlFactory.CreateCollectionView(44.0);
          editor.ItemTemplate = CollectionViewTemplates.GenerateDefaultTemplate("DisplayName", foregroundColor);
        }
        editor.SelectionMode = SelectionMode.Multiple;
        editor.BackgroundColor = Xamarin.Forms.Color.Transparent;
        editor.ItemsSource = items;
        // The current members are copied into a new list, so changing the selection in the editor
        // does not alter the caller's sequence.
        editor.SelectedItems = new List<object>(selectedDevices);
        if (await DisplayFormsAlert("Group", "OK", "Cancel", editor))
          return editor.SelectedItems.Cast<Device>();
      }
      catch
      {
      }
      return selectedDevices;
    }
}
}
