/*
 * Builds the variable objects that describe how each device capability is read from, and in some
 * cases commanded on, a controller device. Most overrides fill a VeraControllerVariable with the
 * device's Id, a service identifier, an optional CommandAction ending in an empty parameter value,
 * and the DisplayVariable to read. Two-state and enumerated capabilities wrap it in a
 * RemappedVariable, whose AddMapping calls pair raw values with readable names. The "Supported…"
 * overrides instead return a LocalVariable holding a fixed DefaultArray. No fields are shared and
 * each call builds new objects, so the overrides can be called in any order.
 */
using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Most overrides follow one template, so a new capability usually needs only its service,
    /// action, display name and mappings chosen.
    /// </summary>
    class VeraControllerVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Handles attribute names that have no dedicated override; the name itself becomes the
        /// DisplayVariable, and only three name shapes also get a command service and action.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCustomAttributeVariable(Device device, string deviceId, string attribute)
        {
            AlveMex.Data.VeraControllerVariable variable = new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                DisplayVariable = attribute
            };

            // Cases are tried top to bottom, so the exact "armed" match wins before the prefix
            // guards; any other name falls through with no CommandService or CommandAction.
            switch (attribute)
            {
                case "armed":
                    variable.CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1";
                    variable.CommandAction = "SetArmed&newArmedValue=";
                    break;
                // Replace strips every "variable" occurrence, not just the prefix. For
                // "variable07" the rest is "07", which parses to 7 and gives
                // "SetVariable7&newVariable7=", because the parsed number rather than the raw text
                // goes into the action.
                case string variableName when variableName.StartsWith("variable"):
                    // If the rest is not an integer, as for plain "variable" (empty rest) or
                    // "variableA", no service or action is set, yet the variable is still
                    // returned.
                    if (Int32.TryParse(attribute.Replace("variable", ""), out int variableID))
                    {
                        variable.CommandService = "urn:upnp-org:serviceId:VContainer1";
                        variable.CommandAction = $"SetVariable{variableID}&newVariable{variableID}=";
                    }

                    break;
                // Uses the same scheme as the "variable" case: "status3" gives
                // "SetStatus3&newStatus3=" on its own service, and a suffix that does not parse
                // leaves both fields unset.
                case string statusName when statusName.StartsWith("status"):
                    if (Int32.TryParse(attribute.Replace("status", ""), out int statusID))
                    {
                        variable.CommandService = "urn:dcineco-com:serviceId:MSwitch1";
                        variable.CommandAction = $"SetStatus{statusID}&newStatus{statusID}=";
                    }

                    break;
            }

            // The variable is always returned, even if no case matched, so callers never get null
            // from here.
            return variable;
        }

        /// <summary>
        /// Uses the fixed display name "lasttrip" and sets no service or action.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLastChangedVariable(Device device, string attribute)
        {
                return new AlveMex.Data.VeraControllerVariable
                {
                    DeviceID = device.Id,
                    DisplayVariable = "lasttrip"
                };
        }

        /// <summary>
        /// Reads "tripped" on the security-sensor service with no CommandAction; raw "0" and "1"
        /// become Inactive and Active, the same as CreateMotionVariable.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateAccelerationVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "Inactive");
            remappedVariable.AddMapping("1", "Active");

            return remappedVariable;
        }

        /// <summary>
        /// Uses the same "tripped" source as the other sensor overrides; only the names given to
        /// "0" and "1" differ.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateBinaryVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "Off");
            remappedVariable.AddMapping("1", "On");

            return remappedVariable;
        }

        /// <summary>
        /// Maps "0" to Cleared and "1" to Freeze on the shared "tripped" reading.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateTemperatureAlarmVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "Cleared");
            remappedVariable.AddMapping("1", "Freeze");

            return remappedVariable;
        }

        /// <summary>
        /// Maps "0" to Clear and "1" to Detected, the same pair as CreateSmokeVariable.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateCarbonMonoxideVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "Clear");
            remappedVariable.AddMapping("1", "Detected");

            return remappedVariable;
        }

        /// <summary>
        /// Shares the service and the "color" display name with CreateColorTemperatureVariable;
        /// only the action differs, here the RGB target.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:Color1",
                CommandAction = "SetColorRGB&newColorRGBTarget=",
                DisplayVariable = "color"
            };
        }

        /// <summary>
        /// Reads the same "color" value as CreateColorVariable but writes through the plain
        /// SetColor action.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:Color1",
                CommandAction = "SetColor&newColorTarget=",
                DisplayVariable = "color"
            };
        }

        /// <summary>
        /// Maps "0" to Closed and "1" to Open on the "tripped" reading, with no command action.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "Closed");
            remappedVariable.AddMapping("1", "Open");

            return remappedVariable;
        }

        /// <summary>
        /// Has no CommandService and uses Category device instead; raw "1" to "4" map to the four
        /// mode names, and CreateLocationModeVariable builds an identical object.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateHomeModeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                DisplayVariable = "mode",
                Category = AlveMex.Data.VeraCategory.device
            });

            remappedVariable.AddMapping("1", "Home");
            remappedVariable.AddMapping("2", "Away");
            remappedVariable.AddMapping("3", "Night");
            remappedVariable.AddMapping("4", "Vacation");

            return remappedVariable;
        }

        /// <summary>
        /// Builds the same object as CreateHomeModeVariable, but the declared return type is the
        /// base variable type.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLocationModeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                DisplayVariable = "mode",
                Category = AlveMex.Data.VeraCategory.device
            });

            remappedVariable.AddMapping("1", "Home");
            remappedVariable.AddMapping("2", "Away");
            remappedVariable.AddMapping("3", "Night");
            remappedVariable.AddMapping("4", "Vacation");

            return remappedVariable;
        }

        /// <summary>
        /// Lists the same four names that CreateLocationModeVariable maps "1" to "4" onto, in the
        /// same order.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedLocationModesVariable(Device device)
        {
            return new AlveMex.Data.LocalVariable
            {
                DefaultArray = new string[] { "Home", "Away", "Night", "Vacation" }
            };
        }

        /// <summary>
        /// Uses the same mappings and source as CreateAccelerationVariable.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "Inactive");
            remappedVariable.AddMapping("1", "Active");

            return remappedVariable;
        }

        /// <summary>
        /// Maps "0" to NotPresent and "1" to Present.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "NotPresent");
            remappedVariable.AddMapping("1", "Present");

            return remappedVariable;
        }

        /// <summary>
        /// Maps "0" to Dry and "1" to Wet.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateWaterVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "Dry");
            remappedVariable.AddMapping("1", "Wet");

            return remappedVariable;
        }

        /// <summary>
        /// Maps "0" to NotDetected and "1" to Detected.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSoundVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "NotDetected");
            remappedVariable.AddMapping("1", "Detected");

            return remappedVariable;
        }

        /// <summary>
        /// Maps "0" to Clear and "1" to Detected.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSmokeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:SecuritySensor1",
                DisplayVariable = "tripped"
            });

            remappedVariable.AddMapping("0", "Clear");
            remappedVariable.AddMapping("1", "Detected");

            return remappedVariable;
        }

        /// <summary>
        /// Shares the energy-metering service with CreatePowerVariable and differs only in reading
        /// "kwh" instead of "watts"; neither sets an action.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateEnergyVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:EnergyMetering1",
                DisplayVariable = "kwh"
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePowerVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:EnergyMetering1",
                DisplayVariable = "watts"
            };
        }

        /// <summary>
        /// Uses the switch-power service, the SetTarget action and the "status" value, like the
        /// switch, alarm and door overrides; here "0" is Closed and "1" is Open.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateValveVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:SwitchPower1",
                CommandAction = "SetTarget&newTargetValue=",
                DisplayVariable = "status"
            });

            remappedVariable.AddMapping("0", "Closed");
            remappedVariable.AddMapping("1", "Open");

            return remappedVariable;
        }

        /// <summary>
        /// Reads "light" and sets no CommandAction.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateIlluminanceVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:LightSensor1",
                DisplayVariable = "light"
            };
        }

        /// <summary>
        /// Reads "batterylevel" and sets no CommandAction.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:HaDevice1",
                DisplayVariable = "batterylevel"
            };
        }

        /// <summary>
        /// Unlike the sensor readings, this one has a dimming action, so it carries both a readable
        /// "level" and a command.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:Dimming1",
                CommandAction = "SetLoadLevelTarget&newLoadlevelTarget=",
                DisplayVariable = "level"
            };
        }

        /// <summary>
        /// Its keys are the device-side mode strings rather than digits: "AutoChangeOver" gives
        /// Auto, "CoolOn" gives Cool, and so on.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:HVAC_UserOperatingMode1",
                CommandAction = "SetModeTarget&NewModeTarget=",
                DisplayVariable = "mode"
            });

            remappedVariable.AddMapping("AutoChangeOver", "Auto");
            remappedVariable.AddMapping("CoolOn", "Cool");
            remappedVariable.AddMapping("HeatOn", "Heat");
            remappedVariable.AddMapping("Off", "Off");

            return remappedVariable;
        }

        /// <summary>
        /// Sets no CommandAction, so only the "hvacstate" reading and its mappings are configured.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:HVAC_OperatingState1",
                DisplayVariable = "hvacstate"
            });

            // Several raw states share one name: Idle, PendingCool and PendingHeat all give
            // "Idle".
            remappedVariable.AddMapping("Cooling", "Cooling");
            remappedVariable.AddMapping("Heating", "Heating");
            remappedVariable.AddMapping("Idle", "Idle");
            remappedVariable.AddMapping("PendingCool", "Idle");
            remappedVariable.AddMapping("PendingHeat", "Idle");

            return remappedVariable;
        }

        /// <summary>
        /// Keeps Auto as Auto and turns "ContinuousOn" into On; these two names match the list in
        /// CreateSupportedThermostatFanModesVariable.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:HVAC_FanOperatingMode1",
                CommandAction = "SetMode&NewMode=",
                DisplayVariable = "fanmode"
            });

            remappedVariable.AddMapping("Auto", "Auto");
            remappedVariable.AddMapping("ContinuousOn", "On");

            return remappedVariable;
        }

        /// <summary>
        /// Lists the same two names that CreateThermostatFanModeVariable maps to.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device)
        {
            return new AlveMex.Data.LocalVariable
            {
                DefaultArray = new string[] { "Auto", "On" }
            };
        }

        /// <summary>
        /// Reads "temperature" and sets no command action.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:TemperatureSensor1",
                DisplayVariable = "temperature"
            };
        }

        /// <summary>
        /// Uses the same action string as CreateHeatingSetpointVariable; the service and the
        /// "coolsp" display name are what set them apart.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:TemperatureSetpoint1_Cool",
                CommandAction = "SetCurrentSetpoint&NewCurrentSetpoint=",
                DisplayVariable = "coolsp"
            };
        }

        /// <summary>
        /// Uses the heat setpoint service and the "heatsp" value with the shared setpoint action.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:TemperatureSetpoint1_Heat",
                CommandAction = "SetCurrentSetpoint&NewCurrentSetpoint=",
                DisplayVariable = "heatsp"
            };
        }

        /// <summary>
        /// Reads "humidity" and sets no command action.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:HumiditySensor1",
                DisplayVariable = "humidity"
            };
        }

        /// <summary>
        /// Uses the "locked" value with the SetTarget action on the door-lock service.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:DoorLock1",
                CommandAction = "SetTarget&newTargetValue=",
                DisplayVariable = "locked"
            });

            // Here "1" is added before "0", unlike the other two-state overrides.
            remappedVariable.AddMapping("1", "Locked");
            remappedVariable.AddMapping("0", "Unlocked");

            return remappedVariable;
        }

        /// <summary>
        /// Reads "level" on the window-covering service and sets no CommandAction.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:WindowCovering1",
                DisplayVariable = "level"
            });

            // Sets a DefaultValue of "PartiallyOpen"; this and CreateStreamVariable are the only
            // overrides that set one.
            remappedVariable.DefaultValue = "PartiallyOpen";

            // Both "Down" and "0" give Closed, and both "Up" and "100" give Open. Raw "Stop" is
            // added twice, once as Stop and once as Pause.
            remappedVariable.AddMapping("Down", "Closed");
            remappedVariable.AddMapping("Up", "Open");
            remappedVariable.AddMapping("Stop", "Stop");
            remappedVariable.AddMapping("Stop", "Pause");
            // Only the numeric pair is added with the extra true argument.
            remappedVariable.AddMapping("0", "Closed", true);
            remappedVariable.AddMapping("100", "Open", true);

            return remappedVariable;
        }

        /// <summary>
        /// Sets only Category scene and SceneID; no DeviceID, service or display value is set.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
        {
            return new AlveMex.Data.VeraControllerVariable
            {
                Category = AlveMex.Data.VeraCategory.scene,
                SceneID = device.Id
            };
        }

        /// <summary>
        /// Maps "0" to Off and "1" to On on the shared switch-power "status" value.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:SwitchPower1",
                CommandAction = "SetTarget&newTargetValue=",
                DisplayVariable = "status"
            });

            remappedVariable.AddMapping("0", "Off");
            remappedVariable.AddMapping("1", "On");

            return remappedVariable;
        }

        /// <summary>
        /// Uses the same source and action as CreateSwitchVariable; only "1" is named differently,
        /// as Siren.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateAlarmVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:SwitchPower1",
                CommandAction = "SetTarget&newTargetValue=",
                DisplayVariable = "status"
            });

            remappedVariable.AddMapping("0", "Off");
            remappedVariable.AddMapping("1", "Siren");

            return remappedVariable;
        }

        /// <summary>
        /// Also uses the switch-power "status" value, but has four raw values instead of two.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateDoorVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:upnp-org:serviceId:SwitchPower1",
                CommandAction = "SetTarget&newTargetValue=",
                DisplayVariable = "status"
            });

            remappedVariable.AddMapping("0", "Closed");
            remappedVariable.AddMapping("1", "Open");
            // The two further raw codes give the in-motion names Closing and Opening.
            remappedVariable.AddMapping("52", "Closing");
            remappedVariable.AddMapping("53", "Opening");

            return remappedVariable;
        }

        /// <summary>
        /// Wraps the "url" reading in a RemappedVariable that has no mappings; the declared return
        /// type is the base variable type.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateStreamVariable(Device device)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:Camera1",
                DisplayVariable = "url"
            });

            // DefaultValue "Stream" is the only setting added to this wrapper.
            variable.DefaultValue = "Stream";

            return variable;
        }

        /// <summary>
        /// Reads "detailedarmmode" and sends through the RequestQuickArmMode action. Its fourteen
        /// raw modes collapse to five names.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSecuritySystemStatusVariable(Device device)
        {
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.VeraControllerVariable
            {
                DeviceID = device.Id,
                CommandService = "urn:micasaverde-com:serviceId:AlarmPartition2",
                CommandAction = "RequestQuickArmMode&State=",
                DisplayVariable = "detailedarmmode"
            });

            // Each named state has one mapping added without the extra argument (Disarmed, Armed,
            // Stay, Night); the variants that share its name are added with true.
            remappedVariable.AddMapping("Disarmed", "Disarmed");
            remappedVariable.AddMapping("Armed", "ArmedAway");
            // ArmedAway is reached from Armed, ArmedInstant, Force and Vacation, and Disarmed from
            // Disarmed, Ready, NotReady and FailedToArm.
            remappedVariable.AddMapping("ArmedInstant", "ArmedAway", true);
            remappedVariable.AddMapping("Stay", "ArmedStay");
            remappedVariable.AddMapping("StayInstant", "ArmedStay", true);
            remappedVariable.AddMapping("Night", "ArmedNight");
            remappedVariable.AddMapping("NightInstant", "ArmedNight", true);
            remappedVariable.AddMapping("Force", "ArmedAway", true);
            remappedVariable.AddMapping("Ready", "Disarmed", true);
            remappedVariable.AddMapping("Vacation", "ArmedAway", true);
            remappedVariable.AddMapping("NotReady", "Disarmed", true);
            remappedVariable.AddMapping("FailedToArm", "Disarmed", true);
            // Both delay modes give Unknown and are added without the true argument, so Unknown
            // has two unflagged sources.
            remappedVariable.AddMapping("EntryDelay", "Unknown");
            remappedVariable.AddMapping("ExitDelay", "Unknown");

            return remappedVariable;
        }

        /// <summary>
        /// Lists the four names that CreateSecuritySystemStatusVariable maps to, other than
        /// Unknown.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSecuritySystemStatesVariable(Device device)
        {
            return new AlveMex.Data.LocalVariable
            {
                DefaultArray = new string[] { "ArmedAway", "ArmedNight", "ArmedStay", "Disarmed" }
            };
        }
    }
}
