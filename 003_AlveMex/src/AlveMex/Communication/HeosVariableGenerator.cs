using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Builds the variables of a HEOS player; the device id is the player id (pid) and each
    /// variable reads one attribute the player reports.
    /// </summary>
    class HeosVariableGenerator : MediaPlayerVariableGenerator
    {
        private AlveMex.Data.HeosVariable CreateHeosVariable(Device device, HeosAttribute attribute)
        {
            return new AlveMex.Data.HeosVariable { Identifier = device.Id, Attribute = attribute };
        }

        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
        {
            // The player reports mute as "true"/"false".
            return CreateRemappedMuteVariable(CreateHeosVariable(device, HeosAttribute.mute));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            return CreateHeosVariable(device, HeosAttribute.volume);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            return CreateRemappedPlaybackStatusVariable(CreateHeosVariable(device, HeosAttribute.playback));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            // Play, pause, stop, next and previous all go through the playback attribute.
            return CreateRemappedPlaybackStatusVariable(CreateHeosVariable(device, HeosAttribute.playback));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // The player lists its playback actions and play modes itself (see HeosPlayer).
            return CreateRemappedSupportedPlaybackRepeatModesVariable(
                CreateHeosVariable(device, HeosAttribute.playback_actions),
                CreateHeosVariable(device, HeosAttribute.play_modes));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            // Shuffle is reported as "on"/"off".
            return CreateRemappedShuffleVariable(CreateHeosVariable(device, HeosAttribute.shuffle));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            // Repeat is reported as "all", "one" or "off" (the "on_" prefix is dropped).
            return CreateRemappedRepeatVariable(CreateHeosVariable(device, HeosAttribute.repeat));
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackTimeVariable(Device device)
        {
            return CreateHeosVariable(device, HeosAttribute.track_time);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device)
        {
            return CreateHeosVariable(device, HeosAttribute.track_duration);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            return CreateHeosVariable(device, HeosAttribute.track);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            return CreateHeosVariable(device, HeosAttribute.album);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            return CreateHeosVariable(device, HeosAttribute.artist);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            return CreateHeosVariable(device, HeosAttribute.albumart_url);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataStationVariable(Device device)
        {
            return CreateHeosVariable(device, HeosAttribute.station);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
        {
            return CreateHeosVariable(device, HeosAttribute.source);
        }
    }
}
