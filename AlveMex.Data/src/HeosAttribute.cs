/*
 * Twenty-one attribute names numbered 0 to 20 with album as 0, and ToString() returns lowercase
 * underscored names such as zone1_active, so renaming a member changes that text.
 */
namespace AlveMex.Data
{
    public enum HeosAttribute
    {
        album,
        albumart_url,
        artist,
        feedback,
        mute,
        play_modes,
        playback,
        playback_actions,
        power,
        repeat,
        shuffle,
        sound_mode,
        source,
        station,
        track,
        track_duration,
        track_time,
        volume,
        zone1_active,
        zone2_active,
        zone3_active,
    }
}
