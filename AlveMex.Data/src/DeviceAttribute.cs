/*
 * Defines the string keys that name device attributes, one public constant per attribute, with no
 * behaviour beyond the values themselves. Every value spells its field's identifier, except the
 * fields with an underscore, whose values use a dot in that spot, so AudioTrackData_Title holds
 * "AudioTrackData.Title". Because the fields are const, C# copies their values into each compiled
 * caller, so a changed value reaches other assemblies only after they are rebuilt.
 */
using System;

namespace AlveMex.Data
{
    /// <summary>
    /// Has only constants and no instance state; the class is not static, so new DeviceAttribute()
    /// still compiles even though an instance offers nothing.
    /// </summary>
    public class DeviceAttribute
    {
		
		public const string Acceleration = "Acceleration";
		
		
		/// <summary>
		/// A Last-prefixed key sits beside a key of the same base name (Acceleration and
		/// LastAcceleration, Contact and LastContact, Motion and LastMotion, and so on), and each
		/// of the pair has its own distinct string.
		/// </summary>
		public const string LastAcceleration = "LastAcceleration";
		
		
		public const string AirQuality = "AirQuality";
		
		
		public const string Alarm = "Alarm";
		
		
		public const string HomeMode = "HomeMode";
		
		
		public const string Bass = "Bass";
		
		
		public const string Binary = "Binary";
		
		
		public const string LastBinary = "LastBinary";
		
		
		public const string Button = "Button";
		
		
		public const string Mute = "Mute";
		
		
		public const string SoundMode = "SoundMode";
		
		
		/// <summary>
		/// A Supported-prefixed key pairs with the key for the current setting, as
		/// SupportedSoundModes does with SoundMode; the two strings differ, so they name separate
		/// attributes and renaming one does not rename the other.
		/// </summary>
		public const string SupportedSoundModes = "SupportedSoundModes";
		
		
		/// <summary>
		/// C# identifiers cannot contain a dot, so these fields use an underscore while their
		/// values keep the dotted form; code that builds a key from the field name's text gets
		/// "AudioTrackData_Source" and will not match "AudioTrackData.Source".
		/// </summary>
		public const string AudioTrackData_Source = "AudioTrackData.Source";
		
		
		public const string AudioTrackData_Title = "AudioTrackData.Title";
		
		
		public const string AudioTrackData_Artist = "AudioTrackData.Artist";
		
		
		public const string AudioTrackData_Album = "AudioTrackData.Album";
		
		
		public const string AudioTrackData_AlbumArtUri = "AudioTrackData.AlbumArtUri";
		
		
		public const string AudioTrackData_Duration = "AudioTrackData.Duration";
		
		
		public const string AudioTrackData_Station = "AudioTrackData.Station";
		
		
		public const string Treble = "Treble";
		
		
		public const string Volume = "Volume";
		
		
		/// <summary>
		/// Volume and VolumeDecibel are separate keys, so a value stored under one is not found
		/// under the other.
		/// </summary>
		public const string VolumeDecibel = "VolumeDecibel";
		
		
		public const string Battery = "Battery";
		
		
		public const string CarbonDioxide = "CarbonDioxide";
		
		
		public const string CarbonMonoxide = "CarbonMonoxide";
		
		
		public const string LastCarbonMonoxide = "LastCarbonMonoxide";
		
		
		public const string CarbonMonoxideLevel = "CarbonMonoxideLevel";
		
		
		public const string Color = "Color";
		
		
		public const string ColorTemperature = "ColorTemperature";
		
		
		public const string Command = "Command";
		
		
		public const string Contact = "Contact";
		
		
		public const string LastContact = "LastContact";
		
		
		public const string Current = "Current";
		
		
		public const string Door = "Door";
		
		
		public const string Energy = "Energy";
		
		
		public const string EventBrowser = "EventBrowser";
		
		
		public const string Sensor = "Sensor";
		
		
		public const string Latitude = "Latitude";
		
		
		public const string Accuracy = "Accuracy";
		
		
		public const string AltitudeAccuracy = "AltitudeAccuracy";
		
		
		public const string Speed = "Speed";
		
		
		public const string Longitude = "Longitude";
		
		
		/// <summary>
		/// Unlike the Last-prefixed keys elsewhere in this class, LastUpdateTime has no UpdateTime
		/// key beside it.
		/// </summary>
		public const string LastUpdateTime = "LastUpdateTime";
		
		
		public const string Illuminance = "Illuminance";
		
		
		public const string Snapshot = "Snapshot";
		
		
		public const string Location = "Location";
		
		
		public const string LocationMode = "LocationMode";
		
		
		public const string SupportedLocationModes = "SupportedLocationModes";
		
		
		public const string Lock = "Lock";
		
		
		public const string GroupCommand = "GroupCommand";
		
		
		public const string MediaCommand = "MediaCommand";
		
		
		public const string SupportedMediaCommands = "SupportedMediaCommands";
		
		
		public const string InputSource = "InputSource";
		
		
		public const string SupportedInputSources = "SupportedInputSources";
		
		
		public const string PlaybackStatus = "PlaybackStatus";
		
		
		public const string PlaybackQueue = "PlaybackQueue";
		
		
		public const string PlaybackRepeatMode = "PlaybackRepeatMode";
		
		
		public const string PlaybackShuffle = "PlaybackShuffle";
		
		
		public const string PlaybackTime = "PlaybackTime";
		
		
		public const string MediaBrowser = "MediaBrowser";
		
		
		public const string Motion = "Motion";
		
		
		public const string LastMotion = "LastMotion";
		
		
		public const string Value = "Value";
		
		
		public const string Occupancy = "Occupancy";
		
		
		public const string LastOccupancy = "LastOccupancy";
		
		
		public const string Power = "Power";
		
		
		public const string PowerSource = "PowerSource";
		
		
		public const string Presence = "Presence";
		
		
		public const string LastPresence = "LastPresence";
		
		
		public const string Humidity = "Humidity";
		
		
		public const string RobotCleanerMovement = "RobotCleanerMovement";
		
		
		public const string RobotCleanerPowerMode = "RobotCleanerPowerMode";
		
		
		public const string SupportedRobotCleanerPowerModes = "SupportedRobotCleanerPowerModes";
		
		
		public const string SecuritySystemStatus = "SecuritySystemStatus";
		
		
		public const string SupportedSecuritySystemStates = "SupportedSecuritySystemStates";
		
		
		public const string Lqi = "Lqi";
		
		
		public const string Rssi = "Rssi";
		
		
		public const string Smoke = "Smoke";
		
		
		public const string LastSmoke = "LastSmoke";
		
		
		public const string Sound = "Sound";
		
		
		public const string LastSound = "LastSound";
		
		
		public const string SoundLevel = "SoundLevel";
		
		
		public const string Switch = "Switch";
		
		
		public const string Level = "Level";
		
		
		public const string TemperatureAlarm = "TemperatureAlarm";
		
		
		public const string LastTemperatureAlarm = "LastTemperatureAlarm";
		
		
		public const string Temperature = "Temperature";
		
		
		public const string Pressure = "Pressure";
		
		
		public const string CoolingSetpoint = "CoolingSetpoint";
		
		
		public const string ThermostatFanMode = "ThermostatFanMode";
		
		
		public const string SupportedThermostatFanModes = "SupportedThermostatFanModes";
		
		
		public const string HeatingSetpoint = "HeatingSetpoint";
		
		
		public const string ThermostatMode = "ThermostatMode";
		
		
		public const string SupportedThermostatModes = "SupportedThermostatModes";
		
		
		public const string ThermostatPreset = "ThermostatPreset";
		
		
		public const string SupportedThermostatPresets = "SupportedThermostatPresets";
		
		
		public const string Valve = "Valve";
		
		
		public const string Stream = "Stream";
		
		
		/// <summary>
		/// Same dot-for-underscore rule as the AudioTrackData keys: the value "TvChannel.Number"
		/// differs from the field name TvChannel_Number.
		/// </summary>
		public const string TvChannel_Number = "TvChannel.Number";
		
		
		public const string TvChannel_Name = "TvChannel.Name";
		
		
		public const string TvChannel_ProgramTitle = "TvChannel.ProgramTitle";
		
		
		public const string Water = "Water";
		
		
		public const string LastWater = "LastWater";
		
		
		public const string Weather = "Weather";
		
		
		public const string Forecast = "Forecast";
		
		
		public const string WindowShade = "WindowShade";
		
		
		public const string Wind = "Wind";
		
		
		public const string WindDirection = "WindDirection";
		
		
		public const string WindGust = "WindGust";
		
		
		public const string MinimumTemperature = "MinimumTemperature";
		
		
		public const string MaximumTemperature = "MaximumTemperature";
		
		
		public const string PrecipitationLevel = "PrecipitationLevel";
		
		
		public const string PrecipitationRate = "PrecipitationRate";
		
		
		public const string ThermostatOperatingState = "ThermostatOperatingState";
		
		
		public const string Voltage = "Voltage";
		
		
		public const string FanSpeed = "FanSpeed";
		
		
		public const string ThermostatHoldState = "ThermostatHoldState";
		
		
		public const string ThermostatHoldEndTime = "ThermostatHoldEndTime";
		
		
		public const string ThermostatHoldActivity = "ThermostatHoldActivity";
		
		
		public const string SupportedThermostatHoldActivities = "SupportedThermostatHoldActivities";
		
