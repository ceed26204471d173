namespace AlveMex.Communication
{
    using AlveMex.Data;

    /// <summary>
    /// Builds variables for bulbs and groups; the category is chosen from the device type, so one
    /// id format serves both.
    /// </summary>
    internal class LifxVariableGenerator : BaseVariableGenerator
    {
        protected override BaseDeviceVariable CreateLevelVariable(Device device)
        {
            LifxVariable lifxVariable = new LifxVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = LifxAttribute.Brightness
            };

            // Brightness arrives as 0 to 1 with two decimals and is shown as a whole 0 to 100,
            // e.g. 0.37 becomes 37.
            return new ScaledVariable(lifxVariable)
            {
                InputLow = 0,
                InputHigh = 1,
                InputDecimalPlaces = 2,
                OutputLow = 0,
                OutputHigh = 100,
                OutputDecimalPlaces = 0
            };
        }

        protected override BaseDeviceVariable CreateColorTemperatureVariable(Device device)
        {
            return new LifxVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = LifxAttribute.ColorTemperature
            };
        }

        protected override BaseDeviceVariable CreateColorVariable(Device device)
        {
            return new LifxVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = LifxAttribute.Hue
            };
        }

        protected override BaseDeviceVariable CreateSceneVariable(Device device)
        {
            // Scenes always use the scene category, whatever the device type.
            return new LifxVariable
            {
                Identifier = device.Id,
                Category = LifxCategory.Scene,
                Attribute = LifxAttribute.Scene
            };
        }

        protected override RemappedVariable CreateSwitchVariable(Device device)
        {
            RemappedVariable remappedSwitchVariable = new RemappedVariable(new LifxVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = LifxAttribute.Power
            });

            // Maps the lowercase power states to the "Off"/"On" values used by switches.
            remappedSwitchVariable.AddMapping("off", "Off");
            remappedSwitchVariable.AddMapping("on", "On");
            return remappedSwitchVariable;
        }

        private LifxCategory GetCategory(Device device)
        {
            // Any DeviceGroup is addressed as a group; all other devices as single bulbs.
            return device is DeviceGroup ? LifxCategory.Group : LifxCategory.Device;
        }
    }
}
