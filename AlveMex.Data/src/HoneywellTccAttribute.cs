/*
 * Twelve attribute names whose first nine match HoneywellTccThermostatAttribute in name and order,
 * so those nine share the numbers 0 to 8.
 */
namespace AlveMex.Data
{
    public enum HoneywellTccAttribute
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
        hold_end_time,
    }
}
