using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Gives each capability a variable named after the capability ("Switch", "Level",
    /// "LastContact" ...); FghcClient.UpdateVariableProperties later moves it to the child device and
    /// property that carries it. Two-state values ("true"/"false") are mapped to state names.
    /// </summary>
    internal class FghcVariableGenerator : BaseVariableGenerator
    {
        private AlveMex.Data.FghcVariable CreateFghcVariable(Device device, string attribute)
        {
            return new AlveMex.Data.FghcVariable { Category = FghcCategory.device, Identifier = device.Id, Attribute = attribute };
        }

        private AlveMex.Data.RemappedVariable CreateTwoStateVariable(Device device, string attribute, string falseState, string trueState)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateFghcVariable(device, attribute));
            variable.AddMapping("false", falseState);
            variable.AddMapping("true", trueState);
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateCustomAttributeVariable(Device device, string deviceId, string attribute) => CreateFghcVariable(device, attribute);

        protected override AlveMex.Data.BaseDeviceVariable CreateLastChangedVariable(Device device, string attribute) => CreateFghcVariable(device, "Last" + attribute);

        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
        {
            return new AlveMex.Data.FghcVariable { Category = FghcCategory.scene, Identifier = device.Id };
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device) => CreateTwoStateVariable(device, "Switch", "Off", "On");
        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device) => CreateFghcVariable(device, "Level");
        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device) => CreateFghcVariable(device, "Color");
        protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device) => CreateTwoStateVariable(device, "Lock", "Unlocked", "Locked");
        protected override AlveMex.Data.BaseDeviceVariable CreateIlluminanceVariable(Device device) => CreateFghcVariable(device, "Illuminance");
        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device) => CreateTwoStateVariable(device, "Mute", "Unmuted", "Muted");
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device) => CreateFghcVariable(device, "Volume");
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatModesVariable(Device device) => CreateFghcVariable(device, "SupportedThermostatModes");
        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device) => CreateFghcVariable(device, "CoolingSetpoint");
        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device) => CreateFghcVariable(device, "HeatingSetpoint");
        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device) => CreateFghcVariable(device, "Humidity");
        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device) => CreateFghcVariable(device, "Temperature");
        protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device) => CreateFghcVariable(device, "Battery");
        protected override AlveMex.Data.BaseDeviceVariable CreatePowerVariable(Device device) => CreateFghcVariable(device, "Power");
        protected override AlveMex.Data.BaseDeviceVariable CreateEnergyVariable(Device device) => CreateFghcVariable(device, "Energy");
        protected override AlveMex.Data.BaseDeviceVariable CreatePressureVariable(Device device) => CreateFghcVariable(device, "Pressure");
        protected override AlveMex.Data.BaseDeviceVariable CreateWindVariable(Device device) => CreateFghcVariable(device, "Wind");
        protected override AlveMex.Data.RemappedVariable CreateBinaryVariable(Device device) => CreateTwoStateVariable(device, "Binary", "Off", "On");
        protected override AlveMex.Data.RemappedVariable CreateCarbonMonoxideVariable(Device device) => CreateTwoStateVariable(device, "CarbonMonoxide", "Clear", "Detected");
        protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device) => CreateTwoStateVariable(device, "Contact", "Closed", "Open");
        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device) => CreateTwoStateVariable(device, "Motion", "Inactive", "Active");
        protected override AlveMex.Data.RemappedVariable CreateSmokeVariable(Device device) => CreateTwoStateVariable(device, "Smoke", "Clear", "Detected");
        protected override AlveMex.Data.RemappedVariable CreateTemperatureAlarmVariable(Device device) => CreateTwoStateVariable(device, "TemperatureAlarm", "Cleared", "Freeze");
        protected override AlveMex.Data.RemappedVariable CreateWaterVariable(Device device) => CreateTwoStateVariable(device, "Water", "Dry", "Wet");

        protected override AlveMex.Data.RemappedVariable CreateDoorVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateFghcVariable(device, "Door"));
            variable.AddMapping("Closed", "Closed");
            variable.AddMapping("Open", "Open");
            variable.AddMapping("Closing", "Closing");
            variable.AddMapping("Opening", "Opening");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device)
        {
            // "open", "close" and "stop" are sent as actions; a reading is the position, 0 is closed.
            var variable = new AlveMex.Data.RemappedVariable(CreateFghcVariable(device, "WindowShade"));
            variable.AddMapping("open", "Open");
            variable.AddMapping("close", "Closed");
            variable.AddMapping("stop", "Pause");
            variable.AddMapping("0", "Closed", true);
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            // The client already translates the hvac codes to these names.
            var variable = new AlveMex.Data.RemappedVariable(CreateFghcVariable(device, "ThermostatMode"));
            variable.AddMapping("Auto", "Auto");
            variable.AddMapping("Cool", "Cool");
            variable.AddMapping("Heat", "Heat");
            variable.AddMapping("Off", "Off");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateFghcVariable(device, "ThermostatFanMode"));
            variable.AddMapping("Auto", "Auto");
            variable.AddMapping("On", "On");
            return variable;
        }
    }
}
