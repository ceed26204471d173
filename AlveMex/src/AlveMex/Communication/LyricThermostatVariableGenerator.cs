using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Builds the values of a Honeywell Home thermostat (device id = DeviceID); modes and states
    /// are remapped from the service's words to the app's.
    /// </summary>
    internal class LyricThermostatVariableGenerator : BaseVariableGenerator
    {
        static AlveMex.Data.LyricThermostatVariable CreateVariable(Device device, LyricThermostatAttribute attribute)
        {
            return new AlveMex.Data.LyricThermostatVariable { DeviceID = device.Id, Attribute = attribute };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device) => CreateVariable(device, LyricThermostatAttribute.indoor_temperature);

        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device) => CreateVariable(device, LyricThermostatAttribute.indoor_humidity);

        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device) => CreateVariable(device, LyricThermostatAttribute.heat_setpoint);

        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device) => CreateVariable(device, LyricThermostatAttribute.cool_setpoint);

        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldStateVariable(Device device) => CreateVariable(device, LyricThermostatAttribute.setpoint_state);

        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldEndTimeVariable(Device device) => CreateVariable(device, LyricThermostatAttribute.hold_end_time);

        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldActivityVariable(Device device) => CreateVariable(device, LyricThermostatAttribute.hold_activity);

        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, LyricThermostatAttribute.hvac_mode));
            variable.AddMapping("Auto", "Auto");
            variable.AddMapping("Cool", "Cool");
            variable.AddMapping("Heat", "Heat");
            variable.AddMapping("Off", "Off");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, LyricThermostatAttribute.fan_mode));
            variable.AddMapping("Auto", "Auto");
            variable.AddMapping("On", "On");
            variable.AddMapping("Circulate", "Circulate");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device)
        {
            return new AlveMex.Data.LocalVariable { DefaultArray = new[] { "Auto", "On", "Circulate" } };
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, LyricThermostatAttribute.operating_state));
            variable.AddMapping("Heat", "Heating");
            variable.AddMapping("Cool", "Cooling");
            variable.AddMapping("EquipmentOff", "Idle");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, LyricThermostatAttribute.away));
            variable.AddMapping("false", "Present");
            variable.AddMapping("true", "NotPresent");
            return variable;
        }
    }
}
