using AlveMex.Data;

namespace AlveMex.Communication;

/// <summary>
/// Builds one HeosVariable per device feature, keyed by device id (the player's pid) and attribute.
/// Shuffle, mute, repeat, playback status, supported commands and power go through the remapping
/// helpers, and the rest are returned bare.
/// </summary>
internal sealed class HeosVariableGenerator : MediaPlayerVariableGenerator
{
    public HeosVariableGenerator()
    {
    }

    protected override Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
    {
        Data.HeosVariable variable = new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.shuffle };
        // Shuffle is exposed as a toggle ("on"/"off" as Enabled/Disabled).
        return CreateRemappedShuffleVariable(variable);
    }

    protected override Data.RemappedVariable CreateMuteVariable(Device device)
    {
        Data.HeosVariable variable = new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.mute };
        // The player reports mute as "true"/"false".
        return CreateRemappedMuteVariable(variable);
    }

    protected override Data.BaseDeviceVariable CreateVolumeVariable(Device device)
    {
        return new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.volume };
    }

    protected override Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
    {
        Data.HeosVariable variable = new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.repeat };
        // Repeat is exposed as a mode ("all", "one" or "off").
        return CreateRemappedRepeatVariable(variable);
    }

    protected override Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
    {
        Data.HeosVariable variable = new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.playback };
        return CreateRemappedPlaybackStatusVariable(variable);
    }

    protected override Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
    {
        return new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.album };
    }

    protected override Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
    {
        return new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.albumart_url };
    }

    protected override Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
    {
        return new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.artist };
    }

    protected override Data.BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device)
    {
        return new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.track_duration };
    }

    protected override Data.BaseDeviceVariable CreatePlaybackTimeVariable(Device device)
    {
        return new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.track_time };
    }

    protected override Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
    {
        return new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.track };
    }

    protected override Data.BaseDeviceVariable CreateAudioTrackDataStationVariable(Device device)
    {
        return new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.station };
    }

    protected override Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
    {
        return new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.source };
    }

    protected override Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
    {
        // Media commands are built exactly like the playback status, as a new instance on each call.
        return CreatePlaybackStatusVariable(device);
    }

    protected override Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
    {
        Data.HeosVariable up = new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.playback_actions };
        Data.HeosVariable down = new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.play_modes };
        // Separate playback-action and play-mode variables, with null as the third argument.
        return CreateRemappedSupportedPlaybackRepeatModesVariable(up, down, null);
    }

    protected override Data.RemappedVariable CreateSwitchVariable(Device device)
    {
        Data.HeosVariable variable = new Data.HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.power };
        // The power attribute is wrapped as a switch ("standby" shows as Off).
        return CreateRemappedSwitchPowerVariable(variable);
    }
}
