/*
 * Attribute names numbered 0 to 14 with away as 0 and so the default, and ToString() gives
 * lowercase spellings such as share_url.
 */
namespace AlveMex.Data
{
    public enum NestClientAttribute
    {
        away,
        battery_level,
        cooling_setpoint,
        heating_setpoint,
        humidity,
        hvac_mode,
        hvac_state,
        is_streaming,
        snapshot_type,
        snapshot_url,
        stream,
        temperature,
        mute_microphone,
        share_url,
        is_online,
    }
}
