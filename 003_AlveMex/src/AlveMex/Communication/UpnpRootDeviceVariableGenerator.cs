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
        protected override RemappedVariable CreateSwitchVariable(Device device)
        {
            var state = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.SwitchPowerStatus };
            RemappedVariable remappedVariable = new RemappedVariable(state);

            // The switch state is 0 or 1 and is shown as Off or On.
            remappedVariable.AddMapping("0", "Off");
            remappedVariable.AddMapping("1", "On");

            return remappedVariable;
        }

        protected override BaseDeviceVariable CreateLevelVariable(Device device)
        {
            var loadLevel = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.LoadLevelStatus };
            return loadLevel;
        }

        protected override BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            var playMode = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.ShufflePlayMode };
            return CreateRemappedShuffleVariable(playMode);
        }

        protected override RemappedVariable CreateMuteVariable(Device device)
        {
            var mute = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.Mute };
            return CreateRemappedMuteVariable(mute);
        }

        protected override BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            var volume = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.Volume };
            return volume;
        }

        protected override BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            var playMode = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.CurrentPlayMode };
            return CreateRemappedRepeatVariable(playMode);
        }

        protected override BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            var transportState = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.CurrentTransportState };
            return CreateRemappedPlaybackStatusVariable(transportState);
        }

        protected override BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            var album = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.CurrentAlbum };
            return album;
        }

        protected override BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            var albumArtUri = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.CurrentAlbumArtUri };
            return albumArtUri;
        }

        protected override BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            var artist = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.CurrentArtist };
            return artist;
        }

        protected override BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device)
        {
            var duration = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.CurrentTrackDuration };
            return duration;
        }

        protected override BaseDeviceVariable CreatePlaybackTimeVariable(Device device)
        {
            var time = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.RelativeTimePosition };
            return time;
        }

        protected override BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            var title = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.CurrentTrackMetaData };
            return title;
        }

        protected override BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            // Media commands share the transport state variable with playback status.
            return CreatePlaybackStatusVariable(device);
        }

        protected override BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // The repeat and shuffle mode lists are read from these two attributes as given; no
            // third list is passed.
            var playbackRepeatModes = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.PossiblePlaybackStorageMedia };
            var shuffleRepeatModes = new Data.UpnpDeviceVariable { Id = device.Id, Attribute = UpnpDeviceAttribute.PossibleRecordQualityModes };

            return CreateRemappedSupportedPlaybackRepeatModesVariable(playbackRepeatModes, shuffleRepeatModes, null);
        }
    }
}
