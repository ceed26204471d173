using System;
using AlveMex.Data;

namespace AlveMex.App
{
    /// <summary>
    /// Maps lock devices to AugustHomeVariable by device.Id. Battery is passed through, while door
    /// and lock states are renamed.
    /// </summary>
    internal sealed class AugustHomeMapper : DeviceVariableBuilder
    {
        public AugustHomeMapper() {}

        protected override BaseDeviceVariable CreateBattery(Device device)
        {
            return new AugustHomeVariable() { Identifier = device.Id, Attribute = AugustHomeAttribute.battery };
        }

        protected override RemappedVariable CreateSensor(Device device)
        {
            // Only the lowercase "closed", "open", "locked" and "unlocked" values are mapped.
            RemappedVariable result = new RemappedVariable(new AugustHomeVariable() { Identifier = device.Id, Attribute = AugustHomeAttribute.door_state });
            
            result.AddMapping("closed", "Closed");
            result.AddMapping("open", "Open");

            return result;
        }

        protected override RemappedVariable CreateLock(Device device)
        {
            RemappedVariable result = new RemappedVariable(new AugustHomeVariable() { Identifier = device.Id, Attribute = AugustHomeAttribute.state });

            result.AddMapping("locked", "Locked");
            result.AddMapping("unlocked", "Unlocked");

            return result;
        }
    }
}