		public const string UltravioletIndex = "UltravioletIndex";

        /// <summary>
        /// Name and DisplayName are distinct keys, as are Type and DeviceType; each value is
        /// exactly its field name.
        /// </summary>
        public const string Capabilities = "Capabilities";
        public const string Icon = "Icon";
        public const string Id = "Id";
        public const string Name = "Name";
        public const string DisplayName = "DisplayName";
        public const string DetailsTemplate = "DetailsTemplate";
        public const string TileTemplate = "TileTemplate";
        public const string Type = "Type";
        public const string DeviceType = "DeviceType";

        /// <summary>
        /// Scene and SupportedScenes follow the same current-plus-supported pairing as the other
        /// Supported-prefixed keys.
        /// </summary>
        public const string Scene = "Scene";
        public const string SupportedScenes = "SupportedScenes";

        /// <summary>
        /// Each job-state key carries its appliance as a prefix; CompletionTime and RemainingTime
        /// have no prefix, so there is one key of each, whichever job-state key they appear with.
        /// </summary>
        public const string DishwasherJobState = "DishwasherJobState";
        public const string DryerJobState = "DryerJobState";
        public const string OvenJobState = "OvenJobState";
        public const string WasherJobState = "WasherJobState";
        public const string CompletionTime = "CompletionTime";
        public const string RemainingTime = "RemainingTime";

        /// <summary>
        /// MachineState and SupportedMachineStates form another current-plus-supported pair.
        /// </summary>
        public const string MachineState = "MachineState";
        public const string SupportedMachineStates = "SupportedMachineStates";
    }
}
