namespace AlveMex.Communication
{
    using AlveMex.Data;

    /// <summary>
    /// Builds variables for lights and groups of the bridge; a DeviceGroup is addressed as a
    /// bridge group, any other device as a light.
    /// </summary>
    internal class HueVariableGenerator : BaseVariableGenerator
    {
        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            // The bridge reports brightness as 0 to 254; it is shown as 0 to 100.
            return new AlveMex.Data.ScaledVariable(new AlveMex.Data.HueVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.HueAttribute.brightness
            })
            {
                InputLow = 0,
                InputHigh = 254,
                InputDecimalPlaces = 0,
                OutputLow = 0,
                OutputHigh = 100,
                OutputDecimalPlaces = 0
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device)
        {
            return new AlveMex.Data.HueVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.HueAttribute.color_temperature
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device)
        {
            return new AlveMex.Data.HueVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.HueAttribute.color
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
        {
            return new AlveMex.Data.HueVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.HueAttribute.scene
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedScenesVariable(Device device)
        {
            return new AlveMex.Data.HueVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.HueAttribute.supported_scenes
            };
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedSwitchVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.HueVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.HueAttribute.power
            });

            // The bridge's on state is a JSON boolean.
            remappedSwitchVariable.AddMapping("false", "Off");
            remappedSwitchVariable.AddMapping("true", "On");
            return remappedSwitchVariable;
        }

        private AlveMex.Data.HueCategory GetCategory(Device device)
        {
            return device is DeviceGroup ? AlveMex.Data.HueCategory.group : AlveMex.Data.HueCategory.light;
        }
    }
}
