/*
 * Editor that lists the given devices under one "Device" entry, with each device's display name
 * shown as its label.
 */
using AlveMex.Data;
using System.Collections.Generic;
using System.Linq;

internal sealed class DeviceCollectionEditor : DefaultEditor
{
    private CollectionForEditor items = new CollectionForEditor();

    public DeviceCollectionEditor(BaseDeviceSource source, NewDevice newDevice, IEnumerable<Device> devices) : base(newDevice)
    {
        // A null devices sequence reaches AddRange as null rather than as an empty list.
        items.AddRange(
            devices?.Select(device => new CollectionForEditorItem(device, device.DisplayName, null))
        );
    }

    public override string Title
    {
        get
        {
            return "Device";
        }
    }

    public override CollectionForEditor GetItemsSource(string name)
    {
        // The match is exact and case-sensitive, so any other name, "device" included, gets null.
        if (name == "Device")
        {
            return items;
        }

        return null;
    }
}
