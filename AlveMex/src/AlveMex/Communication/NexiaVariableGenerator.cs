using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Builds the values of Nexia thermostat zones and automations. The device id is
    /// "house|category|type|identifier", the address the variable carries.
    /// </summary>
    internal class NexiaVariableGenerator : BaseVariableGenerator
    {
        static AlveMex.Data.NexiaVariable CreateVariable(Device device, string attribute)
        {
            string[] parts = device.Id.Split('|');
            return new AlveMex.Data.NexiaVariable { House = parts[0], Category = parts.Length > 1 ? parts[1] : null, Type = parts.Length > 2 ? parts[2] : null, Identifier = parts.Length > 3 ? parts[3] : null, Attribute = attribute };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device) => CreateVariable(device, "temperature");

        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device) => CreateVariable(device, "setpoints.heat");

        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device) => CreateVariable(device, "setpoints.cool");

        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device) => CreateVariable(device, null);

        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "current_zone_mode"));
            variable.AddMapping("AUTO", "Auto");
            variable.AddMapping("COOL", "Cool");
            variable.AddMapping("HEAT", "Heat");
            variable.AddMapping("OFF", "Off");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "thermostat_fan_mode"));
            variable.AddMapping("auto", "Auto");
            variable.AddMapping("on", "On");
            variable.AddMapping("circulate", "Circulate");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "operating_state"));
            variable.AddMapping("Heating", "Heating");
            variable.AddMapping("Cooling", "Cooling");
            variable.AddMapping("Idle", "Idle");
            return variable;
        }
    }
}
