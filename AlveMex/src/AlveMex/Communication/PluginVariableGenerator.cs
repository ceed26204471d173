/*
 * Builds the variable objects that expose a plugin-backed device's attributes, one override of
 * BaseVariableGenerator per attribute. Most overrides put device.Id and a fixed attribute name
 * into a new PluginVariable. Attributes with a closed set of states get a second layer: the
 * PluginVariable is wrapped in a RemappedVariable whose AddMapping pairs list those states with
 * the same text on both sides. Two supported-state lists are fixed LocalVariable arrays instead of
 * device attributes, and the machine-state choices depend on whether the device's Capabilities
 * contain OvenOperatingState. Every call constructs new objects, and nothing is stored between
 * calls.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly. It declares no fields, so each
    /// override depends only on the Device passed in and the constant strings written in it.
    /// </summary>
    class PluginVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Unlike the fixed-name overrides below, the attribute name comes from the caller. The ID
        /// is read from the device object. Nothing here checks attribute, so a null or empty name
        /// is stored as given.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCustomAttributeVariable(Device device, string deviceId, string attribute) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = attribute };

        /// <summary>
        /// This is a plain pass-through: the bare PluginVariable comes back with no mapping layer,
        /// so the caller works directly with the attribute named here.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAirQualityVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "AirQuality" };
        /// <summary>
        /// Bass, Treble, SoundMode and VolumeDecibel all follow the same pass-through pattern, and
        /// each differs only in the constant attribute name.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateBassVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Bass" };
        protected override AlveMex.Data.BaseDeviceVariable CreateTrebleVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Treble" };
        protected override AlveMex.Data.BaseDeviceVariable CreateSoundModeVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SoundMode" };
        /// <summary>
        /// VolumeDecibel is its own attribute, separate from Volume further down. The two are
        /// created independently, and neither is derived from the other here.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeDecibelVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "VolumeDecibel" };
        /// <summary>
        /// The dotted names in this group are stored as one string each. Nothing in this class
        /// splits them at the dot, so the whole text, for example AudioTrackData.Title, is the
        /// attribute name the variable carries.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "AudioTrackData.Title" };
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "AudioTrackData.AlbumArtUri" };
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "AudioTrackData.Album" };
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "AudioTrackData.Artist" };
        /// <summary>
        /// Duration is a pass-through like the other track fields. Unlike CompletionTime, nothing
        /// in this class wraps it in a derived variable.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "AudioTrackData.Duration" };
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "AudioTrackData.Source" };

        /// <summary>
        /// The TvChannel group uses the same dotted single-string naming as the AudioTrackData
        /// group, with Name, Number and ProgramTitle kept as three separate variables.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateTvChannelNameVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "TvChannel.Name" };
        protected override AlveMex.Data.BaseDeviceVariable CreateTvChannelNumberVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "TvChannel.Number" };
        protected override AlveMex.Data.BaseDeviceVariable CreateTvChannelProgramTitleVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "TvChannel.ProgramTitle" };

        /// <summary>
        /// PlaybackTime is not remapped, unlike PlaybackRepeatMode, PlaybackShuffle and
        /// PlaybackStatus, which all wrap their attribute in a RemappedVariable.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackTimeVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "PlaybackTime" };
        /// <summary>
        /// The declared return type is BaseDeviceVariable, but the object returned is a
        /// RemappedVariable around the plugin attribute. Callers of this override see only the base
        /// type.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "PlaybackRepeatMode" });
            // Every pair here has the same text on both sides, so the names keep their spelling. A
            // new repeat mode has to be added as another pair for this wrapper to list it.
            remappedVariable.AddMapping("All", "All");
            remappedVariable.AddMapping("Off", "Off");
            remappedVariable.AddMapping("One", "One");
            return remappedVariable;
        }
        /// <summary>
        /// Like the repeat-mode override, this one is declared as returning BaseDeviceVariable
        /// while it builds a RemappedVariable. It lists exactly two states, Disabled and Enabled.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "PlaybackShuffle" });
            remappedVariable.AddMapping("Disabled", "Disabled");
            remappedVariable.AddMapping("Enabled", "Enabled");
            return remappedVariable;
        }
        /// <summary>
        /// From here on, several overrides declare RemappedVariable as their return type. Changing
        /// the object built inside them to a plain PluginVariable would no longer match that
        /// signature.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Presence" });
            remappedVariable.AddMapping("NotPresent", "NotPresent");
            remappedVariable.AddMapping("Present", "Present");
            return remappedVariable;
        }
        /// <summary>
        /// This lists four fan speeds, Off, Low, Medium and High. It is kept separate from
        /// ThermostatFanMode below, which has its own eight-entry list containing three of the same
        /// names.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateFanSpeedVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "FanSpeed" });
            remappedVariable.AddMapping("Off", "Off");
            remappedVariable.AddMapping("Low", "Low");
            remappedVariable.AddMapping("Medium", "Medium");
            remappedVariable.AddMapping("High", "High");
            return remappedVariable;
        }
        /// <summary>
        /// This lists four home modes. LocationMode below carries a similar idea but is a plain
        /// pass-through with no mapping list.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateHomeModeVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "HomeMode" });
            remappedVariable.AddMapping("Home", "Home");
            remappedVariable.AddMapping("Away", "Away");
            remappedVariable.AddMapping("Night", "Night");
            remappedVariable.AddMapping("Vacation", "Vacation");
            return remappedVariable;
        }
        /// <summary>
        /// The current location mode is read as is. The set of allowed modes comes from the
        /// separate SupportedLocationModes attribute rather than from a mapping here.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLocationModeVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "LocationMode" };
        /// <summary>
        /// Unlike SupportedMachineStates and SupportedSecuritySystemStates further down, this
        /// supported list is read from a device attribute and is not fixed in code.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedLocationModesVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SupportedLocationModes" };
        /// <summary>
        /// Lqi and Rssi are both plain numeric-style pass-throughs. Each is created only from the
        /// device ID and its name.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLqiVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Lqi" };
        protected override AlveMex.Data.BaseDeviceVariable CreateRssiVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Rssi" };
        /// <summary>
        /// This uses the same three states as CarbonMonoxide's neighbour Smoke, but each method
        /// builds its own wrapper. Editing one list leaves the other unchanged.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateCarbonMonoxideVariable(Device device)
        {
            // This is the state-style carbon monoxide attribute. The numeric CarbonMonoxideLevel
            // further down is a separate pass-through variable.
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "CarbonMonoxide" });
            remappedVariable.AddMapping("Clear", "Clear");
            remappedVariable.AddMapping("Detected", "Detected");
            remappedVariable.AddMapping("Tested", "Tested");
            return remappedVariable;
        }
        protected override AlveMex.Data.RemappedVariable CreateSmokeVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Smoke" });
            remappedVariable.AddMapping("Clear", "Clear");
            remappedVariable.AddMapping("Detected", "Detected");
            remappedVariable.AddMapping("Tested", "Tested");
            return remappedVariable;
        }
        /// <summary>
        /// Energy and Power are separate pass-through attributes, and no conversion between them is
        /// done here.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateEnergyVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Energy" };
        /// <summary>
        /// Water lists two states, Dry and Wet, each mapped to itself.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateWaterVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Water" });
            remappedVariable.AddMapping("Dry", "Dry");
            remappedVariable.AddMapping("Wet", "Wet");
            return remappedVariable;
        }
        /// <summary>
        /// Acceleration has the same Active and Inactive pair as Motion below. The lists are
        /// duplicated rather than shared, so they have to be kept in step by hand if both should
        /// change.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateAccelerationVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Acceleration" });
            remappedVariable.AddMapping("Active", "Active");
            remappedVariable.AddMapping("Inactive", "Inactive");
            return remappedVariable;
        }
        /// <summary>
        /// This lists four alarm states. Both, Siren and Strobe are distinct entries, and Off is
        /// the only idle state.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateAlarmVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Alarm" });
            remappedVariable.AddMapping("Both", "Both");
            remappedVariable.AddMapping("Off", "Off");
            remappedVariable.AddMapping("Siren", "Siren");
            remappedVariable.AddMapping("Strobe", "Strobe");
            return remappedVariable;
        }
        /// <summary>
        /// Battery is a pass-through. PowerSource below is the remapped attribute that can report
        /// Battery as a state name.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Battery" };
        protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "ColorTemperature" };
        /// <summary>
        /// ColorTemperature and Color are separate attributes, and neither is remapped.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Color" };
        /// <summary>
        /// Contact and Valve below use identical Open and Closed lists, built separately in each
        /// method.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Contact" });
            remappedVariable.AddMapping("Open", "Open");
            remappedVariable.AddMapping("Closed", "Closed");
            return remappedVariable;
        }
        protected override AlveMex.Data.RemappedVariable CreateValveVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Valve" });
            remappedVariable.AddMapping("Open", "Open");
            remappedVariable.AddMapping("Closed", "Closed");
            return remappedVariable;
        }
        /// <summary>
        /// CoolingSetpoint and HeatingSetpoint are independent pass-throughs, and nothing here
        /// relates their values to each other.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "CoolingSetpoint" };
        /// <summary>
        /// This lists five door states, including the moving states Closing and Opening and an
        /// explicit Unknown entry.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateDoorVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Door" });
            remappedVariable.AddMapping("Closed", "Closed");
            remappedVariable.AddMapping("Closing", "Closing");
            remappedVariable.AddMapping("Open", "Open");
            remappedVariable.AddMapping("Opening", "Opening");
            remappedVariable.AddMapping("Unknown", "Unknown");
            return remappedVariable;
        }
        protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "HeatingSetpoint" };
        /// <summary>
        /// Humidity, Illuminance and Level are plain pass-throughs like the other numeric readings.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Humidity" };
        protected override AlveMex.Data.BaseDeviceVariable CreateIlluminanceVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Illuminance" };
        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Level" };
        /// <summary>
        /// This lists two lock states, Locked and Unlocked, each mapped to itself.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Lock" });
            remappedVariable.AddMapping("Locked", "Locked");
            remappedVariable.AddMapping("Unlocked", "Unlocked");
            return remappedVariable;
        }
        /// <summary>
        /// Motion has the same Active and Inactive pair as Acceleration. Each is built on its own,
        /// so changing one does not change the other.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Motion" });
            remappedVariable.AddMapping("Active", "Active");
            remappedVariable.AddMapping("Inactive", "Inactive");
            return remappedVariable;
        }
        /// <summary>
        /// Power is a plain reading, unlike PowerSource right after it, which carries a three-state
        /// mapping.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePowerVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Power" };
        /// <summary>
        /// The three sources are Battery, DC and Mains. Any other source name is not among the
        /// listed pairs.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreatePowerSourceVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "PowerSource" });
            remappedVariable.AddMapping("Battery", "Battery");
            remappedVariable.AddMapping("DC", "DC");
            remappedVariable.AddMapping("Mains", "Mains");
            return remappedVariable;
        }
        /// <summary>
        /// Sound is the two-state detection attribute. SoundLevel further down is a separate
        /// pass-through reading.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSoundVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Sound" });
            remappedVariable.AddMapping("Detected", "Detected");
            remappedVariable.AddMapping("NotDetected", "NotDetected");
            return remappedVariable;
        }
        /// <summary>
        /// Switch lists Off and On. ThermostatFanMode also contains an On entry, but the two lists
        /// are independent.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Switch" });
            remappedVariable.AddMapping("Off", "Off");
            remappedVariable.AddMapping("On", "On");
            return remappedVariable;
        }
        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Temperature" };
        /// <summary>
        /// This lists eight fan modes. Low, Medium and High repeat FanSpeed's names, but this is a
        /// separate mapping on a separate attribute.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "ThermostatFanMode" });
            remappedVariable.AddMapping("Auto", "Auto");
            remappedVariable.AddMapping("On", "On");
            remappedVariable.AddMapping("Circulate", "Circulate");
            remappedVariable.AddMapping("FollowSchedule", "FollowSchedule");
            remappedVariable.AddMapping("Low", "Low");
            remappedVariable.AddMapping("Medium", "Medium");
            remappedVariable.AddMapping("High", "High");
            remappedVariable.AddMapping("Max", "Max");
            return remappedVariable;
        }
        /// <summary>
        /// The supported fan modes come from the device attribute. They are not checked against the
        /// eight states mapped in ThermostatFanMode.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SupportedThermostatFanModes" };
        /// <summary>
        /// This lists nine thermostat modes. Off is one state among them and not a separate
        /// variable.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "ThermostatMode" });
            remappedVariable.AddMapping("Auto", "Auto");
            remappedVariable.AddMapping("Cool", "Cool");
            remappedVariable.AddMapping("Eco", "Eco");
            remappedVariable.AddMapping("EmergencyHeat", "EmergencyHeat");
            remappedVariable.AddMapping("FanOnly", "FanOnly");
            remappedVariable.AddMapping("Heat", "Heat");
            remappedVariable.AddMapping("RushHour", "RushHour");
            remappedVariable.AddMapping("Off", "Off");
            remappedVariable.AddMapping("Dry", "Dry");
            return remappedVariable;
        }
        /// <summary>
        /// As with the fan modes, the supported thermostat modes are read from the plugin rather
        /// than derived from the mapping list above.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatModesVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SupportedThermostatModes" };
        /// <summary>
        /// This lists seven shade states. Stop and Pause are entries alongside the position states,
        /// and PartiallyOpen covers positions that are neither Open nor Closed.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "WindowShade" });
            remappedVariable.AddMapping("Closed", "Closed");
            remappedVariable.AddMapping("Closing", "Closing");
            remappedVariable.AddMapping("Open", "Open");
            remappedVariable.AddMapping("Opening", "Opening");
            remappedVariable.AddMapping("PartiallyOpen", "PartiallyOpen");
            remappedVariable.AddMapping("Stop", "Stop");
            remappedVariable.AddMapping("Pause", "Pause");
            return remappedVariable;
        }

        /// <summary>
        /// This is declared as returning BaseDeviceVariable while building a RemappedVariable with
        /// three states, Pause, Play and Stop. MachineState's fallback list uses Pause and Stop
        /// too, but in a separate wrapper.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "PlaybackStatus" });
            remappedVariable.AddMapping("Pause", "Pause");
            remappedVariable.AddMapping("Play", "Play");
            remappedVariable.AddMapping("Stop", "Stop");
            return remappedVariable;
        }
        /// <summary>
        /// MediaCommand and SupportedMediaCommands are both plain pass-throughs, so the command
        /// list comes from the device attribute.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "MediaCommand" };
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SupportedMediaCommands" };
        /// <summary>
        /// Volume is separate from VolumeDecibel above. Each has its own attribute name.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Volume" };
        /// <summary>
        /// This lists two mute states, Muted and Unmuted, each mapped to itself.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Mute" });
            remappedVariable.AddMapping("Muted", "Muted");
            remappedVariable.AddMapping("Unmuted", "Unmuted");
            return remappedVariable;
        }
        /// <summary>
        /// The current input source and the list of supported sources are two separate pass-through
        /// attributes.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateInputSourceVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "InputSource" };
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedInputSourcesVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SupportedInputSources" };
        /// <summary>
        /// CarbonDioxide is a plain reading. It has no state-style counterpart here, unlike carbon
        /// monoxide.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCarbonDioxideVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "CarbonDioxide" };
        /// <summary>
        /// This is the numeric companion to the remapped CarbonMonoxide attribute, and the two are
        /// created independently.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCarbonMonoxideLevelVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "CarbonMonoxideLevel" };
        /// <summary>
        /// The readings from PrecipitationLevel through SoundLevel are all plain pass-throughs,
        /// each named by one constant string.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePrecipitationLevelVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "PrecipitationLevel" };
        protected override AlveMex.Data.BaseDeviceVariable CreatePrecipitationRateVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "PrecipitationRate" };
        protected override AlveMex.Data.BaseDeviceVariable CreatePressureVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Pressure" };
        protected override AlveMex.Data.BaseDeviceVariable CreateMaximumTemperatureVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "MaximumTemperature" };
        protected override AlveMex.Data.BaseDeviceVariable CreateMinimumTemperatureVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "MinimumTemperature" };
        protected override AlveMex.Data.BaseDeviceVariable CreateSoundLevelVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SoundLevel" };
        /// <summary>
        /// Scene and SupportedScenes follow the same current-value and supported-list pass-through
        /// pairing as input sources.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Scene" };
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedScenesVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SupportedScenes" };
        /// <summary>
        /// This lists four operating states. FanOnly also appears in ThermostatMode, but the lists
        /// are independent.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "ThermostatOperatingState" });
            remappedVariable.AddMapping("Cooling", "Cooling");
            remappedVariable.AddMapping("Heating", "Heating");
            remappedVariable.AddMapping("Idle", "Idle");
            remappedVariable.AddMapping("FanOnly", "FanOnly");
            return remappedVariable;
        }
        /// <summary>
        /// The four hold attributes are separate pass-throughs. The end time is not converted or
        /// wrapped here, unlike CompletionTime.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldStateVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "ThermostatHoldState" };
        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldEndTimeVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "ThermostatHoldEndTime" };
        protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldActivityVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "ThermostatHoldActivity" };
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatHoldActivitiesVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SupportedThermostatHoldActivities" };
        /// <summary>
        /// UltravioletIndex, Current and Voltage are plain pass-throughs.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateUltravioletIndexVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "UltravioletIndex" };
        protected override AlveMex.Data.BaseDeviceVariable CreateCurrentVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Current" };
        protected override AlveMex.Data.BaseDeviceVariable CreateVoltageVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Voltage" };
        /// <summary>
        /// Wind, WindDirection and WindGust are three separate attributes, with no combining done
        /// in this class.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateWindVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Wind" };
        protected override AlveMex.Data.BaseDeviceVariable CreateWindDirectionVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "WindDirection" };
        protected override AlveMex.Data.BaseDeviceVariable CreateWindGustVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "WindGust" };
        /// <summary>
        /// Stream is a pass-through like the other plain attributes.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateStreamVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "Stream" };

        /// <summary>
        /// This lists ten dishwasher job states, spelled as written here, such as Finish and
        /// PreDrain. A state name valid for another appliance list is not listed here unless added.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateDishwasherJobStateVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "DishwasherJobState" });
            remappedVariable.AddMapping("Airwash", "Airwash");
            remappedVariable.AddMapping("Cooling", "Cooling");
            remappedVariable.AddMapping("Drying", "Drying");
            remappedVariable.AddMapping("Finish", "Finish");
            remappedVariable.AddMapping("PreDrain", "PreDrain");
            remappedVariable.AddMapping("Prewash", "Prewash");
            remappedVariable.AddMapping("Rinse", "Rinse");
            remappedVariable.AddMapping("Spin", "Spin");
            remappedVariable.AddMapping("Wash", "Wash");
            remappedVariable.AddMapping("WrinklePrevent", "WrinklePrevent");
            return remappedVariable;
        }
        /// <summary>
        /// This lists seven dryer states. It uses Finished where the dishwasher and washer lists
        /// use Finish, so a value spelled one way is not among the other list's pairs.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateDryerJobStateVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "DryerJobState" });
            remappedVariable.AddMapping("Cooling", "Cooling");
            remappedVariable.AddMapping("DelayWash", "DelayWash");
            remappedVariable.AddMapping("Drying", "Drying");
            remappedVariable.AddMapping("Finished", "Finished");
            remappedVariable.AddMapping("None", "None");
            remappedVariable.AddMapping("WeightSensing", "WeightSensing");
            remappedVariable.AddMapping("WrinklePrevent", "WrinklePrevent");
            return remappedVariable;
        }
        /// <summary>
        /// This lists seven oven job states. Its Ready entry is separate from the Ready entry in
        /// MachineState's oven branch.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateOvenJobStateVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "OvenJobState" });
            remappedVariable.AddMapping("Cleaning", "Cleaning");
            remappedVariable.AddMapping("Cooking", "Cooking");
            remappedVariable.AddMapping("Cooling", "Cooling");
            remappedVariable.AddMapping("Draining", "Draining");
            remappedVariable.AddMapping("Preheat", "Preheat");
            remappedVariable.AddMapping("Ready", "Ready");
            remappedVariable.AddMapping("Rinsing", "Rinsing");
            return remappedVariable;
        }
        /// <summary>
        /// This lists twelve washer job states, the longest list in this class. It overlaps the
        /// dishwasher and dryer lists in places, but each list is built on its own.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateWasherJobStateVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "WasherJobState" });
            remappedVariable.AddMapping("Airwash", "Airwash");
            remappedVariable.AddMapping("Cooling", "Cooling");
            remappedVariable.AddMapping("DelayWash", "DelayWash");
            remappedVariable.AddMapping("Drying", "Drying");
            remappedVariable.AddMapping("Finish", "Finish");
            remappedVariable.AddMapping("None", "None");
            remappedVariable.AddMapping("Prewash", "Prewash");
            remappedVariable.AddMapping("Rinse", "Rinse");
            remappedVariable.AddMapping("Spin", "Spin");
            remappedVariable.AddMapping("Wash", "Wash");
            remappedVariable.AddMapping("WeightSensing", "WeightSensing");
            remappedVariable.AddMapping("WrinklePrevent", "WrinklePrevent");
            return remappedVariable;
        }

        /// <summary>
        /// The mapping set depends on the device's declared capabilities, checked once when the
        /// variable is built. If the capabilities change later, a new variable has to be created to
        /// pick up the other set.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateMachineStateVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "MachineState" });
            // For example, a device whose Capabilities contain OvenOperatingState gets Ready,
            // Running and Paused. Any device without that exact entry gets Pause, Run and Stop.
            if (device.Capabilities.Contains("OvenOperatingState"))
            {
                remappedVariable.AddMapping("Ready", "Ready");
                remappedVariable.AddMapping("Running", "Running");
                remappedVariable.AddMapping("Paused", "Paused");
            }
            else
            {
                // The fallback names differ in form from the oven names (Pause against Paused, Run
                // against Running), so a value from one set is not among the other set's pairs.
                remappedVariable.AddMapping("Pause", "Pause");
                remappedVariable.AddMapping("Run", "Run");
                remappedVariable.AddMapping("Stop", "Stop");
            }
            return remappedVariable;
        }
        /// <summary>
        /// This repeats the same capability check as CreateMachineStateVariable so that the
        /// supported list matches the mapping chosen there. If either method changes, the other has
        /// to be changed to match.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMachineStatesVariable(Device device)
        {
            if (device.Capabilities.Contains("OvenOperatingState"))
            {
                // This is a LocalVariable with a fixed DefaultArray and no DeviceID, so the
                // supported states come from this code and not from the device.
                return new AlveMex.Data.LocalVariable { DefaultArray = new[] { "Ready", "Running", "Paused" } };
            }
            // This is reached for every device without the oven capability, and it returns the
            // same three names as the fallback mapping in CreateMachineStateVariable.
            return new AlveMex.Data.LocalVariable { DefaultArray = new[] { "Pause", "Run", "Stop" } };
        }

        /// <summary>
        /// This is a plain pass-through, but CreateRemainingTimeVariable also calls it to get its
        /// inner variable.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateCompletionTimeVariable(Device device) =>
            new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "CompletionTime" };

        /// <summary>
        /// This wraps the variable returned by CreateCompletionTimeVariable, so it goes through
        /// that override each time. Each remaining-time variable gets its own completion-time
        /// PluginVariable rather than sharing one with other callers.
        /// </summary>
        protected override AlveMex.Data.RemainingTimeVariable CreateRemainingTimeVariable(Device device) =>
            new AlveMex.Data.RemainingTimeVariable(CreateCompletionTimeVariable(device));

        /// <summary>
        /// This lists six security states. AllDisarmed and Disarmed are distinct entries, as are
        /// ArmedHome and ArmedStay.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSecuritySystemStatusVariable(Device device)
        {
            var remappedVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.PluginVariable { DeviceID = device.Id, Attribute = "SecuritySystemStatus" });
            remappedVariable.AddMapping("AllDisarmed", "AllDisarmed");
            remappedVariable.AddMapping("ArmedAway", "ArmedAway");
            remappedVariable.AddMapping("ArmedHome", "ArmedHome");
            remappedVariable.AddMapping("ArmedNight", "ArmedNight");
            remappedVariable.AddMapping("ArmedStay", "ArmedStay");
            remappedVariable.AddMapping("Disarmed", "Disarmed");
            return remappedVariable;
        }
        /// <summary>
        /// This is a fixed three-name LocalVariable with no device ID. It holds ArmedAway,
        /// ArmedStay and Disarmed, which are three of the six states mapped in
        /// CreateSecuritySystemStatusVariable.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSecuritySystemStatesVariable(Device device) =>
            new AlveMex.Data.LocalVariable { DefaultArray = new[] { "ArmedAway", "ArmedStay", "Disarmed" } };
    }
}
