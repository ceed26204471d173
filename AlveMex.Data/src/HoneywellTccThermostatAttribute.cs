/*
 * Nine attribute names identical in spelling and order to the first nine of HoneywellTccAttribute,
 * so a cast between the two keeps the same name.
 */
namespace AlveMex.Data
{
    public enum HoneywellTccThermostatAttribute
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
    }
}
