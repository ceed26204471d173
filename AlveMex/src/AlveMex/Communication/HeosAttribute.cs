/*
 * Names player attributes such as volume, track and zone activity; members carry no explicit
 * numbers, so inserting one shifts every later value.
 */
namespace AlveMex.Communication
{
    enum HeosAttribute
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
        zone3_active
    }
}
