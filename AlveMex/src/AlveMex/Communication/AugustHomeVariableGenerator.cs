using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Maps lock devices to AugustHomeVariable by device.Id. Battery is passed through, while door
    /// and lock states are renamed.
    /// </summary>
    internal sealed class AugustHomeVariableGenerator : BaseVariableGenerator
    {
        public AugustHomeVariableGenerator() {}

        protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device)
        {
            return new AlveMex.Data.AugustHomeVariable() { Identifier = device.Id, Attribute = AugustHomeAttribute.battery };
        }

        protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device)
        {
            // Only the lowercase "closed", "open", "locked" and "unlocked" values are mapped.
            AlveMex.Data.RemappedVariable result = new AlveMex.Data.RemappedVariable(new AlveMex.Data.AugustHomeVariable() { Identifier = device.Id, Attribute = AugustHomeAttribute.door_state });
            
            result.AddMapping("closed", "Closed");
            result.AddMapping("open", "Open");

            return result;
        }

        protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device)
        {
            AlveMex.Data.RemappedVariable result = new AlveMex.Data.RemappedVariable(new AlveMex.Data.AugustHomeVariable() { Identifier = device.Id, Attribute = AugustHomeAttribute.state });

            result.AddMapping("locked", "Locked");
            result.AddMapping("unlocked", "Unlocked");

            return result;
        }
    }
}
