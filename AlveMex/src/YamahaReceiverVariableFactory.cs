/*
 * Creates the variables a receiver device exposes, one method per feature, by turning the device's
 * Id into a number with ParseInt and choosing the YamahaReceiverAttribute numbered to match. Most
 * features know indexes 1 to 4 and keep the index 1 attribute for any other number, so they never
 * return null; the two sound mode features exist only for index 1 and return null otherwise. For
 * shuffle, repeat mode, playback status, color, color temperature and the supported command set,
 * the raw variable goes to a base class Map helper and that helper's result is returned.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;

internal sealed class YamahaReceiverVariableFactory : DeviceVariableFactory
{
    /// <summary>
    /// Most methods here follow one pattern: the local starts at the index 1 attribute and the
    /// switch only replaces it for 2 to 4. An Id that ParseInt turns into 3 yields VolumeDb3; one
    /// that becomes 0 or 7 matches no case and yields a variable on VolumeDb1, not null.
    /// </summary>
    protected override BaseDeviceVariable CreateVolumeDecibel(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.VolumeDb1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                // Reassigns the value the local already holds; dropping this case changes nothing,
                // but dropping the initializer above would not compile, since unmatched indexes
                // would leave the local unassigned.
                attribute = YamahaReceiverAttribute.VolumeDb1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.VolumeDb2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.VolumeDb3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.VolumeDb4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Only index 1 has a sound mode attribute, so any other index, such as 2, returns null and the
    /// device gets no sound mode variable.
    /// </summary>
    protected override BaseDeviceVariable CreateSoundMode(Device p_Device)
    {
        // No initial value is needed: the only path that reaches the return below runs through
        // case 1, and the default branch leaves the method first.
        YamahaReceiverAttribute attribute;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.SoundMode1;
                break;
            default:
                return null;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Same rule as CreateSoundMode: index 1 maps to SupportedSoundModes1 and any other index
    /// returns null.
    /// </summary>
    protected override BaseDeviceVariable CreateSupportedSoundModes(Device p_Device)
    {
        YamahaReceiverAttribute attribute;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.SupportedSoundModes1;
                break;
            default:
                return null;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Indexes 1 to 4 select Bass1 to Bass4; any other index keeps Bass1, and the variable is
    /// returned without mapping.
    /// </summary>
    protected override BaseDeviceVariable CreateBass(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Bass1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Bass1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Bass2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Bass3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Bass4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Treble1 to Treble4 by index, Treble1 otherwise, returned without mapping.
    /// </summary>
    protected override BaseDeviceVariable CreateTreble(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Treble1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Treble1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Treble2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Treble3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Treble4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Shuffle1 to Shuffle4 by index, Shuffle1 otherwise; the caller receives what MapShuffle
    /// returns for the raw variable, not the raw variable itself.
    /// </summary>
    protected override BaseDeviceVariable CreatePlaybackShuffle(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Shuffle1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Shuffle1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Shuffle2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Shuffle3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Shuffle4;
                break;
        }

        var variable = new YamahaReceiverVariable { Attribute = attribute };
        return MapShuffle(variable);
    }

    /// <summary>
    /// Declared to return RemappedVariable, so the plain variable cannot be returned directly and
    /// MapColor supplies the result. Index 2 gives Color2; index 9 falls back to Color1.
    /// </summary>
    protected override RemappedVariable CreateColor(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Color1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Color1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Color2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Color3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Color4;
                break;
        }

        var variable = new YamahaReceiverVariable { Attribute = attribute };
        return MapColor(variable);
    }

    /// <summary>
    /// Volume1 to Volume4 by index, Volume1 otherwise; separate from CreateVolumeDecibel, which
    /// binds the same indexes to the VolumeDb attributes instead.
    /// </summary>
    protected override BaseDeviceVariable CreateVolume(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Volume1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Volume1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Volume2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Volume3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Volume4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Repeat1 to Repeat4 by index, Repeat1 otherwise, then converted through MapRepeatMode before
    /// it is returned.
    /// </summary>
    protected override BaseDeviceVariable CreatePlaybackRepeatMode(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Repeat1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Repeat1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Repeat2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Repeat3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Repeat4;
                break;
        }

        var variable = new YamahaReceiverVariable { Attribute = attribute };
        return MapRepeatMode(variable);
    }

    /// <summary>
    /// PlaybackStatus1 to PlaybackStatus4 by index, PlaybackStatus1 otherwise, then passed through
    /// MapPlaybackStatus.
    /// </summary>
    protected override BaseDeviceVariable CreatePlaybackStatus(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.PlaybackStatus1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.PlaybackStatus1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.PlaybackStatus2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.PlaybackStatus3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.PlaybackStatus4;
                break;
        }

        var variable = new YamahaReceiverVariable { Attribute = attribute };
        return MapPlaybackStatus(variable);
    }

    /// <summary>
    /// Album1 to Album4 by index, Album1 otherwise, returned unmapped; the track metadata methods
    /// below follow this same shape.
    /// </summary>
    protected override BaseDeviceVariable CreateTrackAlbum(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Album1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Album1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Album2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Album3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Album4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// AlbumArtUri1 to AlbumArtUri4 by index, AlbumArtUri1 when the index is outside 1 to 4.
    /// </summary>
    protected override BaseDeviceVariable CreateTrackAlbumArtUri(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.AlbumArtUri1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.AlbumArtUri1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.AlbumArtUri2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.AlbumArtUri3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.AlbumArtUri4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Artist1 to Artist4 by index, Artist1 otherwise.
    /// </summary>
    protected override BaseDeviceVariable CreateTrackArtist(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Artist1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Artist1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Artist2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Artist3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Artist4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Input1 to Input4 by index, Input1 otherwise, returned as a plain variable with no mapping.
    /// </summary>
    protected override BaseDeviceVariable CreateInputSource(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Input1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Input1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Input2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Input3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Input4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Source1 to Source4 by index, Source1 otherwise; these are distinct from the Input attributes
    /// chosen by CreateInputSource.
    /// </summary>
    protected override BaseDeviceVariable CreateTrackSource(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Source1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Source1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Source2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Source3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Source4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Title1 to Title4 by index, Title1 otherwise.
    /// </summary>
    protected override BaseDeviceVariable CreateTrackTitle(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.Title1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.Title1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.Title2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.Title3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.Title4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// MediaCommand1 to MediaCommand4 by index, MediaCommand1 otherwise; this is the single command
    /// variable, while CreateSupportedMediaCommands builds the list of command names.
    /// </summary>
    protected override BaseDeviceVariable CreateMediaCommand(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.MediaCommand1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.MediaCommand1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.MediaCommand2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.MediaCommand3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.MediaCommand4;
                break;
        }

        return new YamahaReceiverVariable { Attribute = attribute };
    }

    /// <summary>
    /// Combines a play variable, a pause variable and a list of command names through
    /// MapControlVariables. Every index gets the six power, volume and mute names; index 1 alone
    /// adds fifteen menu, navigation and mode names, 21 in all, while indexes 2 to 4 keep six and
    /// only swap in their own PlayControl attributes.
    /// </summary>
    protected override BaseDeviceVariable CreateSupportedMediaCommands(Device p_Device)
    {
        // Both start at the index 1 attributes, so an index outside 1 to 4 ends up with index 1
        // play and pause controls but, since no case extends the list for it, only the six base
        // names.
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.PlayControlPlay1;
        YamahaReceiverAttribute attribute2 = YamahaReceiverAttribute.PlayControlPause1;

        // A new list is built on every call, so names added for index 1 never carry over into
        // another device's list.
        List<string> commands = new List<string>
        {
            "PowerOff",
            "PowerOn",
            "PowerToggle",
            "VolumeUp",
            "VolumeDown",
            "Mute"
        };

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.PlayControlPlay1;
                attribute2 = YamahaReceiverAttribute.PlayControlPause1;
                // Appended after the base names, so the list holds the six base names first, then
                // these fifteen.
                commands.AddRange(new[]
                {
                    "Menu",
                    "Info",
                    "Option",
                    "Setup",
                    "DirectionUp",
                    "DirectionLeft",
                    "DirectionRight",
                    "DirectionDown",
                    "Select",
                    "Back",
                    "ModeMovie",
                    "ModeMusic",
                    "ModeGame",
                    "ModePure",
                    "ModeDirect"
                });
                break;
            case 2:
                attribute = YamahaReceiverAttribute.PlayControlPlay2;
                attribute2 = YamahaReceiverAttribute.PlayControlPause2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.PlayControlPlay3;
                attribute2 = YamahaReceiverAttribute.PlayControlPause3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.PlayControlPlay4;
                attribute2 = YamahaReceiverAttribute.PlayControlPause4;
                break;
        }

        // v1 holds the play attribute and v2 the pause attribute; MapControlVariables takes them
        // in that order, ahead of the command list.
        var v1 = new YamahaReceiverVariable { Attribute = attribute };
        var v2 = new YamahaReceiverVariable { Attribute = attribute2 };

        return MapControlVariables(v1, v2, commands);
    }

    /// <summary>
    /// ColorTemperature1 to ColorTemperature4 by index, ColorTemperature1 otherwise; like
    /// CreateColor it returns a RemappedVariable, here produced by MapColorTemperature.
    /// </summary>
    protected override RemappedVariable CreateColorTemperature(Device p_Device)
    {
        YamahaReceiverAttribute attribute = YamahaReceiverAttribute.ColorTemperature1;

        switch (ParseInt(p_Device.Id))
        {
            case 1:
                attribute = YamahaReceiverAttribute.ColorTemperature1;
                break;
            case 2:
                attribute = YamahaReceiverAttribute.ColorTemperature2;
                break;
            case 3:
                attribute = YamahaReceiverAttribute.ColorTemperature3;
                break;
            case 4:
                attribute = YamahaReceiverAttribute.ColorTemperature4;
                break;
        }

        var variable = new YamahaReceiverVariable { Attribute = attribute };
        return MapColorTemperature(variable);
    }
}
