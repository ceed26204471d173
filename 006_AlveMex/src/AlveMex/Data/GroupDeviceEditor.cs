using System.Collections.Generic;
using System.Linq;

namespace AlveMex.Data
{
    /// <summary>
    /// Editor for a device in a group; only DeviceName is shown.
    /// </summary>
    class GroupDeviceEditor : DefaultEditor
    {
        public override string Title => "Device";
        private CollectionForEditor _deviceNames = new CollectionForEditor();

        public GroupDeviceEditor(GroupDevice groupDevice) : base(groupDevice)
        {
            // Choices come from the app's device names at construction time and are not refreshed
            // while the editor is open.
            _deviceNames.AddRange(AppViewModel.Current.DeviceNames.Select(d => new CollectionForEditorItem(d, d, null)));
        }

        public override CollectionForEditor? GetItemsSource(string propertyName)
        {
            if (propertyName == "DeviceName")
                return _deviceNames;
            return null;
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "DeviceName")
                return true;
            return false;
        }
    }
}
