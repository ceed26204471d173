using AlveMex.Data;

namespace AlveMex.Communication
{
/// <summary>
/// Maps each device capability to the entity attribute it is read from. Where the raw values differ
/// from the app's values, it wraps the attribute in a remapping; where the range differs, it wraps
/// it in a scaling. A method that returns null means the capability has no variable for that
/// entity's domain.
/// </summary>
internal sealed class HomeAssistantVariableGenerator : BaseVariableGenerator
{
    public HomeAssistantVariableGenerator()
    {
    }

    /// <summary>
    /// Returns the text before the first '.' of the device id, for example "climate" from
    /// "climate.living_room". Returns null for a null device, a null or empty id, an id with no
    /// '.', or an id that starts with '.'. Callers compare the result with domain names, so null
    /// never matches any of them.
    /// </summary>
    private string GetDomain(Device device)
    {
        string id = device?.Id;
        if (!string.IsNullOrEmpty(id))
        {
            int index = id.IndexOf(".");
            if (index > 0)
            {
                return id.Substring(0, index);
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a variable that reads one attribute of one entity, with no remote device.
    /// </summary>
    private AlveMex.Data.HomeAssistantVariable CreateVariable(string entityId, string attribute)
    {
        return new AlveMex.Data.HomeAssistantVariable()
        {
            EntityId = entityId,
            Attribute = attribute
        };
    }

    /// <summary>
    /// Same as the two-argument overload, but also records the remote device part split from a
    /// remote entity id.
    /// </summary>
    private AlveMex.Data.HomeAssistantVariable CreateVariable(string entityId, string remoteDevice, string attribute)
    {
        return new AlveMex.Data.HomeAssistantVariable()
        {
            EntityId = entityId,
            RemoteDevice = remoteDevice,
            Attribute = attribute
        };
    }

    /// <summary>
    /// Uses the given attribute as is; the variable name plays no part here.
    /// </summary>
    protected override AlveMex.Data.BaseDeviceVariable CreateCustomAttributeVariable(Device device, string variableName, string attribute)
    {
        return CreateVariable(device.Id, attribute);
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAirQualityVariable(Device device)
    {
        return CreateVariable(device.Id, "air_quality_index");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateCarbonDioxideVariable(Device device)
    {
        return CreateVariable(device.Id, "carbon_dioxide");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateCarbonMonoxideLevelVariable(Device device)
    {
        return CreateVariable(device.Id, "carbon_monoxide");
    }

    /// <summary>
    /// The alarm panel's raw state strings are mapped one to one onto the app's security states. A
    /// raw value missing from this list has no mapping.
    /// </summary>
    protected override AlveMex.Data.RemappedVariable CreateSecuritySystemStatusVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("disarmed", "Disarmed");
        remappedVariable.AddMapping("armed_home", "ArmedHome");
        remappedVariable.AddMapping("armed_away", "ArmedAway");
        remappedVariable.AddMapping("armed_night", "ArmedNight");
        remappedVariable.AddMapping("armed_custom_bypass", "ArmedCustomBypass");
        remappedVariable.AddMapping("pending", "Pending");
        remappedVariable.AddMapping("arming", "Arming");
        remappedVariable.AddMapping("disarming", "Disarming");
        remappedVariable.AddMapping("triggered", "Triggered");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSecuritySystemStatesVariable(Device device)
    {
        return CreateVariable(device.Id, "supported_security_states");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateLastChangedVariable(Device device, string name)
    {
        return CreateVariable(device.Id, "last_changed");
    }

    protected override AlveMex.Data.RemappedVariable CreateTemperatureAlarmVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "temperature_alarm"));
        remappedVariable.AddMapping("off", "Cleared");
        remappedVariable.AddMapping("cold", "Freeze");
        remappedVariable.AddMapping("heat", "Heat");

        return remappedVariable;
    }

    /// <summary>
    /// Binary sensors report only on and off, so each of these methods gives that pair its own
    /// meaning on the same state attribute.
    /// </summary>
    protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "Closed");
        remappedVariable.AddMapping("on", "Open");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateCarbonMonoxideVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "Clear");
        remappedVariable.AddMapping("on", "Detected");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateWaterVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "Dry");
        remappedVariable.AddMapping("on", "Wet");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "Inactive");
        remappedVariable.AddMapping("on", "Active");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateAccelerationVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "Inactive");
        remappedVariable.AddMapping("on", "Active");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateOccupancyVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "Unoccupied");
        remappedVariable.AddMapping("on", "Occupied");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "NotPresent");
        remappedVariable.AddMapping("on", "Present");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateSmokeVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "Clear");
        remappedVariable.AddMapping("on", "Detected");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateSoundVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "NotDetected");
        remappedVariable.AddMapping("on", "Detected");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateBinaryVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "Off");
        remappedVariable.AddMapping("on", "On");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateStreamVariable(Device device)
    {
        return CreateVariable(device.Id, "video_stream");
    }

    /// <summary>
    /// Fan modes are mapped one to one; none of them shares an app value.
    /// </summary>
    protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "fan_mode"));
        remappedVariable.AddMapping("on", "On");
        remappedVariable.AddMapping("off", "Off");
        remappedVariable.AddMapping("auto", "Auto");
        remappedVariable.AddMapping("low", "Low");
        remappedVariable.AddMapping("medium", "Medium");
        remappedVariable.AddMapping("high", "High");
        remappedVariable.AddMapping("middle", "Middle");
        remappedVariable.AddMapping("focus", "Focus");
        remappedVariable.AddMapping("diffuse", "Diffuse");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device)
    {
        return CreateVariable(device.Id, "fan_modes");
    }

    /// <summary>
    /// Climate and water_heater entities report different mode sets through the same state. Any
    /// other domain has no mode variable and gets null.
    /// </summary>
    protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        string domain = GetDomain(device);
        if (domain != "climate")
        {
            if (domain != "water_heater")
            {
                return null;
            }

            remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
            remappedVariable.AddMapping("eco", "Eco");
            remappedVariable.AddMapping("electric", "Electric");
            remappedVariable.AddMapping("gas", "Gas");
            remappedVariable.AddMapping("heat_pump", "HeatPump");
            remappedVariable.AddMapping("high_demand", "HighDemand");
            remappedVariable.AddMapping("off", "Off");
            remappedVariable.AddMapping("on", "On");
            remappedVariable.AddMapping("performance", "Performance");

            return remappedVariable;
        }

        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("off", "Off");
        remappedVariable.AddMapping("heat", "Heat");
        remappedVariable.AddMapping("cool", "Cool");
        // Both heat_cool and auto map to Auto. Only heat_cool passes true, which sets it apart
        // from the plain auto entry below that yields the same value.
        remappedVariable.AddMapping("heat_cool", "Auto", true);
        remappedVariable.AddMapping("auto", "Auto");
        remappedVariable.AddMapping("dry", "Dry");
        remappedVariable.AddMapping("fan_only", "FanOnly");

        return remappedVariable;
    }

    /// <summary>
    /// The list of supported modes lives in operation_list for water heaters and in hvac_modes for
    /// climate. Other domains return null.
    /// </summary>
    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatModesVariable(Device device)
    {
        string domain = GetDomain(device);
        if (domain != "climate")
        {
            if (domain != "water_heater")
            {
                return null;
            }

            return CreateVariable(device.Id, "operation_list");
        }

        return CreateVariable(device.Id, "hvac_modes");
    }

    /// <summary>
    /// The running action is read from hvac_action, not from state, which holds the selected mode.
    /// </summary>
    protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "hvac_action"));
        remappedVariable.AddMapping("off", "Off");
        remappedVariable.AddMapping("heating", "Heating");
        remappedVariable.AddMapping("cooling", "Cooling");
        remappedVariable.AddMapping("drying", "Drying");
        remappedVariable.AddMapping("idle", "Idle");
        remappedVariable.AddMapping("fan", "FanOnly");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
    {
        return CreateVariable(device.Id, "target_temp_cooling");
    }

    /// <summary>
    /// Water heaters expose their setpoint as temperature, and climate entities as
    /// target_temp_heating. Other domains return null.
    /// </summary>
    protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
    {
        string domain = GetDomain(device);
        if (domain != "climate")
        {
            if (domain != "water_heater")
            {
                return null;
            }

            return CreateVariable(device.Id, "temperature");
        }

        return CreateVariable(device.Id, "target_temp_heating");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldActivityVariable(Device device)
    {
        return CreateVariable(device.Id, "preset_mode");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatHoldActivitiesVariable(Device device)
    {
        return CreateVariable(device.Id, "preset_modes");
    }

    /// <summary>
    /// A door and a window shade share these states; the shade also has Stop.
    /// </summary>
    protected override AlveMex.Data.RemappedVariable CreateDoorVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("closed", "Closed");
        remappedVariable.AddMapping("closing", "Closing");
        remappedVariable.AddMapping("open", "Open");
        remappedVariable.AddMapping("opening", "Opening");
        remappedVariable.AddMapping("pause", "Pause");

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("closed", "Closed");
        remappedVariable.AddMapping("closing", "Closing");
        remappedVariable.AddMapping("open", "Open");
        remappedVariable.AddMapping("opening", "Opening");
        remappedVariable.AddMapping("stop", "Stop");
        remappedVariable.AddMapping("pause", "Pause");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateLocationVariable(Device device)
    {
        return CreateVariable(device.Id, "location");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAccuracyVariable(Device device)
    {
        return CreateVariable(device.Id, "gps_accuracy");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAltitudeAccuracyVariable(Device device)
    {
        return CreateVariable(device.Id, "vertical_accuracy");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateLastUpdateTimeVariable(Device device)
    {
        return CreateVariable(device.Id, "last_updated");
    }


    protected override AlveMex.Data.BaseDeviceVariable CreateLatitudeVariable(Device device)
    {
        return CreateVariable(device.Id, "latitude");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateLongitudeVariable(Device device)
    {
        return CreateVariable(device.Id, "longitude");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSpeedVariable(Device device)
    {
        return CreateVariable(device.Id, "speed");
    }

    /// <summary>
    /// Reads the same speed attribute as CreateSpeedVariable, but turns named speed levels into the app's
    /// values.
    /// </summary>
    protected override AlveMex.Data.RemappedVariable CreateFanSpeedVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "speed"));
        remappedVariable.AddMapping("off", "Off");
        remappedVariable.AddMapping("low", "Low");
        remappedVariable.AddMapping("medium", "Medium");
        remappedVariable.AddMapping("high", "High");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateValueVariable(Device device)
    {
        return CreateVariable(device.Id, "state");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
    {
        string domain = GetDomain(device);
        if (domain == "cover")
        {
            return CreateVariable(device.Id, "current_position");
        }

        if (domain == "fan")
        {
            return CreateVariable(device.Id, "percentage");
        }

        if (domain != "light")
        {
            return null;
        }

        // Brightness arrives as 0 to 255 and is shown as 0 to 100 with no decimals. For example,
        // 255 becomes 100, 128 becomes about 50 and 0 stays 0. Changing either range changes every
        // light level read and sent.
        return new AlveMex.Data.ScaledVariable(CreateVariable(device.Id, "brightness"))
        {
            InputLow = 0,
            InputHigh = 255,
            InputDecimalPlaces = 0,
            OutputLow = 0,
            OutputHigh = 100,
            OutputDecimalPlaces = 0
        };
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device)
    {
        return CreateVariable(device.Id, "color_temp_k");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device)
    {
        return CreateVariable(device.Id, "hex_color");
    }

    /// <summary>
    /// Open is a third lock state next to locked and unlocked.
    /// </summary>
    protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("locked", "Locked");
        remappedVariable.AddMapping("unlocked", "Unlocked");
        remappedVariable.AddMapping("open", "Open");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateInputSourceVariable(Device device)
    {
        return CreateVariable(device.Id, "source");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedInputSourcesVariable(Device device)
    {
        return CreateVariable(device.Id, "source_list");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateGroupCommandVariable(Device device)
    {
        return CreateVariable(device.Id, "group_command");
    }

    /// <summary>
    /// The muted flag is read as the text "true" or "false", so other spellings have no mapping.
    /// </summary>
    protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "is_volume_muted"));
        remappedVariable.AddMapping("true", "Muted");
        remappedVariable.AddMapping("false", "Unmuted");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
    {
        // Volume arrives as a fraction from 0 to 1, kept to three decimals, and is shown as a
        // whole number from 0 to 100. For example, 0.5 becomes 50 and 0.25 becomes 25.
        return new AlveMex.Data.ScaledVariable(CreateVariable(device.Id, "volume_level"))
        {
            InputLow = 0,
            InputHigh = 1,
            InputDecimalPlaces = 3,
            OutputLow = 0,
            OutputHigh = 100,
            OutputDecimalPlaces = 0
        };
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
    {
        return CreateVariable(device.Id, "media_album_name");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
    {
        return CreateVariable(device.Id, "entity_picture");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
    {
        return CreateVariable(device.Id, "media_artist");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device)
    {
        return CreateVariable(device.Id, "media_duration_time");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackTimeVariable(Device device)
    {
        return CreateVariable(device.Id, "media_position_time");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
    {
        return CreateVariable(device.Id, "media_source_hr");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataStationVariable(Device device)
    {
        return CreateVariable(device.Id, "media_station");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
    {
        return CreateVariable(device.Id, "media_title");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateTvChannelNameVariable(Device device)
    {
        return CreateVariable(device.Id, "tvChannelName");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateTvChannelNumberVariable(Device device)
    {
        return CreateVariable(device.Id, "tvChannel");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateTvChannelProgramTitleVariable(Device device)
    {
        return CreateVariable(device.Id, "media_title");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSoundModeVariable(Device device)
    {
        return CreateVariable(device.Id, "sound_mode");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSoundModesVariable(Device device)
    {
        return CreateVariable(device.Id, "sound_mode_list");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("paused", "Pause");
        remappedVariable.AddMapping("playing", "Play");
        remappedVariable.AddMapping("stopped", "Stop");
        // Idle, off and on all show as Stop alongside stopped. These three pass true, while
        // stopped, the entry that maps to Stop directly, does not.
        remappedVariable.AddMapping("idle", "Stop", true);
        remappedVariable.AddMapping("off", "Stop", true);
        remappedVariable.AddMapping("on", "Stop", true);

        return remappedVariable;
    }

    /// <summary>
    /// Repeat modes are mapped one to one.
    /// </summary>
    protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "repeat"));
        remappedVariable.AddMapping("all", "All");
        remappedVariable.AddMapping("off", "Off");
        remappedVariable.AddMapping("one", "One");

        return remappedVariable;
    }

    /// <summary>
    /// As with mute, the shuffle flag is matched by the text "true" or "false".
    /// </summary>
    protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "shuffle"));
        remappedVariable.AddMapping("false", "Disabled");
        remappedVariable.AddMapping("true", "Enabled");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
    {
        string remoteDevice;
        string entityId;
        // The id is read before the domain check. A null id gives a null domain, which returns
        // null below, so IndexOf is never called on null.
        string id = device.Id;
        string domain = GetDomain(device);
        // Only remote and media_player entities get a command variable. A media_player always uses
        // its full id, even if it contains '|'.
        if (domain != "remote")
        {
            if (domain == "media_player")
            {
                return CreateVariable(device.Id, "command");
            }

            return null;
        }

        // A remote id can carry a second part after '|'. For example, "remote.tv|Amp" becomes
        // entity "remote.tv" with remote device "Amp". With no '|', or with '|' as the first
        // character, the whole id is the entity and the remote device is null.
        int index = id.IndexOf('|');
        if (index > 0)
        {
            entityId = id.Substring(0, index);
            remoteDevice = id.Substring(index + 1);
        }
        else
        {
            entityId = id;
            remoteDevice = null;
        }

        return CreateVariable(entityId, remoteDevice, "command");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
    {
        return CreateVariable(device.Id, "supported_media_commands");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
    {
        return CreateVariable(device.Id, "scene");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSensorVariable(Device device)
    {
        return CreateVariable(device.Id, "state");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device)
    {
        return CreateVariable(device.Id, "battery_level");
    }

    /// <summary>
    /// Climate entities read current_humidity, sensors read state, and weather entities read
    /// humidity. Other domains return null.
    /// </summary>
    protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
    {
        string attribute;
        string domain = GetDomain(device);
        if (domain == "climate")
        {
            attribute = "current_humidity";
        }
        else if (domain == "sensor")
        {
            attribute = "state";
        }
        else
        {
            if (domain != "weather")
            {
                return null;
            }

            attribute = "humidity";
        }

        return CreateVariable(device.Id, attribute);
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateIlluminanceVariable(Device device)
    {
        return CreateVariable(device.Id, "state");
    }

    /// <summary>
    /// Climate and water_heater entities both read current_temperature, sensors read state, and
    /// weather entities read temperature. Other domains return null.
    /// </summary>
    protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
    {
        string attribute;
        string domain = GetDomain(device);
        if (domain == "climate" || domain == "water_heater")
        {
            attribute = "current_temperature";
        }
        else if (domain == "sensor")
        {
            attribute = "state";
        }
        else
        {
            if (domain != "weather")
            {
                return null;
            }

            attribute = "temperature";
        }

        return CreateVariable(device.Id, attribute);
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateEnergyVariable(Device device)
    {
        return CreateVariable(device.Id, "state");
    }

    /// <summary>
    /// Only sensor and weather entities carry a pressure, read from state and pressure
    /// respectively. Other domains return null.
    /// </summary>
    protected override AlveMex.Data.BaseDeviceVariable CreatePressureVariable(Device device)
    {
        string attribute;
        string domain = GetDomain(device);
        if (domain == "sensor")
        {
            attribute = "state";
        }
        else
        {
            if (domain != "weather")
            {
                return null;
            }

            attribute = "pressure";
        }

        return CreateVariable(device.Id, attribute);
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateCurrentVariable(Device device)
    {
        return CreateVariable(device.Id, "state");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreatePowerVariable(Device device)
    {
        return CreateVariable(device.Id, "state");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateVoltageVariable(Device device)
    {
        return CreateVariable(device.Id, "state");
    }

    protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        // A vacuum reports many states on the same state attribute, so each is folded into On or
        // Off. Returning and cleaning count as On; idle, docked, error and paused count as Off.
        // These folded entries pass true, while the plain on and off entries do not.
        if (GetDomain(device) == "vacuum")
        {
            remappedVariable.AddMapping("idle", "Off", true);
            remappedVariable.AddMapping("docked", "Off", true);
            remappedVariable.AddMapping("error", "Off", true);
            remappedVariable.AddMapping("paused", "Off", true);
            remappedVariable.AddMapping("returning", "On", true);
            remappedVariable.AddMapping("cleaning", "On", true);
            remappedVariable.AddMapping("on", "On");
            remappedVariable.AddMapping("off", "Off");
        }
        else
        {
            // Non-vacuum switches use only the two plain states. Any other raw value has no
            // mapping here.
            remappedVariable.AddMapping("off", "Off");
            remappedVariable.AddMapping("on", "On");
        }

        return remappedVariable;
    }

    protected override AlveMex.Data.RemappedVariable CreateRobotCleanerMovementVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        // Every raw vacuum state maps to its own movement value, except on, which shares Cleaning.
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        remappedVariable.AddMapping("returning", "Homing");
        remappedVariable.AddMapping("idle", "Idle");
        remappedVariable.AddMapping("docked", "Charging");
        remappedVariable.AddMapping("error", "Alarm");
        remappedVariable.AddMapping("cleaning", "Cleaning");
        remappedVariable.AddMapping("paused", "Pause");
        // On shows as Cleaning, the same as cleaning itself. Only the on entry passes true,
        // marking it as the extra source of that value.
        remappedVariable.AddMapping("on", "Cleaning", true);
        remappedVariable.AddMapping("off", "PowerOff");
        remappedVariable.AddMapping("locate", "Locate");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateRobotCleanerPowerModeVariable(Device device)
    {
        return CreateVariable(device.Id, "fan_speed");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedRobotCleanerPowerModesVariable(Device device)
    {
        return CreateVariable(device.Id, "fan_speed_list");
    }

    protected override AlveMex.Data.RemappedVariable CreateWeatherVariable(Device device)
    {
        AlveMex.Data.RemappedVariable remappedVariable;
        remappedVariable = new AlveMex.Data.RemappedVariable(CreateVariable(device.Id, "state"));
        // Several raw conditions share one app value. Lightning and lightning-rainy both become
        // Thunderstorm. Windy, windy-variant and tornado become Windy. Snowy and snowy-heavy
        // become Snow.
        remappedVariable.AddMapping("clear-night", "Clear");
        remappedVariable.AddMapping("cloudy", "Cloudy");
        remappedVariable.AddMapping("exceptional", "Exceptional");
        remappedVariable.AddMapping("fog", "Fog");
        remappedVariable.AddMapping("hail", "Hail");
        remappedVariable.AddMapping("lightning", "Thunderstorm");
        remappedVariable.AddMapping("lightning-rainy", "Thunderstorm");
        remappedVariable.AddMapping("partlycloudy", "PartlyCloudy");
        remappedVariable.AddMapping("pouring", "Showers");
        remappedVariable.AddMapping("rainy", "Rain");
        remappedVariable.AddMapping("snowy", "Snow");
        remappedVariable.AddMapping("snowy-rainy", "RainSnow");
        remappedVariable.AddMapping("sunny", "Sunny");
        remappedVariable.AddMapping("windy", "Windy");
        remappedVariable.AddMapping("windy-variant", "Windy");
        remappedVariable.AddMapping("hazy", "Haze");
        remappedVariable.AddMapping("snowy-heavy", "Snow");
        remappedVariable.AddMapping("tornado", "Windy");

        return remappedVariable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateWindVariable(Device device)
    {
        return CreateVariable(device.Id, "wind_speed");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateWindDirectionVariable(Device device)
    {
        return CreateVariable(device.Id, "wind_direction");
    }
}
}
