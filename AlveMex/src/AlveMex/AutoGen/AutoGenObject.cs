/*
 * Describes one device as a set of capability flags plus a few overrides, and turns that
 * description into a populated Device record. A concrete builder creates the specific Device
 * subclass in Build and passes it to InitializeDevice. That method first runs PrepareBuild to
 * derive the device type, tile icon, capability list and template file names from the flags. It
 * then copies those values, together with the id, name and custom attributes, onto the record. The
 * derived properties are only refreshed by that call, so they hold defaults until Build has run,
 * while AnyCapabilities can be asked earlier because it recomputes the list directly.
 */
using System;
using System.Collections.Generic;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;

namespace AlveMex.AutoGen
{
    /// <summary>
    /// Provides a base class of information about a Device that can be used to generate code and resource files for
    /// during the code compilation.
    /// </summary>
    abstract class AutoGenObject
    {
        // Capabilities
        public bool TODO_LikeButton { get; set; }
        /// <summary>
        /// Only feeds the capability list as "AudioSoundMode"; no branch of the device type
        /// selection in PrepareBuild reads it.
        /// </summary>
        public bool IsAudioSoundMode { get; set; }
        public bool TODO_IsVideoStream { get; set; }
        public bool TODO_IsHomeMode { get; set; }

        /// <summary>
        /// The flags are plain settable booleans with no cross-checks, and several may be true at
        /// once. PrepareBuild picks a single device type by testing them in a fixed priority order,
        /// while GetCapabilities lists every set flag it knows regardless of which one decided the
        /// type.
        /// </summary>
        public bool IsLocationMode { get; set; }
        /// <summary>
        /// Selects the Alexa device type but has no entry in GetCapabilities. A device whose only
        /// flag is this one therefore gets that type while AnyCapabilities returns false. The same
        /// holds for IsFibaroValue, IsHomeSeerDevice and the three IsHS flags below.
        /// </summary>
        public bool IsAlexa { get; set; }
        public bool IsAccelerationSensor { get; set; }
        public bool IsAirQuality { get; set; }
        public bool IsAlarm { get; set; }
        public bool IsAudioBass { get; set; }
        public bool IsAudioMute { get; set; }
        public bool IsAudioTrackData { get; set; }
        public bool IsAudioTreble { get; set; }
        public bool IsAudioVolume { get; set; }
        public bool IsAudioVolumeDecibel { get; set; }
        public bool IsBattery { get; set; }
        public bool IsBinarySensor { get; set; }
        public bool IsButton { get; set; }
        public bool IsCarbonDioxideMeasurement { get; set; }
        public bool IsCarbonMonoxideDetector { get; set; }
        public bool IsCarbonMonoxideMeasurement { get; set; }
        public bool IsColorControl { get; set; }
        public bool IsColorTemperature { get; set; }
        public bool IsContactSensor { get; set; }
        public bool IsCurrentMeasurement { get; set; }
        public bool IsDoorControl { get; set; }
        public bool IsEnergyMeter { get; set; }
        public bool IsEvents { get; set; }
        public bool IsFanSpeed { get; set; }
        public bool IsFibaroValue { get; set; }
        public bool IsGenericSensor { get; set; }
        public bool IsGeolocation { get; set; }
        public bool IsHomeAssistant { get; set; }
        public bool IsIlluminanceMeasurement { get; set; }
        public bool IsImageSnapshot { get; set; }
        public bool IsLocation { get; set; }
        public bool IsLock { get; set; }
        public bool IsMediaControl { get; set; }
        public bool IsMediaGroup { get; set; }
        public bool IsMediaInputSource { get; set; }
        public bool IsMediaPlayback { get; set; }
        public bool IsMediaPlaybackQueue { get; set; }
        public bool IsMediaPlaybackRepeat { get; set; }
        public bool IsMediaPlaybackShuffle { get; set; }
        public bool IsMediaPlaybackTime { get; set; }
        public bool IsMediaBrowser { get; set; }
        public bool IsMotionSensor { get; set; }
        public bool IsOccupancySensor { get; set; }
        public bool IsPowerMeter { get; set; }
        public bool IsPowerSource { get; set; }
        public bool IsPrecipitationLevelMeasurement { get; set; }
        public bool IsPrecipitationRateMeasurement { get; set; }
        public bool IsPresenceSensor { get; set; }
        public bool IsPressureMeasurement { get; set; }
        public bool IsRelativeHumidityMeasurement { get; set; }
        public bool IsRobotCleanerPowerMode { get; set; }
        public bool IsRobotCleanerMovement { get; set; }
        public bool IsScene { get; set; }
        public bool IsSecuritySystem { get; set; }
        public bool IsSignalStrength { get; set; }
        public bool IsSmokeDetector { get; set; }
        public bool IsSoundMeasurement { get; set; }
        public bool IsSoundSensor { get; set; }
        public bool IsSwitch { get; set; }
        public bool IsHomeSeerDevice { get; set; }
        public bool IsHSSecuritySystem { get; set; }
        public bool IsHSSecurityZone { get; set; }
        public bool IsHSStatusSwitch { get; set; }
        public bool IsSwitchLevel { get; set; }
        public bool IsTemperatureAlarm { get; set; }
        public bool IsTemperatureMeasurement { get; set; }
        public bool IsTemperatureRange { get; set; }
        public bool IsThermostatCoolingSetpoint { get; set; }
        public bool IsThermostatFanMode { get; set; }
        public bool IsThermostatHeatingSetpoint { get; set; }
        public bool IsThermostatHold { get; set; }
        public bool IsThermostatMode { get; set; }
        public bool IsThermostatOperatingState { get; set; }
        public bool IsThermostatPreset { get; set; }
        public bool IsTvChannel { get; set; }
        public bool IsUltravioletIndex { get; set; }
        public bool IsValve { get; set; }
        public bool IsValue { get; set; }
        /// <summary>
        /// Outranks every other flag; only the SceneBuilder check comes first. Any object with this
        /// set becomes a camera, whatever else it reports.
        /// </summary>
        public bool IsVideoStream { get; set; }
        public bool IsVoltageMeasurement { get; set; }
        public bool IsWaterSensor { get; set; }
        public bool IsWeatherCondition { get; set; }
        public bool IsWeatherForecast { get; set; }
        public bool IsWindDirectionMeasurement { get; set; }
        public bool IsWindGustMeasurement { get; set; }
        public bool IsWindMeasurement { get; set; }
        public bool IsWindowShade { get; set; }

