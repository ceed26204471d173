/*
 * Builds Lightify variable data for the level, color temperature, color, scene, supported-scene
 * and switch variables of a device or group. Each variable uses the device's own Id as its
 * identifier and "group" or "device" as its category. Its attribute is the property name that
 * UpdateLights stores and SetState sends, except "supportedScenes", which UpdateVariables fills
 * from the group's scene names. The switch variable is wrapped so that the API's "on" and "off"
 * appear as "On" and "Off". Because of the category, writes go to the device or group endpoint in
 * SetVariableFromView, and reads come from the light or the default group light.
 */
namespace AlveMex.Communication
{
    internal class LightifyVariableGenerator : BaseVariableGenerator
    {
        #region BaseVariableGenerator
        protected override Data.BaseDeviceVariable CreateLevelVariable(Data.Device device)
        {
            return new Data.LightifyVariable { Identifier = device.Id, Category = this.GetCategory(device), Attribute = "brightness" };
        }

        protected override Data.BaseDeviceVariable CreateColorTemperatureVariable(Data.Device device)
        {
            return new Data.LightifyVariable { Identifier = device.Id, Category = this.GetCategory(device), Attribute = "colorTemperature" };
        }

        protected override Data.BaseDeviceVariable CreateColorVariable(Data.Device device)
        {
            return new Data.LightifyVariable { Identifier = device.Id, Category = this.GetCategory(device), Attribute = "color" };
        }

        protected override Data.BaseDeviceVariable CreateSceneVariable(Data.Device device)
        {
            return new Data.LightifyVariable { Identifier = device.Id, Category = this.GetCategory(device), Attribute = "scene" };
        }

        protected override Data.BaseDeviceVariable CreateSupportedScenesVariable(Data.Device device)
        {
            return new Data.LightifyVariable { Identifier = device.Id, Category = this.GetCategory(device), Attribute = "supportedScenes" };
        }

        protected override Data.RemappedVariable CreateSwitchVariable(Data.Device device)
        {
            // "onOff" is the same key that LightifyLight.HasPower tests, and its polled value
            // passes through this mapping.
            Data.RemappedVariable variable = new Data.RemappedVariable(new Data.LightifyVariable { Identifier = device.Id, Category = this.GetCategory(device), Attribute = "onOff" });
            variable.AddMapping("off", "Off");
            variable.AddMapping("on", "On");
            return variable;
        }
        #endregion  //  BaseVariableGenerator

        private string GetCategory(Data.Device device)
        {
            // Any Device that is not a DeviceGroup is treated as a single device;
            // SetVariableFromView routes on these two exact strings.
            return ((device is Data.DeviceGroup) ? "group" : "device");
        }
    }
}
