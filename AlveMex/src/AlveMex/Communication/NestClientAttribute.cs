/*
 * Names the Nest attributes; ToString yields these exact lowercase names.
 */
namespace AlveMex.Communication
{
    internal enum NestClientAttribute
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
