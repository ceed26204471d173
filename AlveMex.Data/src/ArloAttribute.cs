/*
 * Lists attribute names as enum members numbered 0 to 11 in order, and ToString() returns each
 * name exactly as written, such as snapshot_url.
 */
namespace AlveMex.Data
{
    public enum ArloAttribute
    {
        audio_detected,
        battery_level,
        is_online,
        is_streaming,
        mode,
        motion_detected,
        siren_state,
        snapshot_request,
        snapshot_time,
        snapshot_type,
        snapshot_url,
        video_url,
    }
}
