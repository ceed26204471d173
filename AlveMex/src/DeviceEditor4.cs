/*
 * Edits one Device that belongs to a BaseDeviceSource. It offers every FontSymbol name as an icon
 * choice and shows only the DisplayName and Icon fields, plus Id when the source is an
 * AlexaVoiceService. Delete removes the device from the source's Devices collection.
 */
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
using System.Threading;
using System.Threading.Tasks;
using Device = AlveMex.Data.Device;

internal class DeviceEditor4 : DefaultEditor
{
    private readonly BaseDeviceSource deviceSource;
    private CollectionForEditor icons = new CollectionForEditor();

    public DeviceEditor4(BaseDeviceSource deviceSource, Device device)
      : base((object) device)
    {
      this.deviceSource = deviceSource;
      List<string> list = ((IEnumerable<FontSymbol>) Enum.GetValues(typeof (FontSymbol))).Cast<FontSymbol>().Select<FontSymbol, string>((Func<FontSymbol, string>) (symbol => symbol.ToString())).ToList<string>();
      // A stored icon that is not a FontSymbol name is put first in the list, so the current value
      // can still be chosen.
      if (!string.IsNullOrEmpty(device.Icon) && !list.Contains(device.Icon))
        list.Insert(0, device.Icon);
      foreach (string str in list)
        this.icons.Add(new CollectionForEditorItem((object) str, str, str));
    }

    public override string Title => "Device";

    public BaseDeviceSource GetDeviceSource() => this.deviceSource;

    public Device GetDevice() => (Device) this.EditObject;

    public override bool AlertIfChangesOnBack => true;

    public override Task Delete(CancellationToken token)
    {
      this.GetDeviceSource().Devices.Remove(this.GetDevice());
      // Removal is synchronous, so an already completed task is returned.
      return Task.FromResult<int>(0);
    }

    public override CollectionForEditor GetItemsSource(string fieldName)
    {
      return !(fieldName == "Icon") ? (CollectionForEditor) null : this.icons;
    }

    public override string GetLabel(string fieldName, string defaultLabel)
    {
      // Id is labelled "Voice Command" for Alexa sources and "Id" otherwise; other fields use the
      // base label.
      return !(fieldName == "Id") ? base.GetLabel(fieldName, defaultLabel) : !((object) this.GetDeviceSource() is AlexaVoiceService) ? "Id" : "Voice Command";
    }

    public override bool IsVisible(string propertyName, bool showVisible)
    {
      switch (propertyName)
      {
        case "Id":
          return (object) this.GetDeviceSource() is AlexaVoiceService;
        case "DisplayName":
          return true;
        case "Icon":
          return true;
        default:
          return false;
      }
    }
}
