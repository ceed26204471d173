/*
 * Maps a device's numeric id to ISCP attribute names for each kind of device variable the base
 * factory asks for. Id 1 selects the main attributes, and ids 2 to 4 select the zone2 to zone4
 * attributes. Each override runs device.Id through ParseInt, picks a name such as zone2_volume,
 * and wraps it in a new IscpVariable. Some results then pass through base helpers such as
 * ToShuffleVariable or ToPowerVariable. Ids outside the known range are handled differently: sound
 * mode returns null unless the id is 1, bass and treble return null past 3, and every other kind
 * falls back to the main attribute.
 */
using AlveMex.Data;
using System.Collections.Generic;

internal sealed class IscpVariableMap : DeviceVariableFactory
{
    public IscpVariableMap()
    {
    }

    /// <summary>
    /// Only id 1 has a sound mode variable; any other value ParseInt yields, such as 2, returns
    /// null.
    /// </summary>
    protected override BaseDeviceVariable GetSoundModeVariable(Device device)
    {
        if (ParseInt(device.Id) != 1)
            return null;
        else
            return new IscpVariable()
            {
                Attribute = "sound_mode"
            };
    }

    /// <summary>
    /// Follows the same id 1 only rule as the sound mode variable.
    /// </summary>
    protected override BaseDeviceVariable GetSoundModeListVariable(Device device)
    {
        if (ParseInt(device.Id) != 1)
            return null;
        else
            return new IscpVariable()
            {
                Attribute = "sound_mode_list"
            };
    }

    /// <summary>
    /// Covers ids 1 to 3 only, so an id of 3 gives zone3_bass while an id of 4 returns null through
    /// the default branch.
    /// </summary>
    protected override BaseDeviceVariable GetBassVariable(Device device)
    {
        string str;
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_bass";
                break;
            case 2:
                str = "zone2_bass";
                break;
            case 3:
                str = "zone3_bass";
                break;
            default:
                return null;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Same range as bass: ids 1 to 3 map to main, zone2 and zone3 treble, and anything else
    /// returns null.
    /// </summary>
    protected override BaseDeviceVariable GetTrebleVariable(Device device)
    {
        string str;
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_treble";
                break;
            case 2:
                str = "zone2_treble";
                break;
            case 3:
                str = "zone3_treble";
                break;
            default:
                return null;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// The initial value equals the case 1 value, so any id outside 1 to 4 silently uses
    /// main_shuffle. The chosen variable is then wrapped by ToShuffleVariable.
    /// </summary>
    protected override BaseDeviceVariable GetShuffleVariable(Device device)
    {
        string str = "main_shuffle";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_shuffle";
                break;
            case 2:
                str = "zone2_shuffle";
                break;
            case 3:
                str = "zone3_shuffle";
                break;
            case 4:
                str = "zone4_shuffle";
                break;
        }
        IscpVariable variable = new IscpVariable() { Attribute = str };
        return ToShuffleVariable(variable);
    }

    /// <summary>
    /// Declared to return RemappedVariable, which ToMuteVariable supplies. An id of 7, for example,
    /// falls through the switch and yields main_mute.
    /// </summary>
    protected override RemappedVariable GetMuteVariable(Device device)
    {
        string str = "main_mute";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_mute";
                break;
            case 2:
                str = "zone2_mute";
                break;
            case 3:
                str = "zone3_mute";
                break;
            case 4:
                str = "zone4_mute";
                break;
        }
        IscpVariable variable = new IscpVariable() { Attribute = str };
        return ToMuteVariable(variable);
    }

    /// <summary>
    /// Volume is returned unwrapped. An id of 2 gives zone2_volume, and an unmatched id gives
    /// main_volume.
    /// </summary>
    protected override BaseDeviceVariable GetVolumeVariable(Device device)
    {
        string str = "main_volume";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_volume";
                break;
            case 2:
                str = "zone2_volume";
                break;
            case 3:
                str = "zone3_volume";
                break;
            case 4:
                str = "zone4_volume";
                break;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Unmatched ids fall back to main_repeat before ToRepeatVariable wraps the result.
    /// </summary>
    protected override BaseDeviceVariable GetRepeatVariable(Device device)
    {
        string str = "main_repeat";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_repeat";
                break;
            case 2:
                str = "zone2_repeat";
                break;
            case 3:
                str = "zone3_repeat";
                break;
            case 4:
                str = "zone4_repeat";
                break;
        }
        IscpVariable variable = new IscpVariable() { Attribute = str };
        return ToRepeatVariable(variable);
    }

