/*
 * Describes where the hub keeps each kind of device reading the app knows, as a variable made of a
 * device id, an optional capability and an attribute. The base class calls one override per
 * reading, and most overrides pass their names to CreateHubitatVariable, which camelCases only the
 * attribute. Readings with a fixed set of states get a RemappedVariable filled through AddMapping.
 * Each pair is the hub's word first and the app's enum member name second. Lists of supported
 * values are LocalVariable arrays built in code. The class has no fields, so every call builds new
 * objects and the calls can come in any order.
 */
namespace AlveMex.Communication
{
    using System.Collections.Generic;

    using AlveMex.Data;
    using Capabilities = AlveMex.Data.Capability;
    using DeviceProperties = AlveMex.Data.DeviceAttribute;
    using SequenceCommands = AlveMex.Data.MediaCommand;
    using MediaPlaybackCommands = AlveMex.Data.MediaCommand;

    /// <summary>
    /// Builds variables for devices on a Hubitat hub. Most variables carry the device id, a
    /// capability name and a camelCased attribute name; enumerated states are wrapped in a
    /// RemappedVariable that pairs each hub state word with the name of the app's matching enum
    /// member.
    /// </summary>
    internal class HubitatVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// All six audio track factories differ only in the field after "AudioTrackData.", and each
        /// passes device.Id straight through to CreateAudioTrackDataVariable.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            return this.CreateAudioTrackDataVariable(device.Id, "AudioTrackData.Title");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            return this.CreateAudioTrackDataVariable(device.Id, "AudioTrackData.Artist");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            return this.CreateAudioTrackDataVariable(device.Id, "AudioTrackData.Album");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            return this.CreateAudioTrackDataVariable(device.Id, "AudioTrackData.AlbumArtUri");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
        {
            return this.CreateAudioTrackDataVariable(device.Id, "AudioTrackData.Source");
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataStationVariable(Device device)
        {
            return this.CreateAudioTrackDataVariable(device.Id, "AudioTrackData.Station");
        }

        /// <summary>
        /// Audio track fields share the "AudioTrackData" capability, and the attribute keeps its
        /// dotted path unchanged, e.g. "AudioTrackData.Title", because it does not pass through
        /// ConvertToCamelCase.
        /// </summary>
        private AlveMex.Data.HubitatVariable CreateAudioTrackDataVariable(string deviceId, string attribute)
        {
            // The capability here is a literal, not a Capabilities name, and IsTimestamp is not
            // set, so these read as plain values.
            return new AlveMex.Data.HubitatVariable
                       {
                           DeviceId = deviceId,
                           Capability = "AudioTrackData",
                           Attribute = attribute
                       };
        }

        /// <summary>
        /// Only the attribute goes through ConvertToCamelCase, so this variable has capability
        /// "Command" and attribute "command".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCommandVariable(Device device)
        {
            return this.CreateHubitatVariable(device.Id, "Command", "Command");
        }

        /// <summary>
        /// The attribute is camelCased here but the capability is left null, and IsTimestamp marks
        /// the value as a time, not a plain reading.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLastChangedVariable(Device device, string attribute)
        {
            // The attribute comes from the caller, e.g. "Temperature" becomes "temperature", while
            // a null or empty attribute is kept as given.
            return new AlveMex.Data.HubitatVariable
            {
                DeviceId = device.Id,
                Capability = null,
                Attribute = this.ConvertToCamelCase(attribute),
                IsTimestamp = true
            };
        }

        /// <summary>
        /// Both the capability and the attribute name come from
        /// DeviceProperties.SecuritySystemStatus, camelCased to "securitySystemStatus". The hub
        /// words are mapped to enum names; a word that is not listed here gets no mapping.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSecuritySystemStatusVariable(Device device)
        {
            // Capability is passed as null, so this value is identified only by the device id and
            // the attribute "securitySystemStatus".
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, null, nameof(DeviceProperties.SecuritySystemStatus)));
            // Every hub word in this list has the same letters as its enum name and differs only
            // in the case of the first letter, e.g. "armedAway" against "ArmedAway".
            variable.AddMapping("armedAway", nameof(SecuritySystemStates.ArmedAway));
            variable.AddMapping("armingAway", nameof(SecuritySystemStates.ArmingAway));
            variable.AddMapping("armedHome", nameof(SecuritySystemStates.ArmedHome));
            variable.AddMapping("armingHome", nameof(SecuritySystemStates.ArmingHome));
            variable.AddMapping("armedNight", nameof(SecuritySystemStates.ArmedNight));
            variable.AddMapping("armingNight", nameof(SecuritySystemStates.ArmingNight));
            variable.AddMapping("disarmed", nameof(SecuritySystemStates.Disarmed));
            variable.AddMapping("allDisarmed", nameof(SecuritySystemStates.AllDisarmed));
            return variable;
        }

        /// <summary>
        /// This is a fixed list held locally rather than read from the hub. It offers five states
        /// and leaves out the three arming states, even though CreateSecuritySystemStatusVariable
        /// maps those.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSecuritySystemStatesVariable(Device device)
        {
            // No device id, capability or attribute is set and device is not read, so every device
            // gets this same five-name list.
            return new AlveMex.Data.LocalVariable()
                       {
                           DefaultArray = new[]
                                              {
                                                  nameof(SecuritySystemStates.ArmedAway),
                                                  nameof(SecuritySystemStates.ArmedNight),
                                                  nameof(SecuritySystemStates.ArmedHome),
                                                  nameof(SecuritySystemStates.Disarmed),
                                                  nameof(SecuritySystemStates.AllDisarmed)
                                              }
                       };
        }

        /// <summary>
        /// The capability is null, so only the device id and the camelCased attribute name
        /// "locationMode" identify the value.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLocationModeVariable(Device device)
        {
            return this.CreateHubitatVariable(device.Id, null, nameof(DeviceProperties.LocationMode));
        }

        /// <summary>
        /// Like location mode, capability is null and the attribute becomes
        /// "supportedLocationModes". This list is read through a HubitatVariable rather than held
        /// as a fixed LocalVariable like the security system states.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedLocationModesVariable(Device device)
        {
            return this.CreateHubitatVariable(device.Id, null, nameof(DeviceProperties.SupportedLocationModes));
        }

        /// <summary>
        /// Unlike the other factories, this one uses the deviceId argument instead of device.Id,
        /// and it keeps the attribute exactly as given with no camelCasing.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCustomAttributeVariable(Device device, string deviceId, string attribute)
        {
            // Capability is never assigned here, and the device parameter itself is not read. Only
            // deviceId and the raw attribute go into the variable.
            return new AlveMex.Data.HubitatVariable
                       {
                           DeviceId = deviceId, 
                           Attribute = attribute
                       };
        }

        /// <summary>
        /// Lowercases only the first character, e.g. "CoolingSetpoint" becomes "coolingSetpoint". A
        /// null or empty string is returned unchanged, so a null attribute stays null. The letter is
        /// lowercased in the invariant culture, so "Illuminance" gives "illuminance" under any culture.
        /// </summary>
        private string ConvertToCamelCase(string value)
        {
            // This check also keeps value[0] from being read on an empty string, where indexing
            // would throw.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Substring(1) on a one-letter string gives "", so "A" becomes "a". A string whose
            // first letter is already lowercase, like "status", comes back with the same text.
            return $"{char.ToLowerInvariant(value[0])}{value.Substring(1)}";
        }
        
        /// <summary>
        /// Only the attribute is camelCased. The capability is passed through as written, e.g.
        /// "PresenceSensor" stays PascalCase.
        /// </summary>
        private AlveMex.Data.HubitatVariable CreateHubitatVariable(string deviceId,
            string capability,
            string attribute)
        {
            // Unlike CreateLastChangedVariable, IsTimestamp is not set, and unlike
            // CreateAudioTrackDataVariable the attribute is camelCased.
            return new AlveMex.Data.HubitatVariable
                       {
                           DeviceId = deviceId,
                           Capability = capability,
                           Attribute = this.ConvertToCamelCase(attribute)
                       };
        }

        /// <summary>
        /// The hub sends "not present" with a space, so the word cannot be built from the enum
        /// name.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device)
        {
            // This gives capability "PresenceSensor" and attribute "presence".
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.PresenceSensor), nameof(DeviceProperties.Presence)));
            variable.AddMapping("not present", nameof(Presences.NotPresent));
            variable.AddMapping("present", nameof(Presences.Present));
            return variable;
        }

        /// <summary>
        /// Lqi and Rssi share the SignalStrength capability and differ only in the attribute, "lqi"
        /// against "rssi".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLqiVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.SignalStrength), nameof(DeviceProperties.Lqi));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateRssiVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.SignalStrength), nameof(DeviceProperties.Rssi));
        }

        protected override AlveMex.Data.RemappedVariable CreateCarbonMonoxideVariable(Device device)
        {
            // This uses the same three hub words as CreateSmokeVariable, but reads the
            // CarbonMonoxideDetector capability and maps to CarbonMonoxideDetectorStates names.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.CarbonMonoxideDetector), nameof(DeviceProperties.CarbonMonoxide)));
            variable.AddMapping("clear", nameof(CarbonMonoxideDetectorStates.Clear));
            variable.AddMapping("detected", nameof(CarbonMonoxideDetectorStates.Detected));
            variable.AddMapping("tested", nameof(CarbonMonoxideDetectorStates.Tested));
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateSmokeVariable(Device device)
        {
            // This has capability "SmokeDetector" and attribute "smoke". A word outside clear,
            // detected and tested gets no mapping.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.SmokeDetector), nameof(DeviceProperties.Smoke)));
            variable.AddMapping("clear", nameof(SmokeDetectorStates.Clear));
            variable.AddMapping("detected", nameof(SmokeDetectorStates.Detected));
            variable.AddMapping("tested", nameof(SmokeDetectorStates.Tested));
            return variable;
        }

        /// <summary>
        /// The result has capability "EnergyMeter" and attribute "energy", and it is returned
        /// without remapping.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateEnergyVariable(Device device)
        {
            return this.CreateHubitatVariable(device.Id, nameof(Capabilities.EnergyMeter), nameof(DeviceProperties.Energy));
        }

        protected override AlveMex.Data.RemappedVariable CreateWaterVariable(Device device)
        {
            // Only "dry" and "wet" are mapped for the WaterSensor capability and the attribute
            // "water".
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.WaterSensor), nameof(DeviceProperties.Water)));
            variable.AddMapping("dry", nameof(WaterStates.Dry));
            variable.AddMapping("wet", nameof(WaterStates.Wet));
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateAccelerationVariable(Device device)
        {
            // These are the same two words as CreateMotionVariable, but they map to
            // AccelerationStates names under the AccelerationSensor capability.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.AccelerationSensor), nameof(DeviceProperties.Acceleration)));
            variable.AddMapping("active", nameof(AccelerationStates.Active));
            variable.AddMapping("inactive", nameof(AccelerationStates.Inactive));
            return variable;
        }

        /// <summary>
        /// Covers every hub alarm word: "both" means the siren and the strobe at the same time.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateAlarmVariable(Device device)
        {
            // Capability and attribute both start from "Alarm", but only the attribute is
            // camelCased, which gives capability "Alarm" and attribute "alarm".
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.Alarm), nameof(DeviceProperties.Alarm)));
            variable.AddMapping("both", nameof(AlarmStates.Both));
            variable.AddMapping("off", nameof(AlarmStates.Off));
            variable.AddMapping("siren", nameof(AlarmStates.Siren));
            variable.AddMapping("strobe", nameof(AlarmStates.Strobe));
            return variable;
        }

        /// <summary>
        /// As with Alarm, the shared name splits into capability "Battery" and attribute "battery".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.Battery), nameof(DeviceProperties.Battery));
        }

        /// <summary>
        /// Only the first letter changes, so the attribute is "colorTemperature" while the
        /// capability stays "ColorTemperature".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.ColorTemperature), nameof(DeviceProperties.ColorTemperature));
        }

        /// <summary>
        /// The capability "ColorControl" and the attribute "color" come from different names,
        /// unlike color temperature.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.ColorControl), nameof(DeviceProperties.Color));
        }

        protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device)
        {
            // Contact and valve use the same hub words, "open" and "closed", but map them to
            // separate enums, ContactStates and ValveStates.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.ContactSensor), nameof(DeviceProperties.Contact)));
            variable.AddMapping("open", nameof(ContactStates.Open));
            variable.AddMapping("closed", nameof(ContactStates.Closed));
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateValveVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.Valve), nameof(DeviceProperties.Valve)));
            variable.AddMapping("open", nameof(ValveStates.Open));
            variable.AddMapping("closed", nameof(ValveStates.Closed));
            return variable;
        }

        /// <summary>
        /// The capability "ThermostatCoolingSetpoint" is longer than the attribute
        /// "coolingSetpoint". The heating setpoint follows the same pattern.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.ThermostatCoolingSetpoint), nameof(DeviceProperties.CoolingSetpoint));
        }

        protected override AlveMex.Data.RemappedVariable CreateDoorVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.DoorControl), nameof(DeviceProperties.Door)));
            // Door words include "unknown". The window shade shares four of these words and adds
            // its own.
            variable.AddMapping("closed", nameof(DoorStates.Closed));
            variable.AddMapping("closing", nameof(DoorStates.Closing));
            variable.AddMapping("open", nameof(DoorStates.Open));
            variable.AddMapping("opening", nameof(DoorStates.Opening));
            variable.AddMapping("unknown", nameof(DoorStates.Unknown));
            return variable;
        }

        /// <summary>
        /// This gives capability "ThermostatHeatingSetpoint" and attribute "heatingSetpoint".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.ThermostatHeatingSetpoint), nameof(DeviceProperties.HeatingSetpoint));
        }

        /// <summary>
        /// The capability "RelativeHumidityMeasurement" and the attribute "humidity" come from
        /// different names, so the attribute cannot be derived from the capability.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.RelativeHumidityMeasurement), nameof(DeviceProperties.Humidity));
        }

        /// <summary>
        /// This gives capability "IlluminanceMeasurement" and attribute "illuminance".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateIlluminanceVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.IlluminanceMeasurement), nameof(DeviceProperties.Illuminance));
        }

        /// <summary>
        /// The dimmer level has capability "SwitchLevel" and attribute "level".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.SwitchLevel), nameof(DeviceProperties.Level));
        }

        protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device)
        {
            // Only "locked" and "unlocked" are mapped. Any other lock word gets no mapping.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.Lock), nameof(DeviceProperties.Lock)));
            variable.AddMapping("locked", nameof(LockStates.Locked));
            variable.AddMapping("unlocked", nameof(LockStates.Unlocked));
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
        {
            // This gives capability "MotionSensor" and attribute "motion", with the same active
            // and inactive words as acceleration.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.MotionSensor), nameof(DeviceProperties.Motion)));
            variable.AddMapping("active", nameof(MotionStates.Active));
            variable.AddMapping("inactive", nameof(MotionStates.Inactive));
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreatePowerSourceVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.PowerSource), nameof(DeviceProperties.PowerSource)));
            variable.AddMapping("battery", nameof(PowerSources.Battery));
            // Here the hub word and the enum name differ in more than the first letter: "dc" maps
            // to "DC", which a first-letter rule would have turned into "Dc".
            variable.AddMapping("dc", nameof(PowerSources.DC));
            variable.AddMapping("mains", nameof(PowerSources.Mains));
            return variable;
        }

        /// <summary>
        /// Power and voltage are plain values under "PowerMeter" with "power" and
        /// "VoltageMeasurement" with "voltage".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePowerVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.PowerMeter), nameof(DeviceProperties.Power));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateVoltageVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.VoltageMeasurement), nameof(DeviceProperties.Voltage));
        }

        protected override AlveMex.Data.RemappedVariable CreateSoundVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.SoundSensor), nameof(DeviceProperties.Sound)));
            variable.AddMapping("detected", nameof(SoundStates.Detected));
            // The spaced word "not detected" maps to NotDetected, so the enum name cannot be built
            // from the hub word.
            variable.AddMapping("not detected", nameof(SoundStates.NotDetected));
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            // This gives capability "Switch" and attribute "switch". The same capability also adds
            // PowerOn and PowerOff to the supported media commands.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.Switch), nameof(DeviceProperties.Switch)));
            variable.AddMapping("off", nameof(Switches.Off));
            variable.AddMapping("on", nameof(Switches.On));
            return variable;
        }

        /// <summary>
        /// This gives capability "TemperatureMeasurement" and attribute "temperature".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.TemperatureMeasurement), nameof(DeviceProperties.Temperature));
        }

        /// <summary>
        /// "followschedule" is matched all in lowercase, unlike the camelCase words used in the
        /// appliance states.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.ThermostatFanMode), nameof(DeviceProperties.ThermostatFanMode)));
            variable.AddMapping("auto", nameof(ThermostatFanModes.Auto));
            variable.AddMapping("on", nameof(ThermostatFanModes.On));
            variable.AddMapping("circulate", nameof(ThermostatFanModes.Circulate));
            variable.AddMapping("followschedule", nameof(ThermostatFanModes.FollowSchedule));
            return variable;
        }

        /// <summary>
        /// The list is fixed at Auto and On, even though the mode variable also maps Circulate and
        /// FollowSchedule.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device)
        {
            return new AlveMex.Data.LocalVariable()
                       {
                           DefaultArray = new[]
                                              {
                                                  nameof(ThermostatFanModes.Auto),
                                                  nameof(ThermostatFanModes.On)
                                              }
                       };
        }

        /// <summary>
        /// Several hub modes contain spaces ("emergency heat", "rush hour"), so each one needs its
        /// own mapping entry.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.ThermostatMode), nameof(DeviceProperties.ThermostatMode)));
            // The enum names drop the spaces, e.g. "emergency heat" maps to EmergencyHeat and
            // "rush hour" to RushHour.
            variable.AddMapping("auto", nameof(ThermostatModes.Auto));
            variable.AddMapping("cool", nameof(ThermostatModes.Cool));
            variable.AddMapping("eco", nameof(ThermostatModes.Eco));
            variable.AddMapping("emergency heat", nameof(ThermostatModes.EmergencyHeat));
            variable.AddMapping("heat", nameof(ThermostatModes.Heat));
            variable.AddMapping("rush hour", nameof(ThermostatModes.RushHour));
            variable.AddMapping("off", nameof(ThermostatModes.Off));

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device)
        {
            // "fan only" is the one spaced word here, and it maps to FanOnly.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id,
                nameof(Capabilities.ThermostatOperatingState),
                nameof(DeviceProperties.ThermostatOperatingState)));
            variable.AddMapping("cooling", nameof(ThermostatOperatingStates.Cooling));
            variable.AddMapping("heating", nameof(ThermostatOperatingStates.Heating));
            variable.AddMapping("idle", nameof(ThermostatOperatingStates.Idle));
            variable.AddMapping("fan only", nameof(ThermostatOperatingStates.FanOnly));
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device)
        {
            // Besides the four door-like words, the shade also maps "partially open", "stop" and
            // "pause", seven words in all.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.WindowShade), nameof(DeviceProperties.WindowShade)));
            variable.AddMapping("closed", nameof(WindowShadeStates.Closed));
            variable.AddMapping("closing", nameof(WindowShadeStates.Closing));
            variable.AddMapping("open", nameof(WindowShadeStates.Open));
            variable.AddMapping("opening", nameof(WindowShadeStates.Opening));
            variable.AddMapping("partially open", nameof(WindowShadeStates.PartiallyOpen));
            variable.AddMapping("stop", nameof(WindowShadeStates.Stop));
            variable.AddMapping("pause", nameof(WindowShadeStates.Pause));
            return variable;
        }

        /// <summary>
        /// The attribute "status" is given directly, not through a DeviceProperties name. The
        /// Hubitat variable is then wrapped in SmartThingsLegacyMusicPlaybackVariable so that its
        /// values are translated.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            // The literal "status" is already lowercase, so ConvertToCamelCase leaves it as it is,
            // under capability "MediaPlayback".
            AlveMex.Data.HubitatVariable variable = this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.MediaPlayback), attribute:"status");
            return new AlveMex.Data.SmartThingsLegacyMusicPlaybackVariable(variable);
        }

        /// <summary>
        /// The attribute is null; ConvertToCamelCase passes null straight through, so only the
        /// capability and the device id identify the variable.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            return this.CreateHubitatVariable(device.Id, nameof(Capabilities.MediaControl), attribute: null);
        }

        /// <summary>
        /// Builds the command list from the device's capabilities in the order they are reported. A
        /// device with both MediaPlayback and MediaControl gets the five playback commands added
        /// twice. A device with none of these capabilities gets an empty array.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // Commands follow both the capability order and the order inside each case, e.g. a
            // device reporting Switch then AudioMute gets PowerOn, PowerOff, Mute.
            List<string> commands = new List<string>();

            // This reads GetCapabilitiesArray, while GetMatchingCapability checks
            // device.Capabilities.
            foreach (string capability in device.GetCapabilitiesArray())
            {
                // A string switch matches exactly, and there is no default branch, so any other
                // capability, or a differently cased one, adds nothing.
                switch (capability)
                {
                    // Both capabilities fall through to the same five playback commands.
                    case nameof(Capabilities.MediaPlayback):
                    case nameof(Capabilities.MediaControl):
                        commands.Add(nameof(MediaPlaybackCommands.Stop));
                        commands.Add(nameof(MediaPlaybackCommands.Pause));
                        commands.Add(nameof(MediaPlaybackCommands.Play));
                        commands.Add(nameof(MediaPlaybackCommands.SkipBackward));
                        commands.Add(nameof(MediaPlaybackCommands.SkipForward));
                        break;
                    // Mute comes from MediaMuteCommands, a type not aliased here, and it is the
                    // only mute command added.
                    case nameof(Capabilities.AudioMute):
                        commands.Add(nameof(MediaMuteCommands.Mute));
                        break;
                    case nameof(Capabilities.AudioVolume):
                        commands.Add(nameof(SequenceCommands.VolumeUp));
                        commands.Add(nameof(SequenceCommands.VolumeDown));
                        break;
                    case nameof(Capabilities.TvChannel):
                        commands.Add(nameof(SequenceCommands.ChannelUp));
                        commands.Add(nameof(SequenceCommands.ChannelDown));
                        break;
                    // Any device with the Switch capability, media player or not, gets these two
                    // power commands.
                    case nameof(Capabilities.Switch):
                        commands.Add(nameof(SequenceCommands.PowerOn));
                        commands.Add(nameof(SequenceCommands.PowerOff));
                        break;
                }
            }

            // ToArray copies the list, so DefaultArray does not change if commands is touched
            // afterwards.
            return new AlveMex.Data.LocalVariable()
            {
                DefaultArray = commands.ToArray()
            };
        }

        /// <summary>
        /// Volume is returned as a plain HubitatVariable with capability "AudioVolume" and
        /// attribute "volume", without remapping.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            var variable = this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.AudioVolume), nameof(DeviceProperties.Volume));
            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
        {
            // Mute is remapped, unlike volume, with only "muted" and "unmuted" listed.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.AudioMute), nameof(DeviceProperties.Mute)));
            variable.AddMapping("muted", nameof(Mutes.Muted));
            variable.AddMapping("unmuted", nameof(Mutes.Unmuted));
            return variable;
        }

        /// <summary>
        /// Pressure, carbon dioxide and ultraviolet index are plain values, with attributes
        /// "pressure", "carbonDioxide" and "ultravioletIndex".
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePressureVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.PressureMeasurement), nameof(DeviceProperties.Pressure));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateCarbonDioxideVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.CarbonDioxideMeasurement), nameof(DeviceProperties.CarbonDioxide));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateUltravioletIndexVariable(Device device)
        {
            return this.CreateHubitatVariable(
                device.Id, nameof(Capabilities.UltravioletIndex), nameof(DeviceProperties.UltravioletIndex));
        }

        protected override AlveMex.Data.RemappedVariable CreateDishwasherJobStateVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id,
                nameof(Capabilities.DishwasherOperatingState),
                nameof(DeviceProperties.DishwasherJobState)));
            // The hub words mix lowercase and camelCase, e.g. "preDrain" and "prewash", so they
            // must be matched exactly as the hub spells them.
            variable.AddMapping("airwash", nameof(DishwasherJobStates.Airwash));
            variable.AddMapping("cooling", nameof(DishwasherJobStates.Cooling));
            variable.AddMapping("drying", nameof(DishwasherJobStates.Drying));
            variable.AddMapping("finish", nameof(DishwasherJobStates.Finish));
            variable.AddMapping("preDrain", nameof(DishwasherJobStates.PreDrain));
            variable.AddMapping("prewash", nameof(DishwasherJobStates.Prewash));
            variable.AddMapping("rinse", nameof(DishwasherJobStates.Rinse));
            variable.AddMapping("spin", nameof(DishwasherJobStates.Spin));
            variable.AddMapping("wash", nameof(DishwasherJobStates.Wash));
            variable.AddMapping("wrinklePrevent", nameof(DishwasherJobStates.WrinklePrevent));

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateDryerJobStateVariable(Device device)
        {
            // The dryer has "finished" where the dishwasher and washer have "finish". Each
            // spelling is mapped only for its own appliance.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id,
                nameof(Capabilities.DryerOperatingState),
                nameof(DeviceProperties.DryerJobState)));
            variable.AddMapping("cooling", nameof(DryerJobStates.Cooling));
            variable.AddMapping("delayWash", nameof(DryerJobStates.DelayWash));
            variable.AddMapping("drying", nameof(DryerJobStates.Drying));
            variable.AddMapping("finished", nameof(DryerJobStates.Finished));
            variable.AddMapping("none", nameof(DryerJobStates.None));
            variable.AddMapping("weightSensing", nameof(DryerJobStates.WeightSensing));
            variable.AddMapping("wrinklePrevent", nameof(DryerJobStates.WrinklePrevent));

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateOvenJobStateVariable(Device device)
        {
            // The oven shares only "cooling" with the other appliances. Its other six words are
            // its own.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id,
                nameof(Capabilities.OvenOperatingState),
                nameof(DeviceProperties.OvenJobState)));
            variable.AddMapping("cleaning", nameof(OvenJobStates.Cleaning));
            variable.AddMapping("cooking", nameof(OvenJobStates.Cooking));
            variable.AddMapping("cooling", nameof(OvenJobStates.Cooling));
            variable.AddMapping("draining", nameof(OvenJobStates.Draining));
            variable.AddMapping("preheat", nameof(OvenJobStates.Preheat));
            variable.AddMapping("ready", nameof(OvenJobStates.Ready));
            variable.AddMapping("rinsing", nameof(OvenJobStates.Rinsing));

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateWasherJobStateVariable(Device device)
        {
            // The washer has the longest list, twelve words. It covers dishwasher-like steps such
            // as "airwash" and "spin" and dryer-like ones such as "delayWash" and "weightSensing".
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id,
                nameof(Capabilities.WasherOperatingState),
                nameof(DeviceProperties.WasherJobState)));
            variable.AddMapping("airwash", nameof(WasherJobStates.Airwash));
            variable.AddMapping("cooling", nameof(WasherJobStates.Cooling));
            variable.AddMapping("delayWash", nameof(WasherJobStates.DelayWash));
            variable.AddMapping("drying", nameof(WasherJobStates.Drying));
            variable.AddMapping("finish", nameof(WasherJobStates.Finish));
            variable.AddMapping("none", nameof(WasherJobStates.None));
            variable.AddMapping("prewash", nameof(WasherJobStates.Prewash));
            variable.AddMapping("rinse", nameof(WasherJobStates.Rinse));
            variable.AddMapping("spin", nameof(WasherJobStates.Spin));
            variable.AddMapping("wash", nameof(WasherJobStates.Wash));
            variable.AddMapping("weightSensing", nameof(WasherJobStates.WeightSensing));
            variable.AddMapping("wrinklePrevent", nameof(WasherJobStates.WrinklePrevent));

            return variable;
        }

        /// <summary>
        /// Uses the first appliance capability the device has, checking in the order dishwasher,
        /// dryer, oven, washer. If the device has none of them, the capability is null and the
        /// washer-style mapping below still applies.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateMachineStateVariable(Device device)
        {
            // This capability array matches the order in CreateSupportedMachineStatesVariable and
            // CreateCompletionTimeVariable. A device with both DryerOperatingState and
            // OvenOperatingState resolves to DryerOperatingState in all three, and so it gets
            // pause, run and stop.
            string matchingCapability = this.GetMatchingCapability(device, new[]
                                                                               {
                                                                                   nameof(Capabilities.DishwasherOperatingState),
                                                                                   nameof(Capabilities.DryerOperatingState),
                                                                                   nameof(Capabilities.OvenOperatingState),
                                                                                   nameof(Capabilities.WasherOperatingState)
                                                                               });

            // If matchingCapability is null, the variable is identified by the device id and
            // "machineState" alone.
            var variable = new AlveMex.Data.RemappedVariable(this.CreateHubitatVariable(
                device.Id,
                matchingCapability,
                nameof(DeviceProperties.MachineState)));

            // Ovens report "ready"/"running"/"paused". Every other appliance, including a device
            // with no matching capability, reports "pause"/"run"/"stop".
            if (matchingCapability == nameof(Capabilities.OvenOperatingState))
            {
                variable.AddMapping("ready", nameof(MachineStates.Ready));
                variable.AddMapping("running", nameof(MachineStates.Running));
                variable.AddMapping("paused", nameof(MachineStates.Paused));
            }
            else
            {
                variable.AddMapping("pause", nameof(MachineStates.Pause));
                variable.AddMapping("run", nameof(MachineStates.Run));
                variable.AddMapping("stop", nameof(MachineStates.Stop));
            }

            return variable;
        }

        /// <summary>
        /// The supported list must pick the same branch as CreateMachineStateVariable, so that the
        /// states offered match the states that are mapped.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMachineStatesVariable(Device device)
        {
            // A null result compares unequal to the oven name below, so a device with no appliance
            // capability gets the pause, run and stop list.
            string matchingCapability = this.GetMatchingCapability(device, new[]
                                                                               {
                                                                                   nameof(Capabilities.DishwasherOperatingState),
                                                                                   nameof(Capabilities.DryerOperatingState),
                                                                                   nameof(Capabilities.OvenOperatingState),
                                                                                   nameof(Capabilities.WasherOperatingState)
                                                                               });

            if (matchingCapability == nameof(Capabilities.OvenOperatingState))
            {
                return new AlveMex.Data.LocalVariable
                {
                    DefaultArray = new[]
                    {
                        nameof(MachineStates.Ready),
                        nameof(MachineStates.Running),
                        nameof(MachineStates.Paused)
                    }
                };
            }
            // These three names are the same ones mapped in the else branch of
            // CreateMachineStateVariable.
            return new AlveMex.Data.LocalVariable
            {
                DefaultArray = new[]
                {
                    nameof(MachineStates.Pause),
                    nameof(MachineStates.Run),
                    nameof(MachineStates.Stop)
                }
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateCompletionTimeVariable(Device device)
        {
            // The capability is the same one found for the machine state. When none matches it is
            // null, and the attribute is "completionTime".
            string matchingCapability = this.GetMatchingCapability(device, new[]
                                                                               {
                                                                                   nameof(Capabilities.DishwasherOperatingState),
                                                                                   nameof(Capabilities.DryerOperatingState),
                                                                                   nameof(Capabilities.OvenOperatingState),
                                                                                   nameof(Capabilities.WasherOperatingState)
                                                                               });

            return this.CreateHubitatVariable(
                device.Id,
                matchingCapability,
                nameof(DeviceProperties.CompletionTime));
        }

        /// <summary>
        /// Builds the remaining-time value from a fresh completion-time variable for the same
        /// device; the same capability lookup applies.
        /// </summary>
        protected override AlveMex.Data.RemainingTimeVariable CreateRemainingTimeVariable(Device device)
        {
            // Each call builds a new completion-time variable through
            // CreateCompletionTimeVariable, so this never shares an object with one returned
            // earlier.
            return new AlveMex.Data.RemainingTimeVariable(this.CreateCompletionTimeVariable(device));
        }

        /// <summary>
        /// Returns the first entry of capabilities that the device has, so the array order decides
        /// the winner. Returns null when nothing matches.
        /// </summary>
        private string GetMatchingCapability(Device device, string[] capabilities)
        {
            // The loop walks the given array rather than the device's list, so the device's own
            // capability order has no effect on which one wins.
            foreach (string capability in capabilities)
            {
                if (device.Capabilities.Contains(capability))
                {
                    return capability;
                }
            }
            // A null result is stored as the variable's Capability by each appliance factory, and
            // it sends the machine-state methods down the non-oven branch.
            return null;
        }
    }
}
