/*
 * Names the Lyric thermostat attributes as enum members; ToString returns these exact names, so
 * renaming one changes any text built from it.
 */
namespace AlveMex.Communication
{
    internal enum LyricThermostatAttribute
    {
        auto_changeover,
        fan_mode,
        hvac_mode,
        heat_setpoint,
        cool_setpoint,
        indoor_humidity,
        indoor_temperature,
        outdoor_temperature,
        away,
        setpoint_state,
        operating_state,
        hold_activity,
        hold_end_time,
    }
}
