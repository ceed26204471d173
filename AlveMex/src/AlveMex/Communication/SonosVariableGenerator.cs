using AlveMex.Data;
using System;

namespace AlveMex.Communication
{
    /// <summary>
    /// Maps the generic media player variables onto the player_ attributes of one Sonos player.
    /// </summary>
    class SonosVariableGenerator : MediaPlayerVariableGenerator
    {
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            var playMode = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_shuffle };
            return CreateRemappedShuffleVariable(playMode);
        }

        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
        {
            var mute = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_mute };
            return CreateRemappedMuteVariable(mute);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            var volume = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_volume };
            return volume;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            var playMode = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_repeat };
            return CreateRemappedRepeatVariable(playMode);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            var transportState = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_playback };
            return CreateRemappedPlaybackStatusVariable(transportState);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            var album = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_album };
            return album;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            var albumArtUri = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_albumart_url };
            return albumArtUri;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            var artist = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_artist };
            return artist;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device)
        {
            var duration = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.current_track_duration };
            return duration;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackTimeVariable(Device device)
        {
            var time = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.relative_time_position };
            return time;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            var title = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_track };
            return title;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            // Media commands share the transport state variable with playback status.
            return CreatePlaybackStatusVariable(device);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // The repeat and shuffle mode lists are read from these two attributes as given; no
            // third list is passed.
            var playbackRepeatModes = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_playback_actions };
            var shuffleRepeatModes = new Data.SonosVariable { Id = device.Id, Attribute = Data.SonosAttribute.player_play_modes };

            return CreateRemappedSupportedPlaybackRepeatModesVariable(playbackRepeatModes, shuffleRepeatModes, null);
        }
    }
}
