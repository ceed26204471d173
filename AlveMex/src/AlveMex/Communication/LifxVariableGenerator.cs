/*
 * Creates the LIFX variables that the base generator asks for, one for each device capability.
 * Each override builds a LifxVariable from the device id, a category and an attribute that names
 * the capability. The category is group or light, chosen by GetCategory, except for scenes. Level
 * and switch variables come back wrapped so that their values are converted.
 */
namespace AlveMex.Communication
{
    using AlveMex.Data;

    internal class LifxVariableGenerator : BaseVariableGenerator
    {
        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            AlveMex.Data.LifxVariable lifxVariable = new AlveMex.Data.LifxVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.LifxAttribute.brightness
            };

            // The brightness variable is wrapped with an input range of 0 to 1 at two decimal
            // places and an output range of 0 to 100 with no decimals.
            return new AlveMex.Data.ScaledVariable(lifxVariable)
            {
                InputLow = 0,
                InputHigh = 1,
                InputDecimalPlaces = 2,
                OutputLow = 0,
                OutputHigh = 100,
                OutputDecimalPlaces = 0
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device)
        {
            return new AlveMex.Data.LifxVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.LifxAttribute.color_temperature
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device)
        {
            return new AlveMex.Data.LifxVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.LifxAttribute.color
            };
        }

        /// <summary>
        /// Scenes always use the scene category with no attribute, so groups and lights are not
        /// told apart here.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
        {
            return new AlveMex.Data.LifxVariable
            {
                Identifier = device.Id,
                Category = AlveMex.Data.LifxCategory.scene,
                Attribute = AlveMex.Data.LifxAttribute.none
            };
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedSwitchVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.LifxVariable
            {
                Identifier = device.Id,
                Category = this.GetCategory(device),
                Attribute = AlveMex.Data.LifxAttribute.power
            });

            // Lowercase "off" and "on" are paired with "Off" and "On"; RemappedVariable decides
            // which side is read and which is written.
            remappedSwitchVariable.AddMapping("off", "Off");
            remappedSwitchVariable.AddMapping("on", "On");
            return remappedSwitchVariable;
        }

        private AlveMex.Data.LifxCategory GetCategory(Device device)
        {
            // Only a DeviceGroup gets the group category; every other device is treated as a
            // light.
            return device is DeviceGroup ? AlveMex.Data.LifxCategory.group : AlveMex.Data.LifxCategory.light;
        }
    }
}
