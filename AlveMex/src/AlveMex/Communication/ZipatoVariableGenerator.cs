/*
 * Builds, for each device capability, the variable that ties a Device to one Zipato attribute.
 * Most overrides return a ZipatoVariable naming the device id, a category and an attribute.
 * Overrides for state-like capabilities wrap that in a RemappedVariable, which maps raw strings
 * such as "true" or "100" to names of the Communication state enums. Humidity is wrapped in a
 * ScaledVariable, and supported alarm states come from a LocalVariable holding a fixed list. Every
 * override except the scene one takes its category from GetCategory, and several check
 * device.Capabilities to choose the attribute.
 */
using AlveMex.Data;
using System;

namespace AlveMex.Communication
{
    /// <summary>
    /// This factory contains instructions for how to generate the local, scaled and remapped variables
    /// in the Zipato connector.
    /// </summary>
    class ZipatoVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Reads the MODE attribute and maps each of its five raw mode strings to a
        /// SecuritySystemStatus name; "HOME" and "AWAY" become ArmedHome and ArmedAway.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSecuritySystemStatusVariable(Device device)
       {
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "MODE" });

            variable.AddMapping("DISARMED", nameof(Communication.SecuritySystemStatus.Disarmed));
            variable.AddMapping("ENVIRONMENT", nameof(Communication.SecuritySystemStatus.Environment));
            variable.AddMapping("HOME", nameof(Communication.SecuritySystemStatus.ArmedHome));
            variable.AddMapping("AWAY", nameof(Communication.SecuritySystemStatus.ArmedAway));
            variable.AddMapping("MAINTENANCE", nameof(Communication.SecuritySystemStatus.Maintenance));

            return variable;
        }

        /// <summary>
        /// Nothing is read from the device here; the supported states are a fixed array of three
        /// names: ArmedAway, ArmedHome and Disarmed.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSecuritySystemStatesVariable(Device device)
        {
            return new AlveMex.Data.LocalVariable { DefaultArray = new[] {
                                            nameof(Communication.SecuritySystemStatus.ArmedAway),
                                            nameof(Communication.SecuritySystemStatus.ArmedHome),
                                            nameof(Communication.SecuritySystemStatus.Disarmed)
                                       }};
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device)
        {
            return new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "TEMPERATURE" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device)
        {
            return new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "RGB" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
        {
            return new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "COOLING_TARGET" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
        {
            return new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "HEATING_TARGET" };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateIlluminanceVariable(Device device)
        {
            return new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "LUMINANCE" };
        }

        /// <summary>
        /// Input and output ranges are both 0 to 100 with no decimal places, so a reading of 55 is
        /// scaled to 55.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
        {
            var variable = new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "HUMIDITY" };
            return new AlveMex.Data.ScaledVariable(variable) { InputLow = 0D, InputHigh = 100D, InputDecimalPlaces = 0, OutputLow = 0D, OutputHigh = 100D, OutputDecimalPlaces = 0 };
        }

        /// <summary>
        /// A raw "true" on STATE means Locked.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "STATE" });

            variable.AddMapping("true", nameof(Communication.LockState.Locked));
            variable.AddMapping("false", nameof(Communication.LockState.Unlocked));

            return variable;
        }

        /// <summary>
        /// The polarity is the reverse of the lock mapping: a raw "false" on STATE means Open and
        /// "true" means Closed.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "STATE" });

            variable.AddMapping("false", nameof(Communication.ContactState.Open));
            variable.AddMapping("true", nameof(Communication.ContactState.Closed));

            return variable;
        }

        /// <summary>
        /// Same STATE attribute and true/false pairing as the lock, mapped to Detected and
        /// NotDetected.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSoundVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "STATE" });

            variable.AddMapping("true", nameof(Communication.SoundState.Detected));
            variable.AddMapping("false", nameof(Communication.SoundState.NotDetected));

            return variable;
        }

        /// <summary>
        /// Acceleration and motion both read STATE and share GenericBinaryState, so "true" gives
        /// Active in either case.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateAccelerationVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "STATE" });

            variable.AddMapping("true", nameof(Communication.GenericBinaryState.Active));
            variable.AddMapping("false", nameof(Communication.GenericBinaryState.Inactive));

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "STATE" });

            variable.AddMapping("true", nameof(Communication.GenericBinaryState.Active));
            variable.AddMapping("false", nameof(Communication.GenericBinaryState.Inactive));

            return variable;
        }

        /// <summary>
        /// A device with the Thermostat capability reads ACTUAL_TEMP; any other device reads
        /// TEMPERATURE_C.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
        {
            var attribute = device.Capabilities.Contains("Thermostat") ? "ACTUAL_TEMP" : "TEMPERATURE_C";
            return new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = attribute };
        }

        /// <summary>
        /// The mode comes from the DISABLED flag, so the mapping is inverted: "false" (not
        /// disabled) gives Auto and "true" gives Off, and no other ThermostatMode is produced.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "DISABLED" });

            variable.AddMapping("false", nameof(Communication.ThermostatMode.Auto));
            variable.AddMapping("true", nameof(Communication.ThermostatMode.Off));

            return variable;
        }

        /// <summary>
        /// A device with the WindowShade capability reports its level through POSITION, the same
        /// attribute CreateWindowShadeVariable reads; any other device reads LEVEL.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            var attribute = device.Capabilities.Contains("WindowShade") ? "POSITION" : "LEVEL";
            return new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = attribute };
        }

        /// <summary>
        /// Always uses the scene category, even for a DeviceGroup, and sets no attribute.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
        {
            return new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = ZipatoCategory.scene };
        }

        /// <summary>
        /// The attribute and mappings depend on whether the device also has the SwitchLevel
        /// capability, so they are filled in only after the wrapper is built.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            var sourceVariable = new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device) };
            var variable = new AlveMex.Data.RemappedVariable(sourceVariable);

            if (device.Capabilities.Contains("SwitchLevel"))
            {
                // A dimmable switch is judged by its LEVEL value rather than an on/off flag.
                sourceVariable.Attribute = "LEVEL";

                // Only 0 and 100 are mapped below; DefaultValue is On, so the intended reading for
                // a level such as 40 is On.
                variable.DefaultValue = nameof(Communication.SwitchState.On);

                // Both the decimal and integer spellings are mapped, so "0" and "0.0" each give
                // Off.
                variable.AddMapping("0.0", nameof(Communication.SwitchState.Off));
                variable.AddMapping("0", nameof(Communication.SwitchState.Off));
                variable.AddMapping("100.0", nameof(Communication.SwitchState.On));
                variable.AddMapping("100", nameof(Communication.SwitchState.On));
            }
            else
            {
                // A switch without SwitchLevel uses the boolean STATE attribute.
                sourceVariable.Attribute = "STATE";

                variable.AddMapping("false", nameof(Communication.SwitchState.Off));
                variable.AddMapping("true", nameof(Communication.SwitchState.On));
            }

            return variable;
        }

        /// <summary>
        /// Reads POSITION; only 0 (Closed) and 100 (Open) have explicit mappings.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ZipatoVariable { Identifier = device.Id, Category = GetCategory(device), Attribute = "POSITION" });

            // PartiallyOpen is set as the default, the state intended for a position between 0 and
            // 100, such as 30.
            variable.DefaultValue = nameof(Communication.WindowShadeMode.PartiallyOpen);
            variable.AddMapping("0", nameof(Communication.WindowShadeMode.Closed));
            variable.AddMapping("100", nameof(Communication.WindowShadeMode.Open));

            return variable;
        }

        /// <summary>
        /// Chooses the group category for a DeviceGroup and the device category for any other
        /// Device.
        /// </summary>
        private ZipatoCategory GetCategory(Device device)
        {
            return device is DeviceGroup ? ZipatoCategory.group : ZipatoCategory.device;
        }
    }
}
