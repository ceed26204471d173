/*
 * Thirteen attribute names with auto_changeover as 0, and because fan_mode is 1 here but 0 in
 * HoneywellTccAttribute, a cast between the two enums changes the name.
 */
namespace AlveMex.Data
{
    public enum LyricThermostatAttribute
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
