using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Builds the values of a Total Connect Comfort thermostat (device id = DeviceID); modes and
    /// states are remapped from the service's words to the app's.
    /// </summary>
    internal class HoneywellTccVariableGenerator : BaseVariableGenerator
    {
        static AlveMex.Data.HoneywellTccVariable CreateVariable(Device device, HoneywellTccAttribute attribute)
        {
            return new AlveMex.Data.HoneywellTccVariable { DeviceID = device.Id, Attribute = attribute };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device) => CreateVariable(device, HoneywellTccAttribute.indoor_temperature);

        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device) => CreateVariable(device, HoneywellTccAttribute.indoor_humidity);

        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device) => CreateVariable(device, HoneywellTccAttribute.heat_setpoint);

        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device) => CreateVariable(device, HoneywellTccAttribute.cool_setpoint);

        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldEndTimeVariable(Device device) => CreateVariable(device, HoneywellTccAttribute.hold_end_time);

        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldActivityVariable(Device device) => CreateVariable(device, HoneywellTccAttribute.hold_activity);

        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, HoneywellTccAttribute.hvac_mode));
            variable.AddMapping("Auto", "Auto");
            variable.AddMapping("Cool", "Cool");
            variable.AddMapping("EmergencyHeat", "EmergencyHeat");
            variable.AddMapping("Heat", "Heat");
            variable.AddMapping("Off", "Off");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, HoneywellTccAttribute.fan_mode));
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
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, HoneywellTccAttribute.equipment_output_status));
            variable.AddMapping("Heating", "Heating");
            variable.AddMapping("Cooling", "Cooling");
            variable.AddMapping("Off", "Idle");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldStateVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, HoneywellTccAttribute.setpoint_state));
            variable.AddMapping("Scheduled", "NoHold");
            variable.AddMapping("Hold", "PermanentHold");
            variable.AddMapping("Temporary", "HoldUntil");
            return variable;
        }
    }
}