        /// <summary>
        /// The appliance states are tested right after the video stream check, so they outrank
        /// switches, meters and sensors. For example, a washer that also reports IsSwitch and
        /// IsPowerMeter still becomes a Washer.
        /// </summary>
        public bool IsDishwasherOperatingState { get; set; }
        public bool IsDryerOperatingState { get; set; }
        public bool IsOvenOperatingState { get; set; }
        public bool IsWasherOperatingState { get; set; }

        /// <summary>
        /// Gets or sets an override for the device icon.
        /// </summary>
        /// <value>The custom tile icon.</value>
        public string CustomTileIcon { get; set; }

        /// <summary>
        /// The entries are written to the record's Attributes joined with a carriage return, and
        /// only when the list is not empty; an empty list leaves Attributes as the Device record
        /// had it. The setter is private, so callers add to this list rather than replace it.
        /// </summary>
        public List<string> CustomAttributes { get; private set; } = new List<string>();
        /// <summary>
        /// Consulted only when IsSwitch is the flag that wins in PrepareBuild. Automatic lets the
        /// other flags pick the kind of switch, and any other value is used as given.
        /// </summary>
        public SwitchType SwitchType { get; set; }

        /// <summary>
        /// Gets a string listing the capabilities found.  This property will not properly return a valid result unless
        /// Build() has already been called, so be sure Build() is called before reading this value.
        /// </summary>
        /// <value>The capabilities.</value>
        public string Capabilities { get; private set; }
        /// <summary>
        /// Set only by PrepareBuild, so it holds the enum's default value until Build runs.
        /// </summary>
        public DeviceTypeEnum DeviceType { get; private set; }
        /// <summary>
        /// Holds either CustomTileIcon or the name of the chosen font symbol, e.g. "Thermometer".
        /// </summary>
        public string TileIcon { get; private set; }
        /// <summary>
        /// Built from the device type name, so a Dimmer gets "DimmerTile.xaml" here and
        /// "DimmerDetails.xaml" in DetailsTemplate.
        /// </summary>
        public string TileTemplate { get; private set; }
        public string DetailsTemplate { get; private set; }

