/*
 * Names the Honeywell TCC thermostat attributes (modes, setpoints, humidity, temperatures, hold
 * settings) as enum members.
 */
namespace AlveMex.Communication
{
    internal enum HoneywellTccAttribute
    {
        fan_mode,
        hvac_mode,
        heat_setpoint,
        cool_setpoint,
        setpoint_state,
        indoor_humidity,
        indoor_temperature,
        outdoor_humidity,
        outdoor_temperature,
        equipment_output_status,
        hold_activity,
        hold_end_time
    }
}
