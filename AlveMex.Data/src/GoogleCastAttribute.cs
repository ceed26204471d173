/*
 * Fifteen media attribute names numbered 0 to 14 in declaration order, with AudioTrackDataAlbum as
 * 0 and the default, and ToString() returns each name as written, so reordering members changes
 * the numbers of every member that follows.
 */
namespace AlveMex.Data
{
    public enum GoogleCastAttribute
    {
        AudioTrackDataAlbum,
        AudioTrackDataAlbumArtUri,
        AudioTrackDataArtist,
        AudioTrackDataDuration,
        AudioTrackDataSource,
        AudioTrackDataTitle,
        GroupCommand,
        MediaCommand,
        Mute,
        PlaybackRepeat,
        PlaybackShuffle,
        PlaybackStatus,
        PlaybackTime,
        SupportedMediaCommands,
        Volume,
    }
}
