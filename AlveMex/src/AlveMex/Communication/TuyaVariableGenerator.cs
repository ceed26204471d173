/*
 * Maps each device capability to a variable addressed by the device Id and the device category,
 * and names the attribute that holds that capability's value. Levels and readings return a bare
 * variable. Switch, window shade and thermostat mode wrap the variable in a RemappedVariable,
 * whose mappings translate raw state strings into the app's display values.
 */
using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal sealed class TuyaVariableGenerator : BaseVariableGenerator
    {
        public TuyaVariableGenerator() {}

        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "brightness" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "color_temp" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "color" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
        {
            // Scenes set no Attribute, unlike every other variable here.
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device };
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            // Wraps the state attribute so that raw "false" and "true" read as "Off" and "On".
            AlveMex.Data.RemappedVariable result = new AlveMex.Data.RemappedVariable(new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "state" });
            
            result.AddMapping("false", "Off");
            result.AddMapping("true", "On");

            return result;
        }

        protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable result = new AlveMex.Data.RemappedVariable(new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "state" });

            result.AddMapping("false", "Closed");
            result.AddMapping("true", "Open");
            // "Stop" and "Pause" are both registered against the same raw "stop", so how that pair
            // resolves depends on AddMapping.
            result.AddMapping("stop", "Stop");
            result.AddMapping("stop", "Pause");

            return result;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "current_temperature" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "humidity" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
        {
            // Heating and cooling setpoints both read the single "temperature" attribute, so a
            // device exposing both gets two variables over one value.
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "temperature" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
        {
            return new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "temperature" };
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable result = new AlveMex.Data.RemappedVariable(new TuyaVariable() { Identifier = device.Id, Category = TuyaCategory.device, Attribute = "state" });

            // Only one active mode is mapped to "true". Heat is chosen when the device lists the
            // heating setpoint capability, and Cool only when it does not. With neither
            // capability, "true" has no mapping.
            if (device.Capabilities?.Contains("ThermostatHeatingSetpoint") == true)
            {
                result.AddMapping("true", "Heat");
            }
            else if (device.Capabilities?.Contains("ThermostatCoolingSetpoint") == true)
            {
                result.AddMapping("true", "Cool");
            }

            // "false" maps to "Off" in every case.
            result.AddMapping("false", "Off");

            return result;
        }
    }
}
