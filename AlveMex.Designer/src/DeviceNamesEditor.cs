/*
 * Supplies the editor for a group device: the app's device names are the choices for its Devices
 * property, and every other property is hidden.
 */
using System.Linq;

class DeviceNamesEditor : AlveMex.Data.DefaultEditor
{
    /// <summary>
    /// Filled once in the constructor from the app's device names, with each name passed as both
    /// arguments of its item.
    /// </summary>
    readonly AlveMex.Data.CollectionForEditor deviceNames = new AlveMex.Data.CollectionForEditor();

    public DeviceNamesEditor(AlveMex.Data.GroupDevice group) : base(group)
    {
        deviceNames.AddRange(AlveMex.AppViewModel.Current.DeviceNames.Select(x => new AlveMex.Data.CollectionForEditorItem(x, x)));
    }

    public override string Title => "Group Devices";

    public override AlveMex.Data.CollectionForEditor GetItemsSource(string propertyName)
    {
        if (propertyName == "Devices")
        {
            return deviceNames;
        }
        return null;
    }

    public override bool IsVisible(string propertyName, bool _)
    {
        if (propertyName == "Devices")
        {
            return true;
        }
        return false;
    }
}