        /// <summary>
        /// The display friendly name of the root device from the device manager.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
        /// <summary>
        /// The raw device manager id of the root device.  If we didn't create the code for the device ourselves, we need to store our meta
        /// data at runtime in a "device entry" rather than just hard reference it in code.  This variable allows us to look up that entry
        /// simply by device id.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; set; }

        /// <summary>
        /// Stores only the id, and every capability flag starts false. An object built without
        /// setting any flag therefore gets the Unknown type with the Help icon and the templates
        /// "UnknownTile.xaml" and "UnknownDetails.xaml", unless it is a SceneBuilder.
        /// </summary>
        public AutoGenObject(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Returns if any capabilities are found that would allow us to generate a UI for them.
        /// </summary>
        /// <returns><c>true</c>, if capabilities was anyed, <c>false</c> otherwise.</returns>
        public bool AnyCapabilities()
        {
            // Rebuilds the capability list from the flags instead of reading Capabilities, so the
            // answer is current even before Build. Only flags that GetCapabilities lists count: an
            // object with just IsSwitch yields "Switch" and returns true, while one with only
            // IsHSStatusSwitch yields an empty string and returns false.
            return !string.IsNullOrEmpty(GetCapabilities());
        }

        /// <summary>
        /// Builds a properly configured AlveMex-Data Device object given the supplied information.  This method should select the
        /// correct device type based on the device's capabilities, unless a specific device type override is set.  You should override
        /// this method to properly construct the given type of device (they are all abstraction in data library).
        /// </summary>
        /// <returns>The build.</returns>
        public abstract Device Build();

        /// <summary>
        /// Shared tail of every Build override: the subclass creates the concrete record and passes
        /// it here. PrepareBuild runs on each call, so flags changed between two Build calls show
        /// up in the second record.
        /// </summary>
        protected void InitializeDevice(Device dataObj)
        {
            // Must come before the copies below. DeviceType, TileIcon, the templates and
            // Capabilities are filled in only by PrepareBuild and would otherwise be default
            // values or left over from an earlier build.
            PrepareBuild();

            // We're going to be switching on device capabilities to determine how to construct the object.  Some devices can have multiple
            // capabilities, and we want to determine the best suited capability and stick to that one.

            dataObj.Id = Id;
            dataObj.DisplayName = Name;
            dataObj.Icon = TileIcon;
            // The type goes on the record twice, as the enum's name string and as the enum value,
            // e.g. "Thermostat" and DeviceTypeEnum.Thermostat.
            dataObj.DeviceType = DeviceType.ToString();
            dataObj.DeviceTypeEnum = DeviceType;
            dataObj.TileTemplate = TileTemplate;
            dataObj.DetailsTemplate = DetailsTemplate;
            dataObj.Capabilities = Capabilities;
            // Uses the same carriage-return separator as the capability list, so two attributes
            // "a" and "b" become "a\rb".
            if (CustomAttributes.Count > 0)
                dataObj.Attributes = string.Join("\r", CustomAttributes);
        }

        /// <summary>
        /// Walks an if/else chain from most to least specific and stops at the first match, so
        /// exactly one device type and icon are chosen even when many flags are set. Reordering the
        /// branches changes the type of any device whose flags match more than one of them. For
        /// example, a device with IsAudioVolume and IsMediaControl is a Speaker only because volume
        /// is tested first. With no match, the defaults stay Help and Unknown.
        /// </summary>
        private void PrepareBuild()
        {
            FontSymbol icon = FontSymbol.Help;
            DeviceTypeEnum deviceType = DeviceTypeEnum.Unknown;

            // The builder's runtime type is checked before any flag, so a SceneBuilder always
            // becomes a Scene whatever it reports. The IsScene branch further down only applies to
            // other builders.
            if (this is SceneBuilder)
            {
                icon = FontSymbol.Palette;
                deviceType = DeviceTypeEnum.Scene;
            }
            else if (IsVideoStream)
            {
                icon = FontSymbol.Camera;
                // A video stream that also reports IsEvents becomes a GenericCamera; otherwise it
                // becomes a plain Camera.
                deviceType = IsEvents ? DeviceTypeEnum.GenericCamera : DeviceTypeEnum.Camera;
            }
            else if (IsDishwasherOperatingState)
            {
                icon = FontSymbol.MICROWAVE;
                deviceType = DeviceTypeEnum.Dishwasher;
            }
            else if (IsDryerOperatingState)
            {
                icon = FontSymbol.MICROWAVE;
                deviceType = DeviceTypeEnum.Dryer;
            }
            else if (IsOvenOperatingState)
            {
                icon = FontSymbol.MICROWAVE;
                deviceType = DeviceTypeEnum.Oven;
            }
            else if (IsWasherOperatingState)
            {
                icon = FontSymbol.MICROWAVE;
                deviceType = DeviceTypeEnum.Washer;
            }
            else if (IsTvChannel)
            {
                icon = FontSymbol.TV;
                deviceType = DeviceTypeEnum.TV;
            }
            else if (IsLocationMode)
            {
                // Location mode outranks thermostats, media devices, switches and all sensors.
                icon = FontSymbol.Home;
                deviceType = DeviceTypeEnum.LocationMode;
            }
            else if (IsSecuritySystem)
            {
                icon = FontSymbol.SHIELD_SECURITY;
                deviceType = DeviceTypeEnum.SecuritySystem;
            }
            else if (IsThermostatCoolingSetpoint || IsThermostatHeatingSetpoint)
            {
                // Either setpoint alone is enough. A device reporting only IsThermostatMode skips
                // this branch and reaches the ThermostatMode branch, which sits after the switch
                // check.
                icon = FontSymbol.Thermometer;
                deviceType = DeviceTypeEnum.Thermostat;
            }
            else if (IsAudioVolume)
            {
                icon = FontSymbol.VOLUME_HIGH;
                deviceType = DeviceTypeEnum.Speaker;
            }
            else if (IsMediaControl)
            {
                icon = FontSymbol.CAST;
                deviceType = DeviceTypeEnum.MediaPlayer;
            }
            else if (IsLock)
            {
                icon = FontSymbol.Lock;
                deviceType = DeviceTypeEnum.Lock;
            }
            else if (IsDoorControl)
            {
                icon = FontSymbol.Home;
                deviceType = DeviceTypeEnum.GarageDoor;
            }
            else if (IsWindowShade)
            {
                // Window shades reuse the MICROWAVE symbol, as the four appliance branches above
                // do.
                icon = FontSymbol.MICROWAVE;
                deviceType = DeviceTypeEnum.WindowShade;
            }
            else if (IsRobotCleanerMovement)
            {
                icon = FontSymbol.ROBOT_VACUUM;
                deviceType = DeviceTypeEnum.RobotCleaner;
            }
            else if (IsSmokeDetector)
            {
                icon = FontSymbol.SMOKE;
                deviceType = DeviceTypeEnum.SmokeDetector;
            }
            else if (IsCarbonMonoxideDetector)
            {
                icon = FontSymbol.SMOKE;
                deviceType = DeviceTypeEnum.CarbonMonoxideDetector;
            }
            else if (IsAlarm)
            {
                // Tested after the smoke and carbon monoxide detectors, so a smoke detector that
                // also reports IsAlarm keeps the SmokeDetector type.
                icon = FontSymbol.Bell;
                deviceType = DeviceTypeEnum.Alarm;
            }
            else if (IsValve)
            {
                icon = FontSymbol.WEATHER_RAINY;
                deviceType = DeviceTypeEnum.Valve;
            }
            else if (IsFanSpeed)
            {
                // Fan speed is tested before IsSwitch, so a fan that also reports on/off switching
                // becomes a Fan rather than a switch.
                icon = FontSymbol.Fan;
                deviceType = DeviceTypeEnum.Fan;
            }
            else if (IsSwitch)
            {
                // Works on a local copy, so resolving Automatic here never changes the SwitchType
                // property; the resolution is redone on every build from the current flags.
                SwitchType switchType = SwitchType;
                switch (switchType)
                {
                    // Automatic falls through a fixed order: temperature, then colour, then level,
                    // then any meter. A switch with IsSwitchLevel and IsColorControl resolves to
                    // Light, not Dimmer. One with IsSwitchLevel and IsPowerMeter resolves to
                    // Dimmer, and one with no extra flag becomes a plain Switch. Any other
                    // SwitchType value passes through untouched.
                    case SwitchType.Automatic:
                        if (IsTemperatureMeasurement)
                            switchType = SwitchType.Thermostat;
                        else if (IsColorControl)
                            switchType = SwitchType.Light;
                        else if (IsSwitchLevel)
                            switchType = SwitchType.Dimmer;
                        else if (IsEnergyMeter || IsPowerMeter || IsVoltageMeasurement)
                            switchType = SwitchType.Outlet;
                        else
                            switchType = SwitchType.Switch;
                        break;
                }

                // Maps the resolved kind to an icon and type. A value with no case here leaves the
                // Help icon and Unknown type even though IsSwitch was set, because the remaining
                // else-if branches are not tried.
                switch(switchType)
                {
                    case SwitchType.Dimmer:
                        icon = FontSymbol.Lightbulb;
                        deviceType = DeviceTypeEnum.Dimmer;
                        break;
                    case SwitchType.Light:
                        icon = FontSymbol.Lightbulb;
                        deviceType = DeviceTypeEnum.Light;
                        break;
                    case SwitchType.Outlet:
                        icon = FontSymbol.PROTOASSET;
                        deviceType = DeviceTypeEnum.Plug;
                        break;
                    case SwitchType.Switch:
                        icon = FontSymbol.Lightbulb;
                        deviceType = DeviceTypeEnum.Switch;
                        break;
                    case SwitchType.Thermostat:
                        // A switch that measures temperature gets its own ThermostatSwitch type,
                        // separate from the Thermostat type chosen by the setpoint branch above.
                        icon = FontSymbol.Thermometer;
                        deviceType = DeviceTypeEnum.ThermostatSwitch;
                        break;
                }
            }
            else if (IsThermostatMode)
            {
                icon = FontSymbol.Thermometer;
                deviceType = DeviceTypeEnum.ThermostatMode;
            }
            else if (IsLocation)
            {
                icon = FontSymbol.LOCATION_WORLD;
                deviceType = DeviceTypeEnum.Location;
            }
            else if (IsWeatherCondition)
            {
                icon = FontSymbol.Thermometer;
                deviceType = DeviceTypeEnum.Weather;
            }
            else if (IsTemperatureMeasurement && IsRelativeHumidityMeasurement && (IsPressureMeasurement || IsCarbonDioxideMeasurement || (IsIlluminanceMeasurement && !IsMotionSensor)))
            {
                // A multi-sensor needs temperature and humidity plus one more reading: pressure,
                // carbon dioxide, or illuminance on a device without motion. Temperature,
                // humidity, illuminance and motion together therefore fail here and fall through
                // to the MotionSensor branch, while temperature and humidity alone reach
                // TemperatureSensor.
                icon = FontSymbol.Thermometer;
                deviceType = DeviceTypeEnum.MultiSensor;
            }
            else if (IsPrecipitationLevelMeasurement && IsPrecipitationRateMeasurement)
            {
                // Both precipitation readings are required. A device with only one of them matches
                // no later branch on that account and ends up Unknown unless another flag applies.
                icon = FontSymbol.WEATHER_RAINY;
                deviceType = DeviceTypeEnum.RainGauge;
            }
            else if (IsWindMeasurement)
            {
                icon = FontSymbol.WEATHER_WINDY;
                deviceType = DeviceTypeEnum.WindGauge;
            }
            else if (IsCarbonDioxideMeasurement)
            {
                // Reached only when the multi-sensor test failed, so a carbon dioxide reading on
                // its own, or without both temperature and humidity, lands here.
                icon = FontSymbol.Help;
                deviceType = DeviceTypeEnum.CarbonDioxideSensor;
            }
            else if (IsWaterSensor)
            {
                icon = FontSymbol.WEATHER_RAINY;
                deviceType = DeviceTypeEnum.WaterSensor;
            }
            else if (IsContactSensor)
            {
                // Contact, presence and motion are tested ahead of the plain measurement branches,
                // so a contact sensor that also reports temperature becomes a ContactSensor, not a
                // TemperatureSensor.
                icon = FontSymbol.Help;
                deviceType = DeviceTypeEnum.ContactSensor;
            }
            else if (IsPresenceSensor)
            {
                icon = FontSymbol.Airplane;
                deviceType = DeviceTypeEnum.PresenceSensor;
            }
            else if (IsMotionSensor)
            {
                icon = FontSymbol.Airplane;
                deviceType = DeviceTypeEnum.MotionSensor;
            }
            else if (IsOccupancySensor)
            {
                icon = FontSymbol.Airplane;
                deviceType = DeviceTypeEnum.OccupancySensor;
            }
            else if (IsIlluminanceMeasurement)
            {
                icon = FontSymbol.Help;
                deviceType = DeviceTypeEnum.IlluminanceSensor;
            }
            else if (IsSoundSensor)
            {
                icon = FontSymbol.Help;
                deviceType = DeviceTypeEnum.SoundSensor;
            }
            else if (IsAccelerationSensor)
            {
                icon = FontSymbol.Help;
                deviceType = DeviceTypeEnum.AccelerationSensor;
            }
            else if (IsTemperatureAlarm)
            {
                icon = FontSymbol.Thermometer;
                deviceType = DeviceTypeEnum.TemperatureAlarm;
            }
            else if (IsBinarySensor)
            {
                icon = FontSymbol.Help;
                deviceType = DeviceTypeEnum.BinarySensor;
            }

            else if (IsTemperatureMeasurement)
            {
                // The plain temperature, humidity, pressure and meter branches come after every
                // event-style sensor and act as fallbacks for devices that only take readings.
                icon = FontSymbol.Thermometer;
                deviceType = DeviceTypeEnum.TemperatureSensor;
            }
            else if (IsRelativeHumidityMeasurement)
            {
                icon = FontSymbol.WEATHER_RAINY;
                deviceType = DeviceTypeEnum.HumiditySensor;
            }
            else if (IsPressureMeasurement)
            {
                icon = FontSymbol.Gauge;
                deviceType = DeviceTypeEnum.PressureSensor;
            }
            else if (IsEnergyMeter)
            {
                icon = FontSymbol.Gauge;
                deviceType = DeviceTypeEnum.EnergyMeter;
            }
            else if (IsPowerMeter)
            {
                icon = FontSymbol.Gauge;
                deviceType = DeviceTypeEnum.PowerMeter;
            }
            else if (IsVoltageMeasurement)
            {
                icon = FontSymbol.Gauge;
                deviceType = DeviceTypeEnum.Voltmeter;
            }
            else if (IsBattery)
            {
                // Battery decides the type only when nothing above matched, so a battery-powered
                // sensor keeps its sensor type.
                icon = FontSymbol.Battery;
                deviceType = DeviceTypeEnum.Battery;
            }
            else if (IsScene)
            {
                // Only reached for builders other than SceneBuilder, which was handled at the top.
                icon = FontSymbol.Palette;
                deviceType = DeviceTypeEnum.Scene;
            }
            else if (IsAlexa)
            {
                icon = FontSymbol.APPLE_SIRI;
                deviceType = DeviceTypeEnum.Alexa;
            }
            else if (IsGenericSensor)
            {
                icon = FontSymbol.Help;
                deviceType = DeviceTypeEnum.GenericSensor;
            }
            else if (IsValue)
            {
                icon = FontSymbol.FORMAT_LIST_NUMBERED;
                deviceType = DeviceTypeEnum.Value;
            }
            else if (IsHSSecuritySystem)
            {
                // The IsHS, IsHomeSeerDevice and IsFibaroValue branches come last, so any
                // capability recognised above takes priority over them. IsHomeSeerDevice is
                // checked only after the three more specific IsHS flags.
                icon = FontSymbol.SHIELD_SECURITY;
                deviceType = DeviceTypeEnum.HSSecuritySystem;
            }
            else if (IsHSSecurityZone)
            {
                icon = FontSymbol.SHIELD_SECURITY;
                deviceType = DeviceTypeEnum.HSSecurityZone;
            }
            else if (IsHSStatusSwitch)
            {
                icon = FontSymbol.Lightbulb;
                deviceType = DeviceTypeEnum.HSStatusSwitch;
            }
            else if (IsHomeSeerDevice)
            {
                icon = FontSymbol.Help;
                deviceType = DeviceTypeEnum.HSDevice;
            }
            else if (IsFibaroValue)
            {
                icon = FontSymbol.Help;
                deviceType = DeviceTypeEnum.FibaroDevice;
            }

            // Commits the choices to the public properties; these assignments are the only place
            // they are set.
            DeviceType = deviceType;
            // A null or empty CustomTileIcon counts as no override. In that case the symbol's enum
            // name is used, e.g. "Lightbulb" for a dimmer.
            TileIcon = !string.IsNullOrEmpty(CustomTileIcon) ? CustomTileIcon : icon.ToString();
            // Capabilities is filled only here, which is why reading it before Build gives null.
            Capabilities = GetCapabilities();
            // Template file names follow the type name: ThermostatSwitch gives
            // "ThermostatSwitchTile.xaml" and "ThermostatSwitchDetails.xaml", and Unknown gives
            // "UnknownTile.xaml".
            TileTemplate = $"{DeviceType}Tile.xaml";
            DetailsTemplate = $"{DeviceType}Details.xaml";
        }

        /// <summary>
        /// Adds one fixed name for each set flag it knows, sorts the names and joins them with a
        /// carriage return; with no such flag set the result is an empty string. Unlike
        /// PrepareBuild, this keeps every set flag, not just the one that decided the type. For
        /// example, a dimmer with IsSwitch, IsSwitchLevel and IsBattery yields
        /// "Battery\rSwitch\rSwitchLevel".
        /// </summary>
        private string GetCapabilities()
        {
            List<string> capabilities = new List<string>();

            if (IsAccelerationSensor)
                capabilities.Add("AccelerationSensor");
            // The name written here differs from the property name: it is "AirQualitySensor".
            if (IsAirQuality)
                capabilities.Add("AirQualitySensor");
            if (IsAlarm)
                capabilities.Add("Alarm");
            if (IsAudioBass)
                capabilities.Add("AudioBass");
            if (IsAudioMute)
                capabilities.Add("AudioMute");
            if (IsAudioSoundMode)
                capabilities.Add("AudioSoundMode");
            if (IsAudioTrackData)
                capabilities.Add("AudioTrackData");
            if (IsAudioTreble)
                capabilities.Add("AudioTreble");
            if (IsAudioVolume)
                capabilities.Add("AudioVolume");
            if (IsAudioVolumeDecibel)
                capabilities.Add("AudioVolumeDecibel");
            if (IsBattery)
                capabilities.Add("Battery");
            if (IsBinarySensor)
                capabilities.Add("BinarySensor");
            if (IsButton)
                capabilities.Add("Button");
            if (IsCarbonDioxideMeasurement)
                capabilities.Add("CarbonDioxideMeasurement");
            if (IsCarbonMonoxideDetector)
                capabilities.Add("CarbonMonoxideDetector");
            if (IsCarbonMonoxideMeasurement)
                capabilities.Add("CarbonMonoxideMeasurement");
            if (IsColorControl)
                capabilities.Add("ColorControl");
            if (IsColorTemperature)
                capabilities.Add("ColorTemperature");
            if (IsContactSensor)
                capabilities.Add("ContactSensor");
            if (IsCurrentMeasurement)
                capabilities.Add("CurrentMeasurement");
            if (IsDishwasherOperatingState)
                capabilities.Add("DishwasherOperatingState");
            if (IsDoorControl)
                capabilities.Add("DoorControl");
            if (IsDryerOperatingState)
                capabilities.Add("DryerOperatingState");
            if (IsEnergyMeter)
                capabilities.Add("EnergyMeter");
            if (IsEvents)
                capabilities.Add("Events");
            if (IsFanSpeed)
                capabilities.Add("FanSpeed");
            if (IsGenericSensor)
                capabilities.Add("GenericSensor");
            if (IsGeolocation)
                capabilities.Add("Geolocation");
            if (IsLocation)
                capabilities.Add("Location");
            // LocationMode is added after Location but before IlluminanceMeasurement. The sort at
            // the end still puts IlluminanceMeasurement first, so the order of these checks does
            // not change the result.
            if (IsLocationMode)
                capabilities.Add("LocationMode");
            if (IsIlluminanceMeasurement)
                capabilities.Add("IlluminanceMeasurement");
            if (IsImageSnapshot)
                capabilities.Add("ImageSnapshot");
            if (IsLock)
                capabilities.Add("Lock");
            if (IsMediaControl)
                capabilities.Add("MediaControl");
            if (IsMediaGroup)
                capabilities.Add("MediaGroup");
            if (IsMediaInputSource)
                capabilities.Add("MediaInputSource");
            if (IsMediaPlayback)
                capabilities.Add("MediaPlayback");
            if (IsMediaPlaybackQueue)
                capabilities.Add("MediaPlaybackQueue");
            if (IsMediaPlaybackRepeat)
                capabilities.Add("MediaPlaybackRepeat");
            if (IsMediaPlaybackShuffle)
                capabilities.Add("MediaPlaybackShuffle");
            if (IsMediaPlaybackTime)
                capabilities.Add("MediaPlaybackTime");
            if (IsMediaBrowser)
                capabilities.Add("MediaBrowser");
            if (IsMotionSensor)
                capabilities.Add("MotionSensor");
            if (IsValue)
                capabilities.Add("Value");
            if (IsOccupancySensor)
                capabilities.Add("OccupancySensor");
            if (IsOvenOperatingState)
                capabilities.Add("OvenOperatingState");
            if (IsPowerMeter)
                capabilities.Add("PowerMeter");
            if (IsPowerSource)
                capabilities.Add("PowerSource");
            if (IsPrecipitationLevelMeasurement)
                capabilities.Add("PrecipitationLevelMeasurement");
            if (IsPrecipitationRateMeasurement)
                capabilities.Add("PrecipitationRateMeasurement");
            if (IsPresenceSensor)
                capabilities.Add("PresenceSensor");
            if (IsPressureMeasurement)
                capabilities.Add("PressureMeasurement");
            if (IsRelativeHumidityMeasurement)
                capabilities.Add("RelativeHumidityMeasurement");
            if (IsRobotCleanerMovement)
                capabilities.Add("RobotCleanerMovement");
            if (IsRobotCleanerPowerMode)
                capabilities.Add("RobotCleanerPowerMode");
            if (IsScene)
                capabilities.Add("Scene");
            if (IsSecuritySystem)
                capabilities.Add("SecuritySystem");
            if (IsSignalStrength)
                capabilities.Add("SignalStrength");
            if (IsSmokeDetector)
                capabilities.Add("SmokeDetector");
            if (IsSoundMeasurement)
                capabilities.Add("SoundMeasurement");
            if (IsSoundSensor)
                capabilities.Add("SoundSensor");
            if (IsSwitch)
                capabilities.Add("Switch");
            if (IsSwitchLevel)
                capabilities.Add("SwitchLevel");
            if (IsTemperatureAlarm)
                capabilities.Add("TemperatureAlarm");
            if (IsTemperatureMeasurement)
                capabilities.Add("TemperatureMeasurement");
            if (IsTemperatureRange)
                capabilities.Add("TemperatureRange");
            if (IsThermostatCoolingSetpoint)
                capabilities.Add("ThermostatCoolingSetpoint");
            if (IsThermostatFanMode)
                capabilities.Add("ThermostatFanMode");
            if (IsThermostatHeatingSetpoint)
                capabilities.Add("ThermostatHeatingSetpoint");
            if (IsThermostatHold)
                capabilities.Add("ThermostatHold");
            if (IsThermostatMode)
                capabilities.Add("ThermostatMode");
            if (IsThermostatOperatingState)
                capabilities.Add("ThermostatOperatingState");
            if (IsThermostatPreset)
                capabilities.Add("ThermostatPreset");
            if (IsTvChannel)
                capabilities.Add("TvChannel");
            if (IsUltravioletIndex)
                capabilities.Add("UltravioletIndex");
            if (IsValve)
                capabilities.Add("Valve");
            if (IsVideoStream)
                capabilities.Add("VideoStream");
            if (IsVoltageMeasurement)
                capabilities.Add("VoltageMeasurement");
            if (IsWasherOperatingState)
                capabilities.Add("WasherOperatingState");
            if (IsWaterSensor)
                capabilities.Add("WaterSensor");
            if (IsWeatherCondition)
                capabilities.Add("WeatherCondition");
            if (IsWeatherForecast)
                capabilities.Add("WeatherForecast");
            if (IsWindDirectionMeasurement)
                capabilities.Add("WindDirectionMeasurement");
            if (IsWindGustMeasurement)
                capabilities.Add("WindGustMeasurement");
            if (IsWindMeasurement)
                capabilities.Add("WindMeasurement");

            // Checks added at the end of this list still land in alphabetical position because of
            // the sort that follows.
            if (IsWindowShade)
                capabilities.Add("WindowShade");

            // Sorting makes the string depend only on which flags are set, not on the order of the
            // checks above. List.Sort with no comparer uses the default string comparer, which is
            // culture-sensitive.
            capabilities.Sort();

            // An empty list joins to an empty string, which AnyCapabilities reads as no
            // capabilities.
            return string.Join("\r", capabilities);
        }
    }
}
