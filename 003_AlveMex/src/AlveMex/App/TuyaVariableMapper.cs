using System;
using AlveMex.Data;

namespace AlveMex.App
{
    /// <summary>
    /// Builds a TuyaVariable for each app variable. Every variable is keyed on device.Id. All of
    /// them except scene use the Light category with their own attribute name.
    /// </summary>
    internal sealed class TuyaVariableMapper : DeviceVariableBuilder
    {
        public TuyaVariableMapper() {}

        protected override BaseDeviceVariable CreateMachineState(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "brightness" };
        }

        protected override BaseDeviceVariable CreateColorTemperature(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "color_temp" };
        }

        protected override BaseDeviceVariable CreateColor(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "color" };
        }

        protected override BaseDeviceVariable CreateScene(Device device)
        {
            // Scene uses the Switch category and sets no Attribute.
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device };
        }

        protected override RemappedVariable CreatePowerState(Device device)
        {
            // The raw "false" and "true" values of the state attribute become Off and On.
            RemappedVariable result = new RemappedVariable(new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "state" });
            
            result.AddMapping("false", "Off");
            result.AddMapping("true", "On");

            return result;
        }

        protected override RemappedVariable CreateWindowShade(Device device)
        {
            RemappedVariable result = new RemappedVariable(new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "state" });

            result.AddMapping("false", "Closed");
            result.AddMapping("true", "Open");
            result.AddMapping("stop", "Stop");
            // Both Stop and Pause are paired with the same raw "stop".
            result.AddMapping("stop", "Pause");

            return result;
        }

        protected override BaseDeviceVariable CreateTemperature(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "current_temperature" };
        }

        protected override BaseDeviceVariable CreateWasherJobState(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "humidity" };
        }

        protected override BaseDeviceVariable CreateOvenJobState(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "temperature" };
        }

        protected override BaseDeviceVariable CreateWeather(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "temperature" };
        }

        protected override RemappedVariable CreateThermostatMode(Device device)
        {
            RemappedVariable result = new RemappedVariable(new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "state" });

            // Null Capabilities counts as absent through "== true". Heating wins when both
            // setpoints are listed. With neither, only "false" to Off gets a mapping.
            if (device.Capabilities?.Contains("ThermostatHeatingSetpoint") == true)
            {
                result.AddMapping("true", "Heat");
            }
            else if (device.Capabilities?.Contains("ThermostatCoolingSetpoint") == true)
            {
                result.AddMapping("true", "Cool");
            }

            result.AddMapping("false", "Off");

            return result;
        }
    }
}