    /// <summary>
    /// The raw playback variable is converted by ToPlaybackStatusVariable, with main_playback as
    /// the fallback.
    /// </summary>
    protected override BaseDeviceVariable GetPlaybackVariable(Device device)
    {
        string str = "main_playback";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_playback";
                break;
            case 2:
                str = "zone2_playback";
                break;
            case 3:
                str = "zone3_playback";
                break;
            case 4:
                str = "zone4_playback";
                break;
        }
        IscpVariable variable = new IscpVariable() { Attribute = str };
        return ToPlaybackStatusVariable(variable);
    }

    /// <summary>
    /// Unmatched ids read main_album.
    /// </summary>
    protected override BaseDeviceVariable GetAlbumVariable(Device device)
    {
        string str = "main_album";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_album";
                break;
            case 2:
                str = "zone2_album";
                break;
            case 3:
                str = "zone3_album";
                break;
            case 4:
                str = "zone4_album";
                break;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Unmatched ids read main_albumart_url.
    /// </summary>
    protected override BaseDeviceVariable GetAlbumArtUrlVariable(Device device)
    {
        string str = "main_albumart_url";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_albumart_url";
                break;
            case 2:
                str = "zone2_albumart_url";
                break;
            case 3:
                str = "zone3_albumart_url";
                break;
            case 4:
                str = "zone4_albumart_url";
                break;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Unmatched ids read main_artist.
    /// </summary>
    protected override BaseDeviceVariable GetArtistVariable(Device device)
    {
        string str = "main_artist";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_artist";
                break;
            case 2:
                str = "zone2_artist";
                break;
            case 3:
                str = "zone3_artist";
                break;
            case 4:
                str = "zone4_artist";
                break;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Unmatched ids read main_track_duration.
    /// </summary>
    protected override BaseDeviceVariable GetTrackDurationVariable(Device device)
    {
        string str = "main_track_duration";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_track_duration";
                break;
            case 2:
                str = "zone2_track_duration";
                break;
            case 3:
                str = "zone3_track_duration";
                break;
            case 4:
                str = "zone4_track_duration";
                break;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Unmatched ids read main_track_time.
    /// </summary>
    protected override BaseDeviceVariable GetTrackTimeVariable(Device device)
    {
        string str = "main_track_time";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_track_time";
                break;
            case 2:
                str = "zone2_track_time";
                break;
            case 3:
                str = "zone3_track_time";
                break;
            case 4:
                str = "zone4_track_time";
                break;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Unmatched ids read main_source. The input source variable below reuses this method.
    /// </summary>
    protected override BaseDeviceVariable GetSourceVariable(Device device)
    {
        string str = "main_source";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_source";
                break;
            case 2:
                str = "zone2_source";
                break;
            case 3:
                str = "zone3_source";
                break;
            case 4:
                str = "zone4_source";
                break;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Input source and source resolve to the same attribute for every id, so they share one name
    /// rather than having a separate input attribute.
    /// </summary>
    protected override BaseDeviceVariable GetInputSourceVariable(Device device)
    {
        return GetSourceVariable(device);
    }

    /// <summary>
    /// Unmatched ids read main_track.
    /// </summary>
    protected override BaseDeviceVariable GetTrackVariable(Device device)
    {
        string str = "main_track";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_track";
                break;
            case 2:
                str = "zone2_track";
                break;
            case 3:
                str = "zone3_track";
                break;
            case 4:
                str = "zone4_track";
                break;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Unmatched ids read main_media_command.
    /// </summary>
    protected override BaseDeviceVariable GetMediaCommandVariable(Device device)
    {
        string str = "main_media_command";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_media_command";
                break;
            case 2:
                str = "zone2_media_command";
                break;
            case 3:
                str = "zone3_media_command";
                break;
            case 4:
                str = "zone4_media_command";
                break;
        }
        return new IscpVariable()
        {
            Attribute = str
        };
    }

    /// <summary>
    /// Builds two variables, the actions and the play modes, plus the list of action names the zone
    /// supports, and passes all three to ToPlaybackActionsVariable.
    /// </summary>
    protected override BaseDeviceVariable GetPlaybackActionsVariable(Device device)
    {
        string attribute = "main_playback_actions";
        string playModes = "main_play_modes";
        // These six actions are offered for every id.
        List<string> actions = new List<string>() { "PowerOff", "PowerOn", "PowerToggle", "VolumeUp", "VolumeDown", "Mute" };
        switch (ParseInt(device.Id))
        {
            case 1:
            {
                attribute = "main_playback_actions";
                playModes = "main_play_modes";
                // Only id 1 appends these 17 navigation and mode actions, giving the main zone 23
                // actions in total.
                var extraActions = new string[]{
                    "Home", "Info", "Option", "Setup", "DirectionUp",
                    "DirectionLeft", "DirectionRight", "DirectionDown",
                    "Select", "Back", "ModeMovie", "ModeMusic", "ModeGame", "ModePure",
                    "ModeDirect", "ModeUp", "ModeDown" };
                actions.AddRange(extraActions);
                break;
            }

            // Zones 2 to 4 change only the attribute names and keep the six base actions.
            case 2:
            {
                attribute = "zone2_playback_actions";
                playModes = "zone2_play_modes";
                break;
            }

            case 3:
            {
                attribute = "zone3_playback_actions";
                playModes = "zone3_play_modes";
                break;
            }

            case 4:
            {
                attribute = "zone4_playback_actions";
                playModes = "zone4_play_modes";
                break;
            }
        }
        var actionsVariable = new IscpVariable() { Attribute = attribute };
        var playModesVariable = new IscpVariable() { Attribute = playModes };
        // An id outside 1 to 4 keeps the main attribute names but, having skipped case 1, carries
        // only the six base actions.
        return ToPlaybackActionsVariable(actionsVariable, playModesVariable, actions);
    }

    /// <summary>
    /// Returns a RemappedVariable from ToPowerVariable. An id outside 1 to 4 falls back to
    /// main_power.
    /// </summary>
    protected override RemappedVariable GetPowerVariable(Device device)
    {
        string str = "main_power";
        switch (ParseInt(device.Id))
        {
            case 1:
                str = "main_power";
                break;
            case 2:
                str = "zone2_power";
                break;
            case 3:
                str = "zone3_power";
                break;
            case 4:
                str = "zone4_power";
                break;
        }
        IscpVariable variable = new IscpVariable() { Attribute = str };
        return ToPowerVariable(variable);
    }
}
