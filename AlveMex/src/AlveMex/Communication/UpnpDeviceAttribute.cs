/*
 * Lists attribute keys as lowercase snake_case members; level and power come first and are set
 * apart by a blank line from the transport, track, play-mode, volume and source keys.
 */
namespace AlveMex.Communication
{
    internal enum UpnpDeviceAttribute
    {
        level,
        power,

        av_transport_uri,
        current_play_mode,
        current_track,
        current_track_album,
        current_track_album_art_uri,
        current_track_creator,
        current_track_duration,
        /// <summary>
        /// Members have no explicit values, so inserting one shifts the number of every member
        /// after it.
        /// </summary>
        current_track_duration_total_seconds,
        current_track_title,
        current_transport_actions,
        current_valid_play_modes,
        mute,
        mute_alternate,
        next,
        number_of_tracks,
        pause,
        play,
        playback,
        previous,
        record,
        relative_time_position,
        relative_time_position_total_seconds,
        repeat,
        shuffle,
        stop,
        transport_state,
        volume,
        source,
        transport_status,
        artwork,
        fade_mode,
    }
}
