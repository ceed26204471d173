using AlveMex.Data;
using System;

namespace AlveMex.Communication
{
    /// <summary>
    /// Maps the generic media player and light variables onto UPnP state variables of one child
    /// device.
    /// </summary>
    class UpnpRootDeviceVariableGenerator : MediaPlayerVariableGenerator
    {
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            // device.Id links the variable to one child. Initialize builds children only for ids
            // it finds in the device description with a supported type, so a variable whose id is
            // not found there gets no child.
            var state = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.power };
            AlveMex.Data.RemappedVariable remappedVariable = new AlveMex.Data.RemappedVariable(state);

            // The switch state is 0 or 1 and is shown as Off or On.
            remappedVariable.AddMapping("0", "Off");
            remappedVariable.AddMapping("1", "On");

            return remappedVariable;
        }

        /// <summary>
        /// The light level is returned without remapping, so the view gets the attribute's value as
        /// it is.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            var loadLevel = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.level };
            return loadLevel;
        }

        /// <summary>
        /// Shuffle reads the shuffle attribute, while repeat (below) reads current_play_mode, so
        /// the two settings come from different attributes.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            var playMode = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.shuffle };
            return CreateRemappedShuffleVariable(playMode);
        }

        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
        {
            var mute = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.mute };
            return CreateRemappedMuteVariable(mute);
        }

        /// <summary>
        /// Volume, like level, is returned without a mapping wrapper.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            var volume = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.volume };
            return volume;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            var playMode = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.current_play_mode };
            return CreateRemappedRepeatVariable(playMode);
        }

        /// <summary>
        /// CreateMediaCommandVariable also calls this method, so changing the attribute or
        /// remapping here changes both variables.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            var transportState = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.transport_state };
            return CreateRemappedPlaybackStatusVariable(transportState);
        }

        /// <summary>
        /// Each track field has its own attribute: album, album art URI, artist (from
        /// current_track_creator), duration and title. All are returned without remapping.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            var album = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.current_track_album };
            return album;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            var albumArtUri = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.current_track_album_art_uri };
            return albumArtUri;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            var artist = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.current_track_creator };
            return artist;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device)
        {
            var duration = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.current_track_duration };
            return duration;
        }

        /// <summary>
        /// Playback time comes from relative_time_position and is returned as the device reports
        /// it.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackTimeVariable(Device device)
        {
            var time = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.relative_time_position };
            return time;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            var title = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.current_track_title };
            return title;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            // Media commands share the transport state variable with playback status.
            return CreatePlaybackStatusVariable(device);
        }

        /// <summary>
        /// The variable names don't match their attributes: playbackRepeatModes holds
        /// current_transport_actions and shuffleRepeatModes holds current_valid_play_modes. Go by
        /// the attributes when changing this method.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // The repeat and shuffle mode lists are read from these two attributes as given; no
            // third list is passed.
            var playbackRepeatModes = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.current_transport_actions };
            var shuffleRepeatModes = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = Data.UpnpDeviceAttribute.current_valid_play_modes };

            return CreateRemappedSupportedPlaybackRepeatModesVariable(playbackRepeatModes, shuffleRepeatModes, null);
        }
    }
}
