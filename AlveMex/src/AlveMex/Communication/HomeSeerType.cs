/*
 * Lists the kinds of value a HomeSeer device can carry, including audio track fields, sensors,
 * colour channels, setpoints, status fields, locks, thermostats and security items, as one
 * enumeration.
 */
namespace AlveMex.Communication
{
    internal enum HomeSeerType
    {
        /// <summary>
        /// Unknown has underlying value 0, so it is the default of an uninitialised HomeSeerType.
        /// Each later member takes its number from its position, so inserting a member shifts every
        /// value after it.
        /// </summary>
        Unknown,
        AudioTrackData_Album,
        AudioTrackData_AlbumArtUri,
        AudioTrackData_Artist,
        AudioTrackData_Title,
        Battery,
        BinarySensor,
        BinarySensorLastChange,
        ColorBlue,
        ColorCustom,
        ColorGreen,
        ColorRed,
        CoolingSetpoint,
        Door,
        Energy,
        HeatingSetpoint,
        HSLastChange,
        HSStatus,
        HSValue,
        Humidity,
        Illuminance,
        Lock,
        PlaybackStatus,
        Power,
        SecuritySystem,
        SecurityZone,
        Smoke,
        Switch,
        Level,
        LevelSwitch,
        Temperature,
        ThermostatTemperature,
        ThermostatFanMode,
        ThermostatMode,
        ThermostatOperatingState,
        Valve,
        Voltage,
        Volume,
        ZWaveThermostat,
    }
}
