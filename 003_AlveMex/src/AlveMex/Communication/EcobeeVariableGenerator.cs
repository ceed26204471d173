using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Builds thermostat variables. Each device Id names a thermostat and optionally a remote
    /// sensor.
    /// </summary>
    class EcobeeVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Splits the device Id on ':' into thermostat and remote sensor IDs. For example, "T1:S2"
        /// gives thermostat T1 and sensor S2. The attribute is stored as the value's path.
        /// </summary>
        private EcobeeThermostatVariable CreateVariable(Device device, string attribute)
        {
            ParseDeviceInfo(device.Id, out var ThermostatID, out var RemoteSensorID, ':');
            return new EcobeeThermostatVariable
            {
                ThermostatID = ThermostatID,
                RemoteSensorID = RemoteSensorID,
                Path = attribute
            };
        }

        protected override RemappedVariable CreatePresenceVariable(Device device)
        {
            // Presence and motion both read "occupancy", so the same reading drives both. Here it
            // maps to Present or NotPresent.
            var variable = new RemappedVariable(CreateVariable(device, "occupancy"));
            variable.AddMapping("false", "NotPresent");
            variable.AddMapping("true", "Present");
            return variable;
        }

        protected override RemappedVariable CreateMotionVariable(Device device)
        {
            // This reuses "occupancy", mapping it to Active or Inactive.
            var variable = new RemappedVariable(CreateVariable(device, "occupancy"));
            variable.AddMapping("false", "Inactive");
            variable.AddMapping("true", "Active");
            return variable;
        }

        protected override BaseDeviceVariable CreateHumidityVariable(Device device)
        {
            return CreateVariable(device, "humidity");
        }

        protected override BaseDeviceVariable CreateTemperatureVariable(Device device)
        {
            return CreateVariable(device, "temperature");
        }

        protected override BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
        {
            return CreateVariable(device, "heating_setpoint");
        }

        protected override BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
        {
            return CreateVariable(device, "cooling_setpoint");
        }

        protected override RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            var variable = new RemappedVariable(CreateVariable(device, "fan_mode"));
            variable.AddMapping("auto", "Auto");
            variable.AddMapping("on", "On");
            return variable;
        }

        /// <summary>
        /// A fixed list that must stay in line with the two fan mode mappings above.
        /// </summary>
        protected override BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device)
        {
            var variable = new LocalVariable();
            variable.DefaultArray = new[] { "Auto", "On" };
            return variable;
        }

        protected override RemappedVariable CreateThermostatModeVariable(Device device)
        {
            var variable = new RemappedVariable(CreateVariable(device, "hvac_mode"));
            variable.AddMapping("auto",       "Auto");
            variable.AddMapping("cool",       "Cool");
            // The device's "auxHeatOnly" is shown as the common EmergencyHeat mode.
            variable.AddMapping("auxHeatOnly","EmergencyHeat");
            variable.AddMapping("heat",       "Heat");
            variable.AddMapping("off",        "Off");
            return variable;
        }

        protected override RemappedVariable CreateThermostatOperatingStateVariable(Device device)
        {
            var variable = new RemappedVariable(CreateVariable(device, "operating_state"));
            variable.AddMapping("Cooling", "Cooling");
            variable.AddMapping("Heating", "Heating");
            variable.AddMapping("Idle", "Idle");
            return variable;
        }

        protected override BaseDeviceVariable CreateThermostatHoldStateVariable(Device device)
        {
            return CreateVariable(device, "hold_state");
        }

        protected override BaseDeviceVariable CreateThermostatHoldEndTimeVariable(Device device)
        {
            return CreateVariable(device, "hold_end_time");
        }

        protected override BaseDeviceVariable CreateThermostatHoldActivityVariable(Device device)
        {
            return CreateVariable(device, "hold_activity");
        }

        /// <summary>
        /// Unlike the fan modes, the supported hold activities are read from the device and not
        /// held as a fixed list.
        /// </summary>
        protected override BaseDeviceVariable CreateSupportedThermostatHoldActivitiesVariable(Device device)
        {
            return CreateVariable(device, "hold_activities");
        }
    }
}
