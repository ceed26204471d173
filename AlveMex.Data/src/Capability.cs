/*
 * Maps capability names to the attribute names a device exposes for them. Each constant is a
 * capability key, and GetAttributes turns one key into a fresh list of attribute names through a
 * single switch. Callers compare and pass plain strings, so the constant values, not the
 * identifiers, are what must match. The same file also defines AssureLinkClient, a gateway source
 * that only changes its description and logo, and AssureLinkVariable, an empty subclass of its
 * variable type.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class Capability
    {
        /// <summary>
        /// nameof makes each value equal to its identifier, e.g. AccelerationSensor is
        /// "AccelerationSensor", so renaming a constant also changes the string that GetAttributes
        /// and its callers match on.
        /// </summary>
        public const string AccelerationSensor = nameof(AccelerationSensor);
        public const string AirQualitySensor = nameof(AirQualitySensor);
        public const string Alarm = nameof(Alarm);
        public const string AudioBass = nameof(AudioBass);
        public const string AudioMute = nameof(AudioMute);
        public const string AudioSoundMode = nameof(AudioSoundMode);
        public const string AudioTrackData = nameof(AudioTrackData);
        public const string AudioTreble = nameof(AudioTreble);
        public const string AudioVolume = nameof(AudioVolume);
        public const string AudioVolumeDecibel = nameof(AudioVolumeDecibel);
        public const string Battery = nameof(Battery);
        public const string BinarySensor = nameof(BinarySensor);
        public const string Button = nameof(Button);
        public const string CarbonDioxideMeasurement = nameof(CarbonDioxideMeasurement);
        public const string CarbonMonoxideMeasurement = nameof(CarbonMonoxideMeasurement);
        public const string CarbonMonoxideDetector = nameof(CarbonMonoxideDetector);
        public const string ColorControl = nameof(ColorControl);
        public const string ColorTemperature = nameof(ColorTemperature);
        public const string Command = nameof(Command);
        public const string ContactSensor = nameof(ContactSensor);
        public const string CurrentMeasurement = nameof(CurrentMeasurement);
        public const string DoorControl = nameof(DoorControl);
        public const string EnergyMeter = nameof(EnergyMeter);
        /// <summary>
        /// The one constant whose value differs from its name: it is "Events", so
        /// GetAttributes("Events") returns ["EventBrowser"] while GetAttributes("EventBrowser")
        /// returns an empty list.
        /// </summary>
        public const string EventBrowser = "Events";
        public const string GenericSensor = nameof(GenericSensor);
        public const string Geolocation = nameof(Geolocation);
        public const string HomeMode = nameof(HomeMode);
        public const string IlluminanceMeasurement = nameof(IlluminanceMeasurement);
        public const string ImageSnapshot = nameof(ImageSnapshot);
        public const string Location = nameof(Location);
        public const string LocationMode = nameof(LocationMode);
        public const string Lock = nameof(Lock);
        public const string MediaControl = nameof(MediaControl);
        public const string MediaInputSource = nameof(MediaInputSource);
        public const string MediaGroup = nameof(MediaGroup);
        public const string MediaPlayback = nameof(MediaPlayback);
        public const string MediaPlaybackQueue = nameof(MediaPlaybackQueue);
        public const string MediaPlaybackRepeat = nameof(MediaPlaybackRepeat);
        public const string MediaPlaybackShuffle = nameof(MediaPlaybackShuffle);
        public const string MediaPlaybackTime = nameof(MediaPlaybackTime);
        public const string MediaBrowser = nameof(MediaBrowser);
        public const string MotionSensor = nameof(MotionSensor);
        public const string Value = nameof(Value);
        public const string OccupancySensor = nameof(OccupancySensor);
        public const string PowerMeter = nameof(PowerMeter);
        public const string PowerSource = nameof(PowerSource);
        public const string PresenceSensor = nameof(PresenceSensor);
        public const string PressureMeasurement = nameof(PressureMeasurement);
        public const string RelativeHumidityMeasurement = nameof(RelativeHumidityMeasurement);
        public const string RobotCleanerMovement = nameof(RobotCleanerMovement);
        public const string RobotCleanerPowerMode = nameof(RobotCleanerPowerMode);
        public const string Scene = nameof(Scene);
        public const string SecuritySystem = nameof(SecuritySystem);
        public const string SignalStrength = nameof(SignalStrength);
        public const string SmokeDetector = nameof(SmokeDetector);
        public const string SoundSensor = nameof(SoundSensor);
        public const string SoundMeasurement = nameof(SoundMeasurement);
        public const string Switch = nameof(Switch);
        public const string SwitchLevel = nameof(SwitchLevel);
        public const string TemperatureAlarm = nameof(TemperatureAlarm);
        public const string TemperatureMeasurement = nameof(TemperatureMeasurement);
        public const string ThermostatCoolingSetpoint = nameof(ThermostatCoolingSetpoint);
        public const string ThermostatFanMode = nameof(ThermostatFanMode);
        public const string ThermostatHeatingSetpoint = nameof(ThermostatHeatingSetpoint);
        public const string ThermostatMode = nameof(ThermostatMode);
        public const string ThermostatOperatingState = nameof(ThermostatOperatingState);
        public const string ThermostatPreset = nameof(ThermostatPreset);
        /// <summary>
        /// FanSpeed sits among the thermostat constants but is a separate key; its case yields
        /// ["FanSpeed"].
        /// </summary>
        public const string FanSpeed = nameof(FanSpeed);
        public const string Valve = nameof(Valve);
        public const string VideoStream = nameof(VideoStream);
        public const string VoltageMeasurement = nameof(VoltageMeasurement);
        public const string TvChannel = nameof(TvChannel);
        public const string UltravioletIndex = nameof(UltravioletIndex);
        public const string WaterSensor = nameof(WaterSensor);
        public const string WindowShade = nameof(WindowShade);
        public const string WeatherCondition = nameof(WeatherCondition);
        public const string WeatherForecast = nameof(WeatherForecast);
        public const string WindDirectionMeasurement = nameof(WindDirectionMeasurement);
        public const string WindGustMeasurement = nameof(WindGustMeasurement);
        public const string WindMeasurement = nameof(WindMeasurement);

        /// <summary>
        /// Capabilities grouped after the alphabetical block; each still has its own case in
        /// GetAttributes.
        /// </summary>
        public const string TemperatureRange = nameof(TemperatureRange);
        public const string PrecipitationLevelMeasurement = nameof(PrecipitationLevelMeasurement);
        public const string PrecipitationRateMeasurement = nameof(PrecipitationRateMeasurement);

        public const string ThermostatHold = nameof(ThermostatHold);

        /// <summary>
        /// Four appliance state capabilities whose cases share four attribute names, so their
        /// results overlap.
        /// </summary>
        public const string DishwasherOperatingState = nameof(DishwasherOperatingState);
        public const string DryerOperatingState = nameof(DryerOperatingState);
        public const string OvenOperatingState = nameof(OvenOperatingState);
        public const string WasherOperatingState = nameof(WasherOperatingState);

        /// <summary>
        /// Returns the attribute names for one capability in the order they are added. Matching is
        /// exact and case sensitive, so "switch" returns nothing while "Switch" returns ["Switch"].
        /// A null, unknown or differently spelled key falls through every case and yields an empty
        /// list rather than null.
        /// </summary>
        public static IEnumerable<string> GetAttributes(string capability)
        {
            // A new list per call means callers can modify the result without affecting later
            // calls.
            List<string> result = new List<string>();

            // There is no default branch; C# also rejects two case labels with the same constant
            // value, so each capability string maps to exactly one branch.
            switch (capability)
            {
                // Most cases add a single name, often shorter than the key: AccelerationSensor
                // yields ["Acceleration"].
                case AccelerationSensor:
                    result.Add("Acceleration");
                    break;
                case AirQualitySensor:
                    result.Add("AirQuality");
                    break;
                // Some cases reuse the constant itself, so the attribute name equals the
                // capability name: Alarm yields ["Alarm"].
                case Alarm:
                    result.Add(Alarm);
                    break;
                case AudioBass:
                    result.Add("Bass");
                    break;
                case AudioMute:
                    result.Add("Mute");
                    break;
                // Adds a name plus a matching Supported name: AudioSoundMode yields ["SoundMode",
                // "SupportedSoundModes"]. LocationMode, MediaControl, Scene, SecuritySystem and
                // the thermostat mode, fan mode and preset cases follow the same pattern.
                case AudioSoundMode:
                    result.Add("SoundMode");
                    result.Add("SupportedSoundModes");
                    break;
                case AudioTreble:
                    result.Add("Treble");
                    break;
                case AudioVolume:
                    result.Add("Volume");
                    break;
                case AudioVolumeDecibel:
                    result.Add("VolumeDecibel");
                    break;
                // Returns six dotted names, each prefixed with AudioTrackData, e.g.
                // "AudioTrackData.Title"; the dot is part of the string and no nested lookup
                // happens here.
                case AudioTrackData:
                    result.Add("AudioTrackData.Album");
                    result.Add("AudioTrackData.AlbumArtUri");
                    result.Add("AudioTrackData.Artist");
                    result.Add("AudioTrackData.Duration");
                    result.Add("AudioTrackData.Source");
                    result.Add("AudioTrackData.Title");
                    break;
                case Battery:
                    result.Add(Battery);
                    break;
                case BinarySensor:
                    result.Add("Binary");
                    break;
                case Button:
                    result.Add(Button);
                    break;
                // ColorControl yields ["Color"], while ColorTemperature keeps its full name.
                case ColorControl:
                    result.Add("Color");
                    break;
                case ColorTemperature:
                    result.Add(ColorTemperature);
                    break;
                case Command:
                    result.Add(Command);
                    break;
                case ContactSensor:
                    result.Add("Contact");
                    break;
                // The two carbon monoxide keys differ: CarbonMonoxideDetector yields
                // ["CarbonMonoxide"] and CarbonMonoxideMeasurement yields ["CarbonMonoxideLevel"],
                // so the two results do not collide.
                case CarbonDioxideMeasurement:
                    result.Add("CarbonDioxide");
                    break;
                case CarbonMonoxideDetector:
                    result.Add("CarbonMonoxide");
                    break;
                case CarbonMonoxideMeasurement:
                    result.Add("CarbonMonoxideLevel");
                    break;
                // CurrentMeasurement yields ["Current"] and VoltageMeasurement yields ["Voltage"];
                // the similar PowerMeter yields ["Power"].
                case CurrentMeasurement:
                    result.Add("Current");
                    break;
                case DoorControl:
                    result.Add("Door");
                    break;
                case EnergyMeter:
                    result.Add("Energy");
                    break;
                // Matches EventBrowser's value "Events" and returns a name equal to the constant's
                // identifier, not its value.
                case EventBrowser:
                    result.Add("EventBrowser");
                    break;
                case FanSpeed:
                    result.Add(FanSpeed);
                    break;
                // GenericSensor is the exception among Sensor-suffixed keys: it yields ["Sensor"],
                // the suffix itself, while e.g. MotionSensor yields ["Motion"].
                case GenericSensor:
                    result.Add("Sensor");
                    break;
                // Adds six names, none containing the word Geolocation: Latitude, Longitude,
                // Speed, Accuracy, AltitudeAccuracy and LastUpdateTime, in that order.
                case Geolocation:
                    result.Add("Latitude");
                    result.Add("Longitude");
                    result.Add("Speed");
                    result.Add("Accuracy");
                    result.Add("AltitudeAccuracy");
                    result.Add("LastUpdateTime");
                    break;
                case IlluminanceMeasurement:
                    result.Add("Illuminance");
                    break;
                case ImageSnapshot:
                    result.Add("Snapshot");
                    break;
                case Location:
                    result.Add(Location);
                    break;
                case LocationMode:
                    result.Add(LocationMode);
                    result.Add("SupportedLocationModes");
                    break;
                case Lock:
                    result.Add(Lock);
                    break;
                case MediaControl:
                    result.Add("MediaCommand");
                    result.Add("SupportedMediaCommands");
                    break;
                case MediaGroup:
                    result.Add("GroupCommand");
                    break;
                case MediaInputSource:
                    result.Add("InputSource");
                    break;
                // Each media playback key maps to one name with a Playback prefix, e.g.
                // MediaPlaybackShuffle yields ["PlaybackShuffle"].
                case MediaPlayback:
                    result.Add("PlaybackStatus");
                    break;
                case MediaPlaybackQueue:
                    result.Add("PlaybackQueue");
                    break;
                case MediaPlaybackRepeat:
                    result.Add("PlaybackRepeatMode");
                    break;
                case MediaPlaybackShuffle:
                    result.Add("PlaybackShuffle");
                    break;
                case MediaPlaybackTime:
                    result.Add("PlaybackTime");
                    break;
                // MediaBrowser yields its own name, ["MediaBrowser"], unlike MediaGroup, which
                // yields ["GroupCommand"].
                case MediaBrowser:
                    result.Add(MediaBrowser);
                    break;
                case MotionSensor:
                    result.Add("Motion");
                    break;
                case OccupancySensor:
                    result.Add("Occupancy");
                    break;
                case PowerMeter:
                    result.Add("Power");
                    break;
                case PowerSource:
                    result.Add(PowerSource);
                    break;
                case PresenceSensor:
                    result.Add("Presence");
                    break;
                // Measurement keys keep the measured quantity: PressureMeasurement yields
                // ["Pressure"], RelativeHumidityMeasurement yields ["Humidity"].
                case PressureMeasurement:
                    result.Add("Pressure");
                    break;
                case RelativeHumidityMeasurement:
                    result.Add("Humidity");
                    break;
                case RobotCleanerMovement:
                    result.Add(RobotCleanerMovement);
                    break;
                case RobotCleanerPowerMode:
                    result.Add(RobotCleanerPowerMode);
                    break;
                case Scene:
                    result.Add(Scene);
                    result.Add("SupportedScenes");
                    break;
                case SecuritySystem:
                    result.Add("SecuritySystemStatus");
                    result.Add("SupportedSecuritySystemStates");
                    break;
                // Adds two names, "Lqi" then "Rssi", in that order.
                case SignalStrength:
                    result.Add("Lqi");
                    result.Add("Rssi");
                    break;
                case SmokeDetector:
                    result.Add("Smoke");
                    break;
                case SoundSensor:
                    result.Add("Sound");
                    break;
                case SoundMeasurement:
                    result.Add("SoundLevel");
                    break;
                case Switch:
                    result.Add(Switch);
                    break;
                // SwitchLevel yields ["Level"], distinct from Switch, which yields ["Switch"], so
                // a device with both gets two separate attributes.
                case SwitchLevel:
                    result.Add("Level");
                    break;
                case TemperatureAlarm:
                    result.Add(TemperatureAlarm);
                    break;
                case TemperatureMeasurement:
                    result.Add("Temperature");
                    break;
                case ThermostatCoolingSetpoint:
                    result.Add("CoolingSetpoint");
                    break;
                case ThermostatFanMode:
                    result.Add(ThermostatFanMode);
                    result.Add("SupportedThermostatFanModes");
                    break;
                case ThermostatHeatingSetpoint:
                    result.Add("HeatingSetpoint");
                    break;
                case ThermostatMode:
                    result.Add(ThermostatMode);
                    result.Add("SupportedThermostatModes");
                    break;
                case ThermostatOperatingState:
                    result.Add(ThermostatOperatingState);
                    break;
                case ThermostatPreset:
                    result.Add(ThermostatPreset);
                    result.Add("SupportedThermostatPresets");
                    break;
                // Three dotted names with a TvChannel prefix, in the same style as AudioTrackData.
                case TvChannel:
                    result.Add("TvChannel.Name");
                    result.Add("TvChannel.Number");
                    result.Add("TvChannel.ProgramTitle");
                    break;
                case UltravioletIndex:
                    result.Add(UltravioletIndex);
                    break;
                case Valve:
                    result.Add(Valve);
                    break;
                // Value is declared between MotionSensor and OccupancySensor but is matched like
                // any other key, yielding ["Value"].
                case Value:
                    result.Add(Value);
                    break;
                // VideoStream yields ["Stream"] and ImageSnapshot yields ["Snapshot"].
                case VideoStream:
                    result.Add("Stream");
                    break;
                case VoltageMeasurement:
                    result.Add("Voltage");
                    break;
                case WaterSensor:
                    result.Add("Water");
                    break;
                // WeatherCondition yields ["Weather"], and WeatherForecast yields ["Forecast"].
                case WeatherCondition:
                    result.Add("Weather");
                    break;
                case WeatherForecast:
                    result.Add("Forecast");
                    break;
                case WindowShade:
                    result.Add(WindowShade);
                    break;
                // The three wind keys give Wind, WindDirection and WindGust, each from its own
                // case.
                case WindMeasurement:
                    result.Add("Wind");
                    break;
                case WindDirectionMeasurement:
                    result.Add("WindDirection");
                    break;
                case WindGustMeasurement:
                    result.Add("WindGust");
                    break;
                // TemperatureRange yields two names, MinimumTemperature then MaximumTemperature.
                case TemperatureRange:
                    result.Add("MinimumTemperature");
                    result.Add("MaximumTemperature");
                    break;
                // Precipitation keys drop Measurement: PrecipitationRateMeasurement yields
                // ["PrecipitationRate"].
                case PrecipitationLevelMeasurement:
                    result.Add("PrecipitationLevel");
                    break;
                case PrecipitationRateMeasurement:
                    result.Add("PrecipitationRate");
                    break;
                // ThermostatHold yields ThermostatHoldState and ThermostatHoldEndTime, neither
                // equal to the key.
                case ThermostatHold:
                    result.Add("ThermostatHoldState");
                    result.Add("ThermostatHoldEndTime");
                    break;
                // Each appliance case adds its own job-state name first, then the shared
                // MachineState, SupportedMachineStates, CompletionTime and RemainingTime, giving
                // five names; e.g. DryerOperatingState starts with "DryerJobState".
                case DishwasherOperatingState:
                    result.Add("DishwasherJobState");
                    result.Add("MachineState");
                    result.Add("SupportedMachineStates");
                    result.Add("CompletionTime");
                    result.Add("RemainingTime");
                    break;
                case DryerOperatingState:
                    result.Add("DryerJobState");
                    result.Add("MachineState");
                    result.Add("SupportedMachineStates");
                    result.Add("CompletionTime");
                    result.Add("RemainingTime");
                    break;
                case OvenOperatingState:
                    result.Add("OvenJobState");
                    result.Add("MachineState");
                    result.Add("SupportedMachineStates");
                    result.Add("CompletionTime");
                    result.Add("RemainingTime");
                    break;
                // Same shape, with WasherJobState as the first of five names.
                case WasherOperatingState:
                    result.Add("WasherJobState");
                    result.Add("MachineState");
                    result.Add("SupportedMachineStates");
                    result.Add("CompletionTime");
                    result.Add("RemainingTime");
                    break;
            }

            // Returned even when no case matched, so callers get an empty sequence, never null.
            return result;
        }
    }

    /// <summary>
    /// Reuses everything from its gateway base class and only replaces the description and logo
    /// strings, which are excluded from the XML.
    /// </summary>
    public class AssureLinkClient : MyQGateway
    {
        [XmlIgnore]
        public override string Description
        {
            get
            {
                return "Craftsman Smart Garage Door";
            }
        }

        [XmlIgnore]
        public override string Logo
        {
            get
            {
                return "craftsman.png";
            }
        }
    }

    /// <summary>
    /// Adds no members, so it reads and writes the same attributes as its base variable type under
    /// its own type name.
    /// </summary>
    public class AssureLinkVariable : MyQVariable
    {

    }
}
