/*
 * Holds one device's identity, display settings and a long set of capability flags, and turns them
 * into a filled Device record. A subclass implements CreateDevice and can call FillDevice.
 * FillDevice first runs ResolveDeviceKind, which walks the flags in a fixed priority order to pick
 * a device type and icon symbol. It then copies the identity, type, icon, template names,
 * capability text and attributes onto the Device. The capability text lists the name of each set
 * flag that BuildCapabilities checks, sorted and joined with carriage returns. The type, icon,
 * templates and capabilities are derived only inside FillDevice, so flags, the icon override and
 * the sensor kind must be set before it is called.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
namespace AlveMex.App
{
    /// <summary>
    /// Apart from Id, DisplayName, IconOverride and SensorKind, the state here is a set of
    /// independent boolean flags. The four derived values (kind, icon, templates, capabilities)
    /// have private setters, so code outside this class can read them but only ResolveDeviceKind
    /// writes them.
    /// </summary>
    internal abstract class DeviceDescriptor
    {
        /// <summary>
        /// When non-null and non-empty, this replaces the symbol name that ResolveDeviceKind would
        /// otherwise store as the icon.
        /// </summary>
        private string iconOverride;
        /// <summary>
        /// Read only inside the Switch branch of ResolveDeviceKind. The value Unspecified makes
        /// that branch infer the kind from other flags; any other value is used as given.
        /// </summary>
        private DeviceKind2 sensorKind;
        /// <summary>
        /// Derived text of sorted capability names separated by "\r". It stays null until the first
        /// FillDevice call.
        /// </summary>
        private string capabilities;
        /// <summary>
        /// Chosen by ResolveDeviceKind. Both the device type string and the two template file names
        /// are built from its enum name.
        /// </summary>
        private DeviceTypeEnum deviceKind;
        /// <summary>
        /// Either IconOverride or the name of the chosen FontSymbol, set during ResolveDeviceKind.
        /// </summary>
        private string icon;
        private string tileTemplate;
        private string detailsTemplate;
        private string displayName;
        private string id;
        private bool enabled;
        private bool audioSoundMode;
        private bool paired;
        private bool online;
        private bool locationMode;
        /// <summary>
        /// PlainDevice is read by ResolveDeviceKind as one of its late fallbacks. BuildCapabilities
        /// never lists it, so it adds nothing to the capability text.
        /// </summary>
        private bool plainDevice;
        private bool accelerationSensor;
        private bool airQualitySensor;
        private bool alarm;
        private bool audioBass;
        private bool audioMute;
        private bool audioTrackData;
        private bool audioTreble;
        private bool audioVolume;
        private bool audioVolumeDecibel;
        private bool battery;
        private bool binarySensor;
        private bool button;
        private bool carbonDioxideMeasurement;
        private bool carbonMonoxideDetector;
        private bool carbonMonoxideMeasurement;
        private bool colorControl;
        private bool colorTemperature;
        private bool contactSensor;
        private bool currentMeasurement;
        private bool doorControl;
        private bool energyMeter;
        private bool events;
        private bool fanSpeed;
        /// <summary>
        /// Generic is the last flag the classification checks. It does not appear in the capability
        /// text.
        /// </summary>
        private bool generic;
        private bool genericSensor;
        private bool geolocation;
        private bool hub;
        private bool illuminanceMeasurement;
        private bool imageSnapshot;
        private bool location;
        private bool lockCapability;
        private bool mediaControl;
        private bool mediaGroup;
        private bool mediaInputSource;
        private bool mediaPlayback;
        private bool mediaPlaybackQueue;
        private bool mediaPlaybackRepeat;
        private bool mediaPlaybackShuffle;
        private bool mediaPlaybackTime;
        private bool mediaBrowser;
        private bool motionSensor;
        private bool occupancySensor;
        private bool powerMeter;
        private bool powerSource;
        private bool precipitationLevelMeasurement;
        private bool precipitationRateMeasurement;
        private bool presenceSensor;
        private bool pressureMeasurement;
        private bool relativeHumidityMeasurement;
        private bool robotCleanerPowerMode;
        private bool robotCleanerMovement;
        private bool scene;
        private bool securitySystem;
        private bool signalStrength;
        private bool smokeDetector;
        private bool soundMeasurement;
        private bool soundSensor;
        private bool switchCapability;
        /// <summary>
        /// Pressable, Heater, Cooler and Inverted act only as late fallbacks in ResolveDeviceKind.
        /// Because BuildCapabilities does not list them, a descriptor with only these set reports
        /// no capabilities.
        /// </summary>
        private bool pressable;
        private bool heater;
        private bool cooler;
        private bool inverted;
        private bool switchLevel;
        private bool temperatureAlarm;
        private bool temperatureMeasurement;
        private bool temperatureRange;
        private bool thermostatCoolingSetpoint;
        private bool thermostatFanMode;
        private bool thermostatHeatingSetpoint;
        private bool thermostatHold;
        private bool thermostatMode;
        private bool thermostatOperatingState;
        private bool thermostatPreset;
        private bool tvChannel;
        private bool ultravioletIndex;
        private bool valve;
        private bool valueCapability;
        private bool videoStream;
        private bool voltageMeasurement;
        private bool waterSensor;
        private bool weatherCondition;
        private bool weatherForecast;
        private bool windDirectionMeasurement;
        private bool windGustMeasurement;
        private bool windMeasurement;
        private bool windowShade;
        private bool dishwasherOperatingState;
        private bool dryerOperatingState;
        private bool ovenOperatingState;
        private bool washerOperatingState;
        /// <summary>
        /// Starts as an empty list, not null, so FillDevice can test Count without a null check.
        /// The getter hands out this same list, and callers add entries to it directly.
        /// </summary>
        private List<string> attributes = new List<string>();
        /// <summary>
        /// Subclasses produce the Device here. FillDevice is the protected helper that can copy
        /// this descriptor's state onto the new instance.
        /// </summary>
        public abstract Device CreateDevice();

        /// <summary>
        /// Only the id is set here. All flags start false, the string fields start null and the
        /// attribute list starts empty until callers set them.
        /// </summary>
        public DeviceDescriptor(string id)
        {
            Id(id);
        }

        /// <summary>
        /// Every call runs ResolveDeviceKind again, so the Device reflects the flags as they stand
        /// at call time, not as they were on an earlier call.
        /// </summary>
        protected void FillDevice(Device device)
        {
            // This must come before the copies below. Until it runs, Icon, TileTemplate,
            // DetailsTemplate and Capabilities are null and DeviceKind holds its default value.
            ResolveDeviceKind();
            device.Id = Id();
            device.DisplayName = DisplayName();
            device.Icon = Icon();
            // The same chosen kind is stored twice: as its enum name, for example "ColorLight",
            // and as the enum value on the next line.
            device.DeviceType = DeviceKind().ToString();
            device.DeviceTypeEnum = DeviceKind();
            device.TileTemplate = TileTemplate();
            device.DetailsTemplate = DetailsTemplate();
            // This is the cached string from the last ResolveDeviceKind run, so it matches the
            // flags at this moment.
            device.Capabilities = Capabilities();
            // With an empty list, Device.Attributes is left as the Device already had it. With
            // entries "a" and "b" it becomes "a\rb", using the same separator as the capability
            // text.
            if (Attributes().Count > 0)
            {
                device.Attributes = string.Join("\r", Attributes());
            }
        }

        public string IconOverride()
        {
            return iconOverride;
        }

        /// <summary>
        /// Takes effect only at the next FillDevice, because the icon is derived there and not in
        /// this setter.
        /// </summary>
        public void IconOverride(string value)
        {
            iconOverride = value;
        }

        public DeviceKind2 SensorKind()
        {
            return sensorKind;
        }

        /// <summary>
        /// Affects classification only when the Switch flag is set and no higher-priority branch in
        /// ResolveDeviceKind matched first.
        /// </summary>
        public void SensorKind(DeviceKind2 value)
        {
            sensorKind = value;
        }

        public string Capabilities()
        {
            return capabilities;
        }

        /// <summary>
        /// Only ResolveDeviceKind calls this, storing the result of BuildCapabilities.
        /// </summary>
        private void Capabilities(string value)
        {
            capabilities = value;
        }

        public DeviceTypeEnum DeviceKind()
        {
            return deviceKind;
        }

        /// <summary>
        /// Written only by ResolveDeviceKind; outside code can read the kind but cannot set it
        /// directly.
        /// </summary>
        private void DeviceKind(DeviceTypeEnum value)
        {
            deviceKind = value;
        }

        public string Icon()
        {
            return icon;
        }

        private void Icon(string value)
        {
            icon = value;
        }

        /// <summary>
        /// Named after the kind, for example "DimmerTile.xaml" for DeviceTypeEnum.Dimmer.
        /// </summary>
        public string TileTemplate()
        {
            return tileTemplate;
        }

        private void TileTemplate(string value)
        {
            tileTemplate = value;
        }

        /// <summary>
        /// Named after the kind, for example "DimmerDetails.xaml" for DeviceTypeEnum.Dimmer.
        /// </summary>
        public string DetailsTemplate()
        {
            return detailsTemplate;
        }

        private void DetailsTemplate(string value)
        {
            detailsTemplate = value;
        }

        public string DisplayName()
        {
            return displayName;
        }

        /// <summary>
        /// DisplayName is copied to the Device as given, with no fallback when it is null.
        /// </summary>
        public void DisplayName(string value)
        {
            displayName = value;
        }

        public string Id()
        {
            return id;
        }

        /// <summary>
        /// Used by the constructor and also public, so the id can be replaced later. FillDevice
        /// copies whatever value is current.
        /// </summary>
        public void Id(string value)
        {
            id = value;
        }

        public bool Enabled()
        {
            return enabled;
        }

        public void Enabled(bool value)
        {
            enabled = value;
        }

        /// <summary>
        /// Like each flag accessor pair below, this getter and setter just read and write one
        /// boolean. The flag's meaning comes entirely from how ResolveDeviceKind and
        /// BuildCapabilities read it.
        /// </summary>
        public bool AudioSoundMode()
        {
            return audioSoundMode;
        }

        public void AudioSoundMode(bool value)
        {
            audioSoundMode = value;
        }

        public bool Paired()
        {
            return paired;
        }

        public void Paired(bool value)
        {
            paired = value;
        }

        public bool Online()
        {
            return online;
        }

        public void Online(bool value)
        {
            online = value;
        }

        public bool LocationMode()
        {
            return locationMode;
        }

        public void LocationMode(bool value)
        {
            locationMode = value;
        }

        public bool PlainDevice()
        {
            return plainDevice;
        }

        public void PlainDevice(bool value)
        {
            plainDevice = value;
        }

        public bool AccelerationSensor()
        {
            return accelerationSensor;
        }

        public void AccelerationSensor(bool value)
        {
            accelerationSensor = value;
        }

        public bool AirQualitySensor()
        {
            return airQualitySensor;
        }

        public void AirQualitySensor(bool value)
        {
            airQualitySensor = value;
        }

        public bool Alarm()
        {
            return alarm;
        }

        public void Alarm(bool value)
        {
            alarm = value;
        }

        public bool AudioBass()
        {
            return audioBass;
        }

        public void AudioBass(bool value)
        {
            audioBass = value;
        }

        public bool AudioMute()
        {
            return audioMute;
        }

        public void AudioMute(bool value)
        {
            audioMute = value;
        }

        public bool AudioTrackData()
        {
            return audioTrackData;
        }

        public void AudioTrackData(bool value)
        {
            audioTrackData = value;
        }

        public bool AudioTreble()
        {
            return audioTreble;
        }

        public void AudioTreble(bool value)
        {
            audioTreble = value;
        }

        public bool AudioVolume()
        {
            return audioVolume;
        }

        public void AudioVolume(bool value)
        {
            audioVolume = value;
        }

        public bool AudioVolumeDecibel()
        {
            return audioVolumeDecibel;
        }

        public void AudioVolumeDecibel(bool value)
        {
            audioVolumeDecibel = value;
        }

        public bool Battery()
        {
            return battery;
        }

        public void Battery(bool value)
        {
            battery = value;
        }

        public bool BinarySensor()
        {
            return binarySensor;
        }

        public void BinarySensor(bool value)
        {
            binarySensor = value;
        }

        public bool Button()
        {
            return button;
        }

        public void Button(bool value)
        {
            button = value;
        }

        public bool CarbonDioxideMeasurement()
        {
            return carbonDioxideMeasurement;
        }

        public void CarbonDioxideMeasurement(bool value)
        {
            carbonDioxideMeasurement = value;
        }

        public bool CarbonMonoxideDetector()
        {
            return carbonMonoxideDetector;
        }

        public void CarbonMonoxideDetector(bool value)
        {
            carbonMonoxideDetector = value;
        }

        public bool CarbonMonoxideMeasurement()
        {
            return carbonMonoxideMeasurement;
        }

        public void CarbonMonoxideMeasurement(bool value)
        {
            carbonMonoxideMeasurement = value;
        }

        public bool ColorControl()
        {
            return colorControl;
        }

        public void ColorControl(bool value)
        {
            colorControl = value;
        }

        public bool ColorTemperature()
        {
            return colorTemperature;
        }

        public void ColorTemperature(bool value)
        {
            colorTemperature = value;
        }

        public bool ContactSensor()
        {
            return contactSensor;
        }

        public void ContactSensor(bool value)
        {
            contactSensor = value;
        }

        public bool CurrentMeasurement()
        {
            return currentMeasurement;
        }

        public void CurrentMeasurement(bool value)
        {
            currentMeasurement = value;
        }

        public bool DoorControl()
        {
            return doorControl;
        }

        public void DoorControl(bool value)
        {
            doorControl = value;
        }

        public bool EnergyMeter()
        {
            return energyMeter;
        }

        public void EnergyMeter(bool value)
        {
            energyMeter = value;
        }

        /// <summary>
        /// Events alone is only listed as a capability. Combined with VideoStream, it turns a
        /// Camera into a Doorbell.
        /// </summary>
        public bool Events()
        {
            return events;
        }

        public void Events(bool value)
        {
            events = value;
        }

        public bool FanSpeed()
        {
            return fanSpeed;
        }

        public void FanSpeed(bool value)
        {
            fanSpeed = value;
        }

        public bool Generic()
        {
            return generic;
        }

        public void Generic(bool value)
        {
            generic = value;
        }

        public bool GenericSensor()
        {
            return genericSensor;
        }

        public void GenericSensor(bool value)
        {
            genericSensor = value;
        }

        public bool Geolocation()
        {
            return geolocation;
        }

        public void Geolocation(bool value)
        {
            geolocation = value;
        }

        public bool Hub()
        {
            return hub;
        }

        public void Hub(bool value)
        {
            hub = value;
        }

        public bool IlluminanceMeasurement()
        {
            return illuminanceMeasurement;
        }

        public void IlluminanceMeasurement(bool value)
        {
            illuminanceMeasurement = value;
        }

        public bool ImageSnapshot()
        {
            return imageSnapshot;
        }

        public void ImageSnapshot(bool value)
        {
            imageSnapshot = value;
        }

        public bool Location()
        {
            return location;
        }

        public void Location(bool value)
        {
            location = value;
        }

        /// <summary>
        /// Lock is backed by the field lockCapability, and it reports the capability name "Lock".
        /// </summary>
        public bool Lock()
        {
            return lockCapability;
        }

        public void Lock(bool value)
        {
            lockCapability = value;
        }

        public bool MediaControl()
        {
            return mediaControl;
        }

        public void MediaControl(bool value)
        {
            mediaControl = value;
        }

        public bool MediaGroup()
        {
            return mediaGroup;
        }

        public void MediaGroup(bool value)
        {
            mediaGroup = value;
        }

        public bool MediaInputSource()
        {
            return mediaInputSource;
        }

        public void MediaInputSource(bool value)
        {
            mediaInputSource = value;
        }

        public bool MediaPlayback()
        {
            return mediaPlayback;
        }

        public void MediaPlayback(bool value)
        {
            mediaPlayback = value;
        }

        public bool MediaPlaybackQueue()
        {
            return mediaPlaybackQueue;
        }

        public void MediaPlaybackQueue(bool value)
        {
            mediaPlaybackQueue = value;
        }

        public bool MediaPlaybackRepeat()
        {
            return mediaPlaybackRepeat;
        }

        public void MediaPlaybackRepeat(bool value)
        {
            mediaPlaybackRepeat = value;
        }

        public bool MediaPlaybackShuffle()
        {
            return mediaPlaybackShuffle;
        }

        public void MediaPlaybackShuffle(bool value)
        {
            mediaPlaybackShuffle = value;
        }

        public bool MediaPlaybackTime()
        {
            return mediaPlaybackTime;
        }

        public void MediaPlaybackTime(bool value)
        {
            mediaPlaybackTime = value;
        }

        public bool MediaBrowser()
        {
            return mediaBrowser;
        }

        public void MediaBrowser(bool value)
        {
            mediaBrowser = value;
        }

        public bool MotionSensor()
        {
            return motionSensor;
        }

        public void MotionSensor(bool value)
        {
            motionSensor = value;
        }

        public bool OccupancySensor()
        {
            return occupancySensor;
        }

        public void OccupancySensor(bool value)
        {
            occupancySensor = value;
        }

        public bool PowerMeter()
        {
            return powerMeter;
        }

        public void PowerMeter(bool value)
        {
            powerMeter = value;
        }

        public bool PowerSource()
        {
            return powerSource;
        }

        public void PowerSource(bool value)
        {
            powerSource = value;
        }

        public bool PrecipitationLevelMeasurement()
        {
            return precipitationLevelMeasurement;
        }

        public void PrecipitationLevelMeasurement(bool value)
        {
            precipitationLevelMeasurement = value;
        }

        public bool PrecipitationRateMeasurement()
        {
            return precipitationRateMeasurement;
        }

        public void PrecipitationRateMeasurement(bool value)
        {
            precipitationRateMeasurement = value;
        }

        public bool PresenceSensor()
        {
            return presenceSensor;
        }

        public void PresenceSensor(bool value)
        {
            presenceSensor = value;
        }

        public bool PressureMeasurement()
        {
            return pressureMeasurement;
        }

        public void PressureMeasurement(bool value)
        {
            pressureMeasurement = value;
        }

        public bool RelativeHumidityMeasurement()
        {
            return relativeHumidityMeasurement;
        }

        public void RelativeHumidityMeasurement(bool value)
        {
            relativeHumidityMeasurement = value;
        }

        public bool RobotCleanerPowerMode()
        {
            return robotCleanerPowerMode;
        }

        public void RobotCleanerPowerMode(bool value)
        {
            robotCleanerPowerMode = value;
        }

        public bool RobotCleanerMovement()
        {
            return robotCleanerMovement;
        }

        public void RobotCleanerMovement(bool value)
        {
            robotCleanerMovement = value;
        }

        public bool Scene()
        {
            return scene;
        }

        public void Scene(bool value)
        {
            scene = value;
        }

        public bool SecuritySystem()
        {
            return securitySystem;
        }

        public void SecuritySystem(bool value)
        {
            securitySystem = value;
        }

        public bool SignalStrength()
        {
            return signalStrength;
        }

        public void SignalStrength(bool value)
        {
            signalStrength = value;
        }

        public bool SmokeDetector()
        {
            return smokeDetector;
        }

        public void SmokeDetector(bool value)
        {
            smokeDetector = value;
        }

        public bool SoundMeasurement()
        {
            return soundMeasurement;
        }

        public void SoundMeasurement(bool value)
        {
            soundMeasurement = value;
        }

        public bool SoundSensor()
        {
            return soundSensor;
        }

        public void SoundSensor(bool value)
        {
            soundSensor = value;
        }

        /// <summary>
        /// Switch gates the sub-classification in ResolveDeviceKind, where SensorKind or other
        /// flags pick between dimmer, color light, outlet, switch and thermostat switch.
        /// </summary>
        public bool Switch()
        {
            return switchCapability;
        }

        public void Switch(bool value)
        {
            switchCapability = value;
        }

        public bool Pressable()
        {
            return pressable;
        }

        public void Pressable(bool value)
        {
            pressable = value;
        }

        public bool Heater()
        {
            return heater;
        }

        public void Heater(bool value)
        {
            heater = value;
        }

        public bool Cooler()
        {
            return cooler;
        }

        public void Cooler(bool value)
        {
            cooler = value;
        }

        public bool Inverted()
        {
            return inverted;
        }

        public void Inverted(bool value)
        {
            inverted = value;
        }

        public bool SwitchLevel()
        {
            return switchLevel;
        }

        public void SwitchLevel(bool value)
        {
            switchLevel = value;
        }

        public bool TemperatureAlarm()
        {
            return temperatureAlarm;
        }

        public void TemperatureAlarm(bool value)
        {
            temperatureAlarm = value;
        }

        public bool TemperatureMeasurement()
        {
            return temperatureMeasurement;
        }

        public void TemperatureMeasurement(bool value)
        {
            temperatureMeasurement = value;
        }

        public bool TemperatureRange()
        {
            return temperatureRange;
        }

        public void TemperatureRange(bool value)
        {
            temperatureRange = value;
        }

        public bool ThermostatCoolingSetpoint()
        {
            return thermostatCoolingSetpoint;
        }

        public void ThermostatCoolingSetpoint(bool value)
        {
            thermostatCoolingSetpoint = value;
        }

        public bool ThermostatFanMode()
        {
            return thermostatFanMode;
        }

        public void ThermostatFanMode(bool value)
        {
            thermostatFanMode = value;
        }

        public bool ThermostatHeatingSetpoint()
        {
            return thermostatHeatingSetpoint;
        }

        public void ThermostatHeatingSetpoint(bool value)
        {
            thermostatHeatingSetpoint = value;
        }

        public bool ThermostatHold()
        {
            return thermostatHold;
        }

        public void ThermostatHold(bool value)
        {
            thermostatHold = value;
        }

        public bool ThermostatMode()
        {
            return thermostatMode;
        }

        public void ThermostatMode(bool value)
        {
            thermostatMode = value;
        }

        public bool ThermostatOperatingState()
        {
            return thermostatOperatingState;
        }

        public void ThermostatOperatingState(bool value)
        {
            thermostatOperatingState = value;
        }

        public bool ThermostatPreset()
        {
            return thermostatPreset;
        }

        public void ThermostatPreset(bool value)
        {
            thermostatPreset = value;
        }

        public bool TvChannel()
        {
            return tvChannel;
        }

        public void TvChannel(bool value)
        {
            tvChannel = value;
        }

        public bool UltravioletIndex()
        {
            return ultravioletIndex;
        }

        public void UltravioletIndex(bool value)
        {
            ultravioletIndex = value;
        }

        public bool Valve()
        {
            return valve;
        }

        public void Valve(bool value)
        {
            valve = value;
        }

        /// <summary>
        /// Value is backed by the field valueCapability. It is both a classification fallback and a
        /// listed capability named "Value".
        /// </summary>
        public bool Value()
        {
            return valueCapability;
        }

        public void Value(bool value)
        {
            valueCapability = value;
        }

        public bool VideoStream()
        {
            return videoStream;
        }

        public void VideoStream(bool value)
        {
            videoStream = value;
        }

        public bool VoltageMeasurement()
        {
            return voltageMeasurement;
        }

        public void VoltageMeasurement(bool value)
        {
            voltageMeasurement = value;
        }

        public bool WaterSensor()
        {
            return waterSensor;
        }

        public void WaterSensor(bool value)
        {
            waterSensor = value;
        }

        public bool WeatherCondition()
        {
            return weatherCondition;
        }

        public void WeatherCondition(bool value)
        {
            weatherCondition = value;
        }

        public bool WeatherForecast()
        {
            return weatherForecast;
        }

        public void WeatherForecast(bool value)
        {
            weatherForecast = value;
        }

        public bool WindDirectionMeasurement()
        {
            return windDirectionMeasurement;
        }

        public void WindDirectionMeasurement(bool value)
        {
            windDirectionMeasurement = value;
        }

        public bool WindGustMeasurement()
        {
            return windGustMeasurement;
        }

        public void WindGustMeasurement(bool value)
        {
            windGustMeasurement = value;
        }

        public bool WindMeasurement()
        {
            return windMeasurement;
        }

        public void WindMeasurement(bool value)
        {
            windMeasurement = value;
        }

        public bool WindowShade()
        {
            return windowShade;
        }

        public void WindowShade(bool value)
        {
            windowShade = value;
        }

        public bool DishwasherOperatingState()
        {
            return dishwasherOperatingState;
        }

        public void DishwasherOperatingState(bool value)
        {
            dishwasherOperatingState = value;
        }

        public bool DryerOperatingState()
        {
            return dryerOperatingState;
        }

        public void DryerOperatingState(bool value)
        {
            dryerOperatingState = value;
        }

        public bool OvenOperatingState()
        {
            return ovenOperatingState;
        }

        public void OvenOperatingState(bool value)
        {
            ovenOperatingState = value;
        }

        public bool WasherOperatingState()
        {
            return washerOperatingState;
        }

        public void WasherOperatingState(bool value)
        {
            washerOperatingState = value;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so entries added through it appear in the next
        /// FillDevice.
        /// </summary>
        public List<string> Attributes()
        {
            return attributes;
        }

        private void Attributes(List<string> value)
        {
            attributes = value;
        }

        /// <summary>
        /// Calls BuildCapabilities again instead of reading the cached field. It therefore works
        /// before FillDevice has ever run and sees flags changed since. Only flags that
        /// BuildCapabilities lists count: a descriptor with just Heater set returns false.
        /// </summary>
        public bool HasCapabilities()
        {
            return !string.IsNullOrEmpty(BuildCapabilities());
        }

        /// <summary>
        /// A single if/else-if chain in which the first matching branch wins, so moving a branch
        /// changes how devices with several flags are classified. If nothing matches, the kind
        /// stays Generic with the Sensor symbol. The result is then stored along with the icon,
        /// capability text and template names.
        /// </summary>
        private void ResolveDeviceKind()
        {
            // These defaults are kept whenever no branch below matches.
            FontSymbol symbol = FontSymbol.Sensor;
            DeviceTypeEnum type = DeviceTypeEnum.Generic;
            // The runtime subclass check comes before every flag. A SceneDevice is therefore
            // always a Scene, whatever flags it has.
            if (this is SceneDevice)
            {
                symbol = FontSymbol.Scene;
                type = DeviceTypeEnum.Scene;
            }
            else if (VideoStream())
            {
                symbol = FontSymbol.Camera;
                // The Events flag splits video devices. VideoStream with Events gives Doorbell;
                // VideoStream alone gives Camera. Both use the camera symbol.
                type = Events() ? DeviceTypeEnum.Doorbell : DeviceTypeEnum.Camera;
            }
            else if (DishwasherOperatingState())
            {
                symbol = FontSymbol.Appliance;
                // The four appliance operating-state flags are checked in the order dishwasher,
                // dryer, oven, washer. A device with both the dryer and washer flags becomes a
                // Dryer.
                type = DeviceTypeEnum.Dishwasher;
            }
            else if (DryerOperatingState())
            {
                symbol = FontSymbol.Appliance;
                type = DeviceTypeEnum.Dryer;
            }
            else if (OvenOperatingState())
            {
                symbol = FontSymbol.Appliance;
                type = DeviceTypeEnum.Oven;
            }
            else if (WasherOperatingState())
            {
                symbol = FontSymbol.Appliance;
                type = DeviceTypeEnum.Washer;
            }
            else if (TvChannel())
            {
                symbol = FontSymbol.Television;
                type = DeviceTypeEnum.Television;
            }
            else if (LocationMode())
            {
                // LocationMode is checked well before Location, so a device with both becomes
                // LocationMode.
                symbol = FontSymbol.Home;
                type = DeviceTypeEnum.LocationMode;
            }
            else if (SecuritySystem())
            {
                symbol = FontSymbol.Shield;
                type = DeviceTypeEnum.SecuritySystem;
            }
            else if (ThermostatCoolingSetpoint() || ThermostatHeatingSetpoint())
            {
                // Either setpoint flag is enough. Because this branch comes before the Switch
                // branch, a device with a setpoint and Switch becomes Thermostat, not
                // ThermostatSwitch.
                symbol = FontSymbol.Thermostat;
                type = DeviceTypeEnum.Thermostat;
            }
            else if (AudioVolume())
            {
                // AudioVolume is checked before MediaControl. A media player that also exposes
                // volume is therefore classified as an AudioZone.
                symbol = FontSymbol.Speaker;
                type = DeviceTypeEnum.AudioZone;
            }
            else if (MediaControl())
            {
                symbol = FontSymbol.Play;
                type = DeviceTypeEnum.MediaPlayer;
            }
            else if (Lock())
            {
                symbol = FontSymbol.Lock;
                type = DeviceTypeEnum.Lock;
            }
            else if (DoorControl())
            {
                symbol = FontSymbol.Home;
                // DoorControl maps to the GarageDoor kind with the Home symbol.
                type = DeviceTypeEnum.GarageDoor;
            }
            else if (WindowShade())
            {
                symbol = FontSymbol.Appliance;
                type = DeviceTypeEnum.WindowShade;
            }
            else if (RobotCleanerMovement())
            {
                symbol = FontSymbol.Robot;
                type = DeviceTypeEnum.RobotCleaner;
            }
            else if (SmokeDetector())
            {
                symbol = FontSymbol.Fire;
                type = DeviceTypeEnum.SmokeDetector;
            }
            else if (CarbonMonoxideDetector())
            {
                symbol = FontSymbol.Fire;
                type = DeviceTypeEnum.CarbonMonoxideDetector;
            }
            else if (Alarm())
            {
                symbol = FontSymbol.Bell;
                type = DeviceTypeEnum.Alarm;
            }
            else if (Valve())
            {
                symbol = FontSymbol.Drop;
                type = DeviceTypeEnum.Valve;
            }
            else if (FanSpeed())
            {
                symbol = FontSymbol.Fan;
                type = DeviceTypeEnum.Fan;
            }
            else if (Switch())
            {
                // An explicit SensorKind other than Unspecified skips the inference below and goes
                // straight to the switch statement.
                DeviceKind2 kind = SensorKind();
                if (kind == DeviceKind2.Unspecified)
                {
                    // Inference order is temperature, then color, then level, then any of the
                    // three meter flags, and otherwise a plain switch. For example, Switch with
                    // ColorControl and SwitchLevel becomes ColorLight, because ColorControl is
                    // tested first.
                    if (TemperatureMeasurement())
                    {
                        kind = DeviceKind2.Thermostat;
                    }
                    else if (ColorControl())
                    {
                        kind = DeviceKind2.ColorLight;
                    }
                    else if (SwitchLevel())
                    {
                        kind = DeviceKind2.Dimmer;
                    }
                    else if (EnergyMeter() || PowerMeter() || VoltageMeasurement())
                    {
                        // Any one of EnergyMeter, PowerMeter or VoltageMeasurement is enough to
                        // make a switch an Outlet.
                        kind = DeviceKind2.Outlet;
                    }
                    else
                    {
                        kind = DeviceKind2.Switch;
                    }
                }
                // There is no default case. A kind not listed among these five cases leaves the
                // initial Sensor symbol and Generic type.
                switch (kind)
                {
                    case DeviceKind2.Dimmer:
                        symbol = FontSymbol.Lightbulb;
                        type = DeviceTypeEnum.Dimmer;
                        break;
                    case DeviceKind2.ColorLight:
                        symbol = FontSymbol.Lightbulb;
                        type = DeviceTypeEnum.ColorLight;
                        break;
                    case DeviceKind2.Outlet:
                        symbol = FontSymbol.Plug;
                        type = DeviceTypeEnum.Outlet;
                        break;
                    case DeviceKind2.Switch:
                        symbol = FontSymbol.Lightbulb;
                        type = DeviceTypeEnum.Switch;
                        break;
                    case DeviceKind2.Thermostat:
                        symbol = FontSymbol.Thermostat;
                        // This kind is distinct from the Thermostat kind chosen by the setpoint
                        // branch above.
                        type = DeviceTypeEnum.ThermostatSwitch;
                        break;
                }
            }
            else if (ThermostatMode())
            {
                symbol = FontSymbol.Thermostat;
                // Reached only when neither setpoint flag nor Switch is set. ThermostatMode on its
                // own therefore gives this kind.
                type = DeviceTypeEnum.ThermostatMode;
            }
            else if (Location())
            {
                symbol = FontSymbol.MapMarker;
                // Location is reached only when LocationMode was false, since LocationMode has its
                // own earlier branch.
                type = DeviceTypeEnum.Location;
            }
            else if (WeatherCondition())
            {
                symbol = FontSymbol.Thermostat;
                type = DeviceTypeEnum.Weather;
            }
            else if (TemperatureMeasurement() && RelativeHumidityMeasurement()
                && (PressureMeasurement() || CarbonDioxideMeasurement() || (IlluminanceMeasurement() && !MotionSensor())))
            {
                // This requires temperature and humidity together with pressure, CO2, or
                // illuminance without motion. Example: temperature, humidity, illuminance and
                // motion fail this test. Because that device has none of the precipitation, wind,
                // CO2, water, contact or presence flags, it falls through to MotionSensor.
                symbol = FontSymbol.Thermostat;
                type = DeviceTypeEnum.MultiSensor;
            }
            else if (PrecipitationLevelMeasurement() && PrecipitationRateMeasurement())
            {
                symbol = FontSymbol.Drop;
                // Both precipitation flags are required. A device with only one of them falls
                // further down the chain.
                type = DeviceTypeEnum.RainSensor;
            }
            else if (WindMeasurement())
            {
                symbol = FontSymbol.Wind;
                // Only WindMeasurement is tested here. The wind direction and gust flags alone
                // never select this kind.
                type = DeviceTypeEnum.WindSensor;
            }
            else if (CarbonDioxideMeasurement())
            {
                symbol = FontSymbol.Sensor;
                // Reached when CO2 was not part of the temperature and humidity combination above,
                // for example a CO2 sensor without humidity.
                type = DeviceTypeEnum.CarbonDioxideSensor;
            }
            else if (WaterSensor())
            {
                symbol = FontSymbol.Drop;
                type = DeviceTypeEnum.WaterSensor;
            }
            else if (ContactSensor())
            {
                symbol = FontSymbol.Sensor;
                // Among the simple binary sensors, the order is water, contact, presence, motion,
                // occupancy. A device with both contact and motion becomes a ContactSensor.
                type = DeviceTypeEnum.ContactSensor;
            }
            else if (PresenceSensor())
            {
                symbol = FontSymbol.Person;
                type = DeviceTypeEnum.PresenceSensor;
            }
            else if (MotionSensor())
            {
                symbol = FontSymbol.Person;
                type = DeviceTypeEnum.MotionSensor;
            }
            else if (OccupancySensor())
            {
                symbol = FontSymbol.Person;
                type = DeviceTypeEnum.OccupancySensor;
            }
            else if (IlluminanceMeasurement())
            {
                symbol = FontSymbol.Sensor;
                type = DeviceTypeEnum.IlluminanceSensor;
            }
            else if (SoundSensor())
            {
                symbol = FontSymbol.Sensor;
                type = DeviceTypeEnum.SoundSensor;
            }
            else if (AccelerationSensor())
            {
                symbol = FontSymbol.Sensor;
                type = DeviceTypeEnum.AccelerationSensor;
            }
            else if (TemperatureAlarm())
            {
                symbol = FontSymbol.Thermostat;
                // TemperatureAlarm is checked before TemperatureMeasurement. A probe with both
                // flags becomes a TemperatureAlarm.
                type = DeviceTypeEnum.TemperatureAlarm;
            }
            else if (BinarySensor())
            {
                symbol = FontSymbol.Sensor;
                type = DeviceTypeEnum.BinarySensor;
            }
            else if (TemperatureMeasurement())
            {
                symbol = FontSymbol.Thermostat;
                // A plain temperature sensor lands here only when none of the sensor branches
                // above matched.
                type = DeviceTypeEnum.TemperatureSensor;
            }
            else if (RelativeHumidityMeasurement())
            {
                symbol = FontSymbol.Drop;
                type = DeviceTypeEnum.HumiditySensor;
            }
            else if (PressureMeasurement())
            {
                symbol = FontSymbol.Bolt;
                // The three meter branches below share the Bolt symbol with this one. They are
                // reached only when Switch is false, because a switch with metering was already
                // made an Outlet.
                type = DeviceTypeEnum.PressureSensor;
            }
            else if (EnergyMeter())
            {
                symbol = FontSymbol.Bolt;
                type = DeviceTypeEnum.EnergyMeter;
            }
            else if (PowerMeter())
            {
                symbol = FontSymbol.Bolt;
                type = DeviceTypeEnum.PowerMeter;
            }
            else if (VoltageMeasurement())
            {
                symbol = FontSymbol.Bolt;
                type = DeviceTypeEnum.VoltageMeter;
            }
            else if (Battery())
            {
                symbol = FontSymbol.Battery;
                type = DeviceTypeEnum.Battery;
            }
            else if (Scene())
            {
                // This is the flag-driven Scene, distinct from the SceneDevice subclass check at
                // the top of the chain.
                symbol = FontSymbol.Scene;
                type = DeviceTypeEnum.Scene;
            }
            else if (PlainDevice())
            {
                symbol = FontSymbol.Device;
                type = DeviceTypeEnum.Device;
            }
            else if (GenericSensor())
            {
                symbol = FontSymbol.Sensor;
                type = DeviceTypeEnum.GenericSensor;
            }
            else if (Value())
            {
                symbol = FontSymbol.Gauge;
                type = DeviceTypeEnum.Value;
            }
            else if (Heater())
            {
                symbol = FontSymbol.Shield;
                type = DeviceTypeEnum.Heater;
            }
            else if (Cooler())
            {
                symbol = FontSymbol.Shield;
                type = DeviceTypeEnum.Cooler;
            }
            else if (Inverted())
            {
                symbol = FontSymbol.Lightbulb;
                type = DeviceTypeEnum.InvertedSwitch;
            }
            else if (Pressable())
            {
                symbol = FontSymbol.Sensor;
                type = DeviceTypeEnum.PushButton;
            }
            else if (Generic())
            {
                symbol = FontSymbol.Sensor;
                // The Generic flag gives GenericDevice. A descriptor with no matching flag keeps
                // the plain Generic kind instead.
                type = DeviceTypeEnum.GenericDevice;
            }
            // Stored before the template names are formatted, because those names read it back
            // through DeviceKind().
            DeviceKind(type);
            // A null or empty override falls back to the enum name of the chosen symbol, for
            // example "Lightbulb" for a dimmer.
            Icon((!string.IsNullOrEmpty(IconOverride()) ? IconOverride() : symbol.ToString()));
            // The capability text is cached here, so FillDevice copies exactly what matched these
            // flags.
            Capabilities(BuildCapabilities());
            // The file names come from the kind's enum name. Thermostat gives
            // "ThermostatTile.xaml" here and "ThermostatDetails.xaml" below.
            TileTemplate(string.Format("{0}Tile.xaml", DeviceKind()));
            DetailsTemplate(string.Format("{0}Details.xaml", DeviceKind()));
        }

        /// <summary>
        /// Collects a fixed name for each listed flag that is set, sorts the names and joins them
        /// with "\r". It returns an empty string when none are set, which HasCapabilities reads as
        /// no capabilities.
        /// </summary>
        private string BuildCapabilities()
        {
            // A new list on every call, so repeated builds never accumulate duplicates.
            List<string> names = new List<string>();
            if (AccelerationSensor())
            {
                names.Add("AccelerationSensor");
            }
            if (AirQualitySensor())
            {
                names.Add("AirQualitySensor");
            }
            if (Alarm())
            {
                names.Add("Alarm");
            }
            if (AudioBass())
            {
                names.Add("AudioBass");
            }
            if (AudioMute())
            {
                names.Add("AudioMute");
            }
            if (AudioSoundMode())
            {
                names.Add("AudioSoundMode");
            }
            if (AudioTrackData())
            {
                names.Add("AudioTrackData");
            }
            if (AudioTreble())
            {
                names.Add("AudioTreble");
            }
            if (AudioVolume())
            {
                names.Add("AudioVolume");
            }
            if (AudioVolumeDecibel())
            {
                names.Add("AudioVolumeDecibel");
            }
            if (Battery())
            {
                names.Add("Battery");
            }
            if (BinarySensor())
            {
                names.Add("BinarySensor");
            }
            if (Button())
            {
                names.Add("Button");
            }
            if (CarbonDioxideMeasurement())
            {
                names.Add("CarbonDioxideMeasurement");
            }
            if (CarbonMonoxideDetector())
            {
                names.Add("CarbonMonoxideDetector");
            }
            if (CarbonMonoxideMeasurement())
            {
                names.Add("CarbonMonoxideMeasurement");
            }
            if (ColorControl())
            {
                names.Add("ColorControl");
            }
            if (ColorTemperature())
            {
                names.Add("ColorTemperature");
            }
            if (ContactSensor())
            {
                names.Add("ContactSensor");
            }
            if (CurrentMeasurement())
            {
                names.Add("CurrentMeasurement");
            }
            if (DishwasherOperatingState())
            {
                names.Add("DishwasherOperatingState");
            }
            if (DoorControl())
            {
                names.Add("DoorControl");
            }
            if (DryerOperatingState())
            {
                names.Add("DryerOperatingState");
            }
            if (EnergyMeter())
            {
                names.Add("EnergyMeter");
            }
            if (Events())
            {
                names.Add("Events");
            }
            if (FanSpeed())
            {
                names.Add("FanSpeed");
            }
            if (GenericSensor())
            {
                names.Add("GenericSensor");
            }
            if (Geolocation())
            {
                names.Add("Geolocation");
            }
            if (Location())
            {
                names.Add("Location");
            }
            // The names are added in roughly alphabetical order, with exceptions: LocationMode is
            // added before IlluminanceMeasurement, and Value before OccupancySensor. The final
            // sort removes any dependence on this order.
            if (LocationMode())
            {
                names.Add("LocationMode");
            }
            if (IlluminanceMeasurement())
            {
                names.Add("IlluminanceMeasurement");
            }
            if (ImageSnapshot())
            {
                names.Add("ImageSnapshot");
            }
            if (Lock())
            {
                names.Add("Lock");
            }
            if (MediaControl())
            {
                names.Add("MediaControl");
            }
            if (MediaGroup())
            {
                names.Add("MediaGroup");
            }
            if (MediaInputSource())
            {
                names.Add("MediaInputSource");
            }
            if (MediaPlayback())
            {
                names.Add("MediaPlayback");
            }
            if (MediaPlaybackQueue())
            {
                names.Add("MediaPlaybackQueue");
            }
            if (MediaPlaybackRepeat())
            {
                names.Add("MediaPlaybackRepeat");
            }
            if (MediaPlaybackShuffle())
            {
                names.Add("MediaPlaybackShuffle");
            }
            if (MediaPlaybackTime())
            {
                names.Add("MediaPlaybackTime");
            }
            if (MediaBrowser())
            {
                names.Add("MediaBrowser");
            }
            if (MotionSensor())
            {
                names.Add("MotionSensor");
            }
            if (Value())
            {
                names.Add("Value");
            }
            if (OccupancySensor())
            {
                names.Add("OccupancySensor");
            }
            if (OvenOperatingState())
            {
                names.Add("OvenOperatingState");
            }
            if (PowerMeter())
            {
                names.Add("PowerMeter");
            }
            if (PowerSource())
            {
                names.Add("PowerSource");
            }
            if (PrecipitationLevelMeasurement())
            {
                names.Add("PrecipitationLevelMeasurement");
            }
            if (PrecipitationRateMeasurement())
            {
                names.Add("PrecipitationRateMeasurement");
            }
            if (PresenceSensor())
            {
                names.Add("PresenceSensor");
            }
            if (PressureMeasurement())
            {
                names.Add("PressureMeasurement");
            }
            if (RelativeHumidityMeasurement())
            {
                names.Add("RelativeHumidityMeasurement");
            }
            if (RobotCleanerMovement())
            {
                names.Add("RobotCleanerMovement");
            }
            if (RobotCleanerPowerMode())
            {
                names.Add("RobotCleanerPowerMode");
            }
            if (Scene())
            {
                names.Add("Scene");
            }
            if (SecuritySystem())
            {
                names.Add("SecuritySystem");
            }
            if (SignalStrength())
            {
                names.Add("SignalStrength");
            }
            if (SmokeDetector())
            {
                names.Add("SmokeDetector");
            }
            if (SoundMeasurement())
            {
                names.Add("SoundMeasurement");
            }
            if (SoundSensor())
            {
                names.Add("SoundSensor");
            }
            if (Switch())
            {
                names.Add("Switch");
            }
            if (SwitchLevel())
            {
                names.Add("SwitchLevel");
            }
            if (TemperatureAlarm())
            {
                names.Add("TemperatureAlarm");
            }
            if (TemperatureMeasurement())
            {
                names.Add("TemperatureMeasurement");
            }
            if (TemperatureRange())
            {
                names.Add("TemperatureRange");
            }
            if (ThermostatCoolingSetpoint())
            {
                names.Add("ThermostatCoolingSetpoint");
            }
            if (ThermostatFanMode())
            {
                names.Add("ThermostatFanMode");
            }
            if (ThermostatHeatingSetpoint())
            {
                names.Add("ThermostatHeatingSetpoint");
            }
            if (ThermostatHold())
            {
                names.Add("ThermostatHold");
            }
            if (ThermostatMode())
            {
                names.Add("ThermostatMode");
            }
            if (ThermostatOperatingState())
            {
                names.Add("ThermostatOperatingState");
            }
            if (ThermostatPreset())
            {
                names.Add("ThermostatPreset");
            }
            if (TvChannel())
            {
                names.Add("TvChannel");
            }
            if (UltravioletIndex())
            {
                names.Add("UltravioletIndex");
            }
            if (Valve())
            {
                names.Add("Valve");
            }
            if (VideoStream())
            {
                names.Add("VideoStream");
            }
            if (VoltageMeasurement())
            {
                names.Add("VoltageMeasurement");
            }
            if (WasherOperatingState())
            {
                names.Add("WasherOperatingState");
            }
            if (WaterSensor())
            {
                names.Add("WaterSensor");
            }
            if (WeatherCondition())
            {
                names.Add("WeatherCondition");
            }
            if (WeatherForecast())
            {
                names.Add("WeatherForecast");
            }
            if (WindDirectionMeasurement())
            {
                names.Add("WindDirectionMeasurement");
            }
            if (WindGustMeasurement())
            {
                names.Add("WindGustMeasurement");
            }
            if (WindMeasurement())
            {
                names.Add("WindMeasurement");
            }
            if (WindowShade())
            {
                names.Add("WindowShade");
            }
            // Uses the default string comparer. For example, with LocationMode and
            // IlluminanceMeasurement set, the order becomes IlluminanceMeasurement then
            // LocationMode, even though they were added the other way round.
            names.Sort();
            // Separated by a single carriage return with no trailing separator. Three flags give
            // "A\rB\rC", and no flags give an empty string.
            return string.Join("\r", names);
        }

    }
}
