using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Builds the values of Insteon devices (Identifier = device id) and scenes (Identifier =
    /// scene id). A light reports its level 0–100, which the switch shows as Off at 0 and On
    /// otherwise; a thermostat reports ambient, heat_point, cool_point, humidity, mode and fan.
    /// </summary>
    internal class InsteonVariableGenerator : BaseVariableGenerator
    {
        static AlveMex.Data.InsteonVariable CreateVariable(Device device, string attribute)
        {
            return new AlveMex.Data.InsteonVariable { Category = device is DeviceScene ? InsteonCategory.scene : InsteonCategory.device, Identifier = device.Id, Attribute = attribute };
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "level"));
            variable.AddMapping("0", "Off");
            variable.AddMapping("100", "On");
            variable.DefaultValue = "On";
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device) => CreateVariable(device, "level");

        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device) => CreateVariable(device, null);

        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device) => CreateVariable(device, "ambient");

        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device) => CreateVariable(device, "humidity");

        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device) => CreateVariable(device, "heat_point");

        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device) => CreateVariable(device, "cool_point");

        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "mode"));
            variable.AddMapping("auto", "Auto");
            variable.AddMapping("cool", "Cool");
            variable.AddMapping("heat", "Heat");
            variable.AddMapping("off", "Off");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "fan"));
            variable.AddMapping("auto", "Auto");
            variable.AddMapping("on", "On");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateDoorVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "level"));
            variable.AddMapping("0", "Closed");
            variable.AddMapping("100", "Open");
            variable.DefaultValue = "Open";
            return variable;
        }
    }
}
