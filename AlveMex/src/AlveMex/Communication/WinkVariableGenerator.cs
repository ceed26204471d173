/*
 * Links each capability of a Wink device, group or scene to a WinkVariable that reads one named
 * attribute. Most state capabilities wrap that variable in a RemappedVariable, which turns the raw
 * "true"/"false" or "0"/"1" into state names. The level variable rescales its value instead, and
 * the supported fan modes come from a fixed local list. Every Wink-backed variable comes from
 * CreateWinkVariable. It takes the id portion of device.Id and picks group, scene or device
 * control from the runtime type of the device.
 */
using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class WinkVariableGenerator : BaseVariableGenerator
    {
        protected override AlveMex.Data.RemappedVariable CreateAccelerationVariable(Device device)
        {
            // Acceleration is read from the "vibration" attribute, so a vibrating sensor reports
            // "Active".
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "vibration"));
            variable.AddMapping("false", "Inactive");
            variable.AddMapping("true", "Active");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateCarbonMonoxideVariable(Device device)
        {
            // Only the two boolean literals are mapped; any other raw value is left to
            // AlveMex.Data.RemappedVariable's handling of unmapped input.
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "co_detected"));
            variable.AddMapping("false", "Clear");
            variable.AddMapping("true", "Detected");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device)
        {
            // Contact and valve both read the "opened" attribute and give the same Closed/Open
            // names.
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "opened"));
            variable.AddMapping("false", "Closed");
            variable.AddMapping("true", "Open");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "motion"));
            variable.AddMapping("false", "Inactive");
            variable.AddMapping("true", "Active");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "occupied"));
            // Presence is read from "occupied": raw "true" becomes "Present".
            variable.AddMapping("false", "NotPresent");
            variable.AddMapping("true", "Present");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateWaterVariable(Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "liquid_detected"));
            variable.AddMapping("false", "Dry");
            variable.AddMapping("true", "Wet");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateSoundVariable(Device device)
        {
            // Sound is read from "loudness", treated as a boolean flag rather than a level.
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "loudness"));
            variable.AddMapping("false", "NotDetected");
            variable.AddMapping("true", "Detected");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateSmokeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "smoke_detected"));
            variable.AddMapping("false", "Clear");
            variable.AddMapping("true", "Detected");

            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            // Window shades report their level through "position" and every other device through
            // "brightness". Both are scaled from 0–1 with two decimals to 0–100 with none, so a
            // brightness of 0.37 becomes 37.
            string attribute = device.Capabilities.Contains("WindowShade") ? "position" : "brightness";
            return new AlveMex.Data.ScaledVariable(CreateWinkVariable(device, device.Id, attribute))
            {
                InputLow = 0,
                InputHigh = 1,
                InputDecimalPlaces = 2,
                OutputLow = 0,
                OutputHigh = 100,
                OutputDecimalPlaces = 0
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device)
        {
            return CreateWinkVariable(device, device.Id, "color_temperature");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device)
        {
            return CreateWinkVariable(device, device.Id, "color_hsb");
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            // Passing true sets UseDesiredStateAsStatus; only thermostat mode, fan mode and the
            // two setpoints do this. The raw "cool_only" and "heat_only" become "Cool" and "Heat".
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "mode", true));
            variable.AddMapping("auto", "Auto");
            variable.AddMapping("cool_only", "Cool");
            variable.AddMapping("heat_only", "Heat");
            variable.AddMapping("off", "Off");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "fan_mode", true));
            variable.AddMapping("auto", "Auto");
            variable.AddMapping("on", "On");

            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device)
        {
            // No device value is read here: a LocalVariable holds the fixed list "Auto", "On", the
            // same two names the fan-mode mapping produces.
            AlveMex.Data.LocalVariable variable = new AlveMex.Data.LocalVariable();
            variable.DefaultArray = new[]
            {
                "Auto",
                "On"
            };

            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
        {
            return CreateWinkVariable(device, device.Id, "temperature");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
        {
            // The cooling setpoint comes from "max_set_point" and the heating setpoint comes from
            // "min_set_point".
            return CreateWinkVariable(device, device.Id, "max_set_point", true);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
        {
            return CreateWinkVariable(device, device.Id, "min_set_point", true);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
        {
            return CreateWinkVariable(device, device.Id, "humidity");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device)
        {
            return CreateWinkVariable(device, device.Id, "battery");
        }

        protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "locked"));
            variable.AddMapping("true", "Locked");
            variable.AddMapping("false", "Unlocked");
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device)
        {
            // Only the exact strings "0" and "1" are paired. "PartiallyOpen" is set as
            // DefaultValue, the name for positions between those ends, such as 0.5.
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "position"))
            {
                DefaultValue = "PartiallyOpen"
            };
            variable.AddMapping("0", "Closed");
            variable.AddMapping("1", "Open");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
        {
            // The attribute is null because the scene branch of CreateWinkVariable ignores it.
            return CreateWinkVariable(device, device.Id, null);
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "powered"));
            variable.AddMapping("false", "Off");
            variable.AddMapping("true", "On");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateValveVariable(Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "opened"));
            variable.AddMapping("false", "Closed");
            variable.AddMapping("true", "Open");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateDoorVariable(Device device)
        {
            // Doors share the shade's "position" pairs, but no DefaultValue is set, so a value
            // between 0 and 1 is left to RemappedVariable.
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(CreateWinkVariable(device, device.Id, "position"));
            variable.AddMapping("0", "Closed");
            variable.AddMapping("1", "Open");
            return variable;
        }

        private AlveMex.Data.WinkVariable CreateWinkVariable(Device device, string deviceId, string attribute, bool useDesiredStateAsStatus = false)
        {
            string deviceType;
            string actualDeviceId;
            // ParseDeviceInfo fills deviceType and actualDeviceId from device.Id, using ':' as the
            // separator. Only the id part goes to the Wink variable.
            ParseDeviceInfo(device.Id, out deviceType, out actualDeviceId, ':');
            // Groups are tested first, then scenes; anything else is treated as a single device.
            if (device is DeviceGroup)
            {
                return new AlveMex.Data.WinkVariable()
                {
                    ControlType = AlveMex.Data.WinkControlType.Group,
                    GroupID = actualDeviceId,
                    Attribute = attribute,
                    UseDesiredStateAsStatus = useDesiredStateAsStatus
                };
            }
            else if (device is DeviceScene)
            {
                // A scene variable carries only its id: attribute, device type and the
                // desired-state flag are all dropped.
                return new AlveMex.Data.WinkVariable()
                {
                    ControlType = AlveMex.Data.WinkControlType.Scene,
                    SceneID = actualDeviceId
                };
            }
            else
            {
                // Only this branch sets DeviceType, taken from the part of device.Id that
                // ParseDeviceInfo returns as deviceType.
                return new AlveMex.Data.WinkVariable()
                {
                    ControlType = AlveMex.Data.WinkControlType.Device,
                    DeviceID = actualDeviceId,
                    DeviceType = deviceType,
                    Attribute = attribute,
                    UseDesiredStateAsStatus = useDesiredStateAsStatus
                };
            }
        }
    }
}
