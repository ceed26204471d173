/*
 * Produces Ecobee thermostat variables. Each override calls the private CreateVariable with a
 * fixed path name; CreateVariable splits device.Id at ':' through ParseDeviceInfo into a
 * thermostat id and a remote sensor id, and stores both with the path on a new
 * EcobeeThermostatVariable. Enumerated readings are wrapped in a RemappedVariable with explicit
 * value pairs. Numeric and hold readings are returned unwrapped, and the fan-mode list is a fixed
 * LocalVariable.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    class EcobeeVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Every override goes through this method, so the id format and the ':' separator are
        /// defined in one place.
        /// </summary>
        private AlveMex.Data.EcobeeThermostatVariable CreateVariable(Device device, string attribute)
        {
            // Both parsed ids are copied onto the variable together with the path, which selects
            // the reading.
            ParseDeviceInfo(device.Id, out var ThermostatID, out var RemoteSensorID, ':');
            return new AlveMex.Data.EcobeeThermostatVariable
            {
                ThermostatID = ThermostatID,
                RemoteSensorID = RemoteSensorID,
                Path = attribute
            };
        }

        protected override AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device)
        {
            // Presence and motion both read the occupancy path; only the labels the two values are
            // mapped to differ.
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "occupancy"));
            variable.AddMapping("false", "NotPresent");
            variable.AddMapping("true", "Present");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
        {
            // A true occupancy reading becomes Active here and Present in CreatePresenceVariable.
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "occupancy"));
            variable.AddMapping("false", "Inactive");
            variable.AddMapping("true", "Active");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
        {
            return CreateVariable(device, "humidity");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
        {
            return CreateVariable(device, "temperature");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
        {
            return CreateVariable(device, "heating_setpoint");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
        {
            return CreateVariable(device, "cooling_setpoint");
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            // Only auto and on are mapped, which matches the two entries offered by
            // CreateSupportedThermostatFanModesVariable.
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "fan_mode"));
            variable.AddMapping("auto", "Auto");
            variable.AddMapping("on", "On");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device)
        {
            var variable = new AlveMex.Data.LocalVariable();
            // These values equal the second arguments of the fan-mode mapping, so the advertised
            // modes and the remapped values agree. Adding a fan mode means changing both places.
            variable.DefaultArray = new[] { "Auto", "On" };
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "hvac_mode"));
            variable.AddMapping("auto",       "Auto");
            variable.AddMapping("cool",       "Cool");
            // auxHeatOnly becomes EmergencyHeat, the only pair whose names differ by more than
            // letter case.
            variable.AddMapping("auxHeatOnly","EmergencyHeat");
            variable.AddMapping("heat",       "Heat");
            variable.AddMapping("off",        "Off");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "operating_state"));
            // Each operating state maps to the same string, so the table admits only these three
            // values in the form they are read.
            variable.AddMapping("Cooling", "Cooling");
            variable.AddMapping("Heating", "Heating");
            variable.AddMapping("Idle", "Idle");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldStateVariable(Device device)
        {
            // Hold state, end time and activity are returned without remapping, so callers see
            // them as the thermostat path holds them.
            return CreateVariable(device, "hold_state");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldEndTimeVariable(Device device)
        {
            return CreateVariable(device, "hold_end_time");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldActivityVariable(Device device)
        {
            return CreateVariable(device, "hold_activity");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatHoldActivitiesVariable(Device device)
        {
            // The list of supported hold activities is read from the thermostat path, unlike the
            // fixed fan-mode list.
            return CreateVariable(device, "hold_activities");
        }
    }
}
