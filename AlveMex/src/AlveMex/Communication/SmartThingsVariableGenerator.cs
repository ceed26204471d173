using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Builds the values of SmartThings devices (device id "{device}:{component}") from their
    /// capabilities and attributes; states are remapped from the hub's words to the app's.
    /// Routines are scenes.
    /// </summary>
    internal class SmartThingsVariableGenerator : BaseVariableGenerator
    {
        static AlveMex.Data.SmartThingsVariable CreateVariable(Device device, string capability, string attribute)
        {
            return new AlveMex.Data.SmartThingsVariable { Category = SmartThingsCategory.device, DeviceID = device.Id, Capability = capability, Attribute = attribute };
        }

        static AlveMex.Data.RemappedVariable CreateRemapped(Device device, string capability, string attribute, params string[] pairs)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, capability, attribute));
            for (int i = 0; i + 1 < pairs.Length; i += 2)
                variable.AddMapping(pairs[i], pairs[i + 1]);
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device) => CreateRemapped(device, "switch", "switch", "off", "Off", "on", "On");

        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device) => CreateVariable(device, "switchLevel", "level");

        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device) => CreateVariable(device, "colorControl", "color");

        protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device) => CreateVariable(device, "colorTemperature", "colorTemperature");

        protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device) => CreateRemapped(device, "lock", "lock", "locked", "Locked", "unlocked", "Unlocked");

        protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device) => CreateRemapped(device, "contactSensor", "contact", "closed", "Closed", "open", "Open");

        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device) => CreateRemapped(device, "motionSensor", "motion", "inactive", "Inactive", "active", "Active");

        protected override AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device) => CreateRemapped(device, "presenceSensor", "presence", "not present", "NotPresent", "present", "Present");

        protected override AlveMex.Data.RemappedVariable CreateWaterVariable(Device device) => CreateRemapped(device, "waterSensor", "water", "dry", "Dry", "wet", "Wet");

        protected override AlveMex.Data.RemappedVariable CreateSmokeVariable(Device device) => CreateRemapped(device, "smokeDetector", "smoke", "clear", "Clear", "detected", "Detected");

        protected override AlveMex.Data.RemappedVariable CreateDoorVariable(Device device) => CreateRemapped(device, "doorControl", "door", "closed", "Closed", "open", "Open");

        protected override AlveMex.Data.RemappedVariable CreateValveVariable(Device device) => CreateRemapped(device, "valve", "valve", "closed", "Closed", "open", "Open");

        protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device) => CreateRemapped(device, "windowShade", "windowShade", "closed", "Closed", "open", "Open", "pause", "Pause", "stop", "Stop");

        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device) => CreateVariable(device, "temperatureMeasurement", "temperature");

        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device) => CreateVariable(device, "relativeHumidityMeasurement", "humidity");

        protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device) => CreateVariable(device, "battery", "battery");

        protected override AlveMex.Data.BaseDeviceVariable CreatePowerVariable(Device device) => CreateVariable(device, "powerMeter", "power");

        protected override AlveMex.Data.BaseDeviceVariable CreateEnergyVariable(Device device) => CreateVariable(device, "energyMeter", "energy");

        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device) => CreateVariable(device, "thermostatHeatingSetpoint", "heatingSetpoint");

        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device) => CreateVariable(device, "thermostatCoolingSetpoint", "coolingSetpoint");

        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device) => CreateRemapped(device, "thermostatMode", "thermostatMode", "auto", "Auto", "cool", "Cool", "heat", "Heat", "emergency heat", "EmergencyHeat", "off", "Off");

        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device) => CreateRemapped(device, "thermostatFanMode", "thermostatFanMode", "auto", "Auto", "on", "On", "circulate", "Circulate");

        protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device) => CreateRemapped(device, "thermostatOperatingState", "thermostatOperatingState", "heating", "Heating", "cooling", "Cooling", "fan only", "FanOnly", "idle", "Idle");

        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
        {
            return new AlveMex.Data.SmartThingsVariable { Category = SmartThingsCategory.routine, Routine = device.Id };
        }
    }
}
