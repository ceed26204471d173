using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlveMex.Data
{
    /// <summary>
    /// Editor for a device in a group; only DeviceName is shown.
    /// </summary>
    class GroupDeviceEditor : DefaultEditor
    {
        public override string Title => "Device";
        private CollectionForEditor _deviceNames = new CollectionForEditor();

        private readonly GroupDevice _groupDevice;

        /// <summary>The editor for a new device of a room; the rooms are the project's groups.</summary>
        public GroupDeviceEditor(GroupDevice groupDevice, IEnumerable<GroupCollection> groups) : this(groupDevice)
        {
        }

        public GroupDeviceEditor(GroupDevice groupDevice) : base(groupDevice)
        {
            _groupDevice = groupDevice;
            // Choices come from the app's device names at construction time and are not refreshed
            // while the editor is open.
            _deviceNames.AddRange(AppViewModel.Current.DeviceNames.Select(d => new CollectionForEditorItem(d, d, null)));
        }

        /// <summary>The names of the devices to add: the device picked in the dialog, or none.</summary>
        public Task<string[]> CreateGroupResource()
        {
            return Task.FromResult(string.IsNullOrEmpty(_groupDevice.DeviceName) ? new string[0] : new[] { _groupDevice.DeviceName });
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
