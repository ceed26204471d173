/*
 * Editor for a Device that records whether the device is new to its source, hides the ValueChanged
 * property and rejects names already in use.
 */
using AlveMex.Data;
using System;
using System.Linq;

namespace AlveMex.Communication
{
    class DefaultDeviceEditor : DefaultEditor
    {
        override public string Title => "Device";
        private Device _deviceData;
        public bool IsNewDevice { get; }
        public DefaultDeviceEditor(BaseDeviceSource source, Device variableData) : base(variableData)
        {
            this.IsNewDevice = !source.Data.Devices.Contains(variableData);
            _deviceData = variableData;
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "ValueChanged")
            {
                return false;
            }
            return visible;
        }

        public override bool ValidateName(String name)
        {
            // Checks the devices of every source except the one being edited, and names compare
            // case-sensitively, so "TV" and "tv" can coexist.
            var count = AlveMex.Data.Devices.Current.Sources.SelectMany(x => x.Devices).Where(x => x != _deviceData).Where(a => a.Name == name).Count();
            if (count > 0)
            {
                return false;
            }
            return true;
        }
    }
}
