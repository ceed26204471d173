using AlveMex.Data;

/// <summary>
/// Builds one HeosVariable per device feature, keyed by device id and attribute. Mute, volume,
/// source, transport, volume pair and player go through wrapping helpers, and the rest are returned
/// bare.
/// </summary>
internal sealed class HeosVariableFactory : DeviceVariableFactory
{
    public HeosVariableFactory()
    {
    }

    protected override BaseDeviceVariable CreateMuteVariable(Device device)
    {
        HeosVariable variable = new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Mute };
        // Mute is exposed as a toggle.
        return AsToggle(variable);
    }

    protected override RemappedVariable CreateRemappedPlayerVariable(Device device)
    {
        HeosVariable variable = new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Transport };
        // Transport is wrapped as a player remap.
        return AsPlayerRemap(variable);
    }

    protected override BaseDeviceVariable CreateInputVariable(Device device)
    {
        return new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Input };
    }

    protected override BaseDeviceVariable CreateVolumeVariable(Device device)
    {
        HeosVariable variable = new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Volume };
        // Volume is exposed as a level.
        return AsLevel(variable);
    }

    protected override BaseDeviceVariable CreateSourceVariable(Device device)
    {
        HeosVariable variable = new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Source };
        return AsSource(variable);
    }

    protected override BaseDeviceVariable CreatePlayerStateVariable(Device device)
    {
        return new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.PlayState };
    }

    protected override BaseDeviceVariable CreateNowPlayingVariable(Device device)
    {
        return new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.NowPlayingMedia };
    }

    protected override BaseDeviceVariable CreateQueueVariable(Device device)
    {
        return new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Queue };
    }

    protected override BaseDeviceVariable CreateGroupVariable(Device device)
    {
        return new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Group };
    }

    protected override BaseDeviceVariable CreateShuffleVariable(Device device)
    {
        return new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Shuffle };
    }

    protected override BaseDeviceVariable CreateRepeatVariable(Device device)
    {
        return new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Repeat };
    }

    protected override BaseDeviceVariable CreateSoundModeVariable(Device device)
    {
        return new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.SoundMode };
    }

    protected override BaseDeviceVariable CreateEqVariable(Device device)
    {
        return new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Equalizer };
    }

    protected override BaseDeviceVariable CreateDefaultSourceVariable(Device device)
    {
        // The default source is built exactly like the source, as a new instance on each call.
        return CreateSourceVariable(device);
    }

    protected override BaseDeviceVariable CreateVolumePairVariable(Device device)
    {
        HeosVariable up = new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.VolumeUp };
        HeosVariable down = new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.VolumeDown };
        // Separate up and down variables, with null as the third argument.
        return AsVolumePair(up, down, null);
    }

    protected override RemappedVariable CreateRemappedIdVariable(Device device)
    {
        HeosVariable variable = new HeosVariable { Identifier = device.Id, Attribute = HeosAttribute.Player };
        // The player attribute is wrapped as an id remap.
        return AsIdRemap(variable);
    }
}
