/*
 * Turns a media-player device into the zone-specific attribute names of a receiver, with one
 * override for each capability of the base MediaPlayerVariableGenerator. Each override converts
 * the device id with ConvertToInt, picks a name of the form main_x or zoneN_x, and wraps it in a
 * new IscpVariable. Shuffle, repeat, playback status, mute, power and the supported-command list
 * are then handed to base remapping helpers, while volume, track data and sound mode are returned
 * unwrapped. Sound mode, its list, bass and treble return null for zones that lack them, but every
 * other capability falls back to the main zone. The class keeps no fields, so the overrides share
 * no state and can be called in any order.
 */
namespace AlveMex.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using AlveMex.Data;
    using MediaPlayerCommands = AlveMex.Data.MediaCommand;

    /// <summary>
    /// Maps each receiver zone, taken from the device id, to the attribute names of that zone; ids
    /// 1 to 4 are main, zone2, zone3 and zone4.
    /// </summary>
    internal class IscpVariableGenerator : MediaPlayerVariableGenerator
    {
        /// <summary>
        /// The result is a bare IscpVariable with no remapping wrapper, so the receiver's
        /// sound-mode value reaches the caller unchanged.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSoundModeVariable(Device device)
        {
            // Left unassigned on purpose: every path either sets it or returns, which satisfies C#
            // definite assignment without a misleading default.
            string attribute;
            // Only the main zone (id 1) gets a sound mode; any other zone returns null, so callers
            // must handle a missing variable.
            if (this.ConvertToInt(device.Id) == 1)
            {
                attribute = "sound_mode";
            }
            else
            {
                return null;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Same rule as the sound mode: the list of modes exists for id 1 only, other ids return
        /// null.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSoundModesVariable(Device device)
        {
            string attribute;
            // Each override converts the id on its own; nothing is cached between calls, so a
            // changed id is picked up on the next call.
            if (this.ConvertToInt(device.Id) == 1)
            {
                attribute = "sound_mode_list";
            }
            else
            {
                return null;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Bass covers ids 1 to 3 only; id 4 or any other value returns null rather than falling
        /// back to the main zone.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateBassVariable(Device device)
        {
            string attribute;
            // For example, an id that converts to 2 selects "zone2_bass", and one that converts to
            // 4 falls through to the default branch and yields null.
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_bass";
                    break;
                case 2:
                    attribute = "zone2_bass";
                    break;
                case 3:
                    attribute = "zone3_bass";
                    break;
                // Zone 4 lands here too, so a fourth-zone device gets no bass control even though
                // it has volume and mute.
                default:
                    return null;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Treble follows the bass rule: ids 1 to 3, null for anything else.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateTrebleVariable(Device device)
        {
            string attribute;
            // Same lookup as bass: a converted 3 gives "zone3_treble", and 4 or anything else
            // gives null.
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_treble";
                    break;
                case 2:
                    attribute = "zone2_treble";
                    break;
                case 3:
                    attribute = "zone3_treble";
                    break;
                // Returning here skips object creation, so callers get null rather than a variable
                // with an empty attribute.
                default:
                    return null;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Unlike bass and treble, shuffle covers all four zones and never yields a null attribute
        /// name.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            // The initial value is the fallback, so an id outside 1 to 4 silently drives the main
            // zone instead of returning null.
            var attribute = "main_shuffle";
            // Case 1 assigns the same value as the initial one, so id 1 and any unrecognized id
            // end up with identical attributes.
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_shuffle";
                    break;
                case 2:
                    attribute = "zone2_shuffle";
                    break;
                case 3:
                    attribute = "zone3_shuffle";
                    break;
                case 4:
                    attribute = "zone4_shuffle";
                    break;
            }

            // A fresh IscpVariable is built on every call, so no two devices share an instance.
            AlveMex.Data.IscpVariable iscpVariable = new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };

            // The raw attribute is wrapped so its shuffle values are translated by the base
            // remapping before the app sees them.
            return this.CreateRemappedShuffleVariable(iscpVariable);
        }

        /// <summary>
        /// Mute is declared to return RemappedVariable rather than BaseDeviceVariable, so the
        /// caller can rely on the remapping type.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
        {
            // Unknown ids fall back to the main zone; the result must be a RemappedVariable, so
            // null is never returned here.
            var attribute = "main_mute";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_mute";
                    break;
                case 2:
                    attribute = "zone2_mute";
                    break;
                case 3:
                    attribute = "zone3_mute";
                    break;
                case 4:
                    attribute = "zone4_mute";
                    break;
            }

            AlveMex.Data.IscpVariable iscpVariable = new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };

            // The value translation lives in the base helper; this method only supplies the zone's
            // attribute name.
            return this.CreateRemappedMuteVariable(iscpVariable);
        }

        /// <summary>
        /// Volume reaches all four zones, unlike bass and treble, which stop at zone 3.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            // Volume is passed through without remapping or scaling; unknown ids use the main
            // zone.
            var attribute = "main_volume";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_volume";
                    break;
                case 2:
                    attribute = "zone2_volume";
                    break;
                case 3:
                    attribute = "zone3_volume";
                    break;
                case 4:
                    attribute = "zone4_volume";
                    break;
            }

            // Returned as a plain IscpVariable, so whatever range the receiver reports is exactly
            // what the caller sees.
            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Repeat mode is built like shuffle: pick the zone's attribute, then wrap it through a
        /// base remapping helper.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            // Unknown ids fall back to the main zone, as with the other playback attributes.
            var attribute = "main_repeat";
            // A converted 4 gives "zone4_repeat"; 0, 5 or any other value keeps "main_repeat".
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_repeat";
                    break;
                case 2:
                    attribute = "zone2_repeat";
                    break;
                case 3:
                    attribute = "zone3_repeat";
                    break;
                case 4:
                    attribute = "zone4_repeat";
                    break;
            }

            AlveMex.Data.IscpVariable iscpVariable = new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };

            // The base helper translates repeat values, so this method never deals with the value
            // names themselves.
            return this.CreateRemappedRepeatVariable(iscpVariable);
        }

        /// <summary>
        /// Playback status uses the same zone table as repeat and shuffle, with a "_playback"
        /// suffix.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            // The status value goes through the playback-status remapping; unknown ids use the
            // main zone.
            var attribute = "main_playback";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_playback";
                    break;
                case 2:
                    attribute = "zone2_playback";
                    break;
                case 3:
                    attribute = "zone3_playback";
                    break;
                case 4:
                    attribute = "zone4_playback";
                    break;
            }

            AlveMex.Data.IscpVariable iscpVariable = new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };

            // Wrapped so that the receiver's status strings are translated before the caller reads
            // them.
            return this.CreateRemappedPlaybackStatusVariable(iscpVariable);
        }

        /// <summary>
        /// No remapping is applied to track data; each variable carries the receiver's text as-is.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            // Track data attributes share one pattern: main zone for id 1 or any unknown id, zoneN
            // for ids 2 to 4.
            var attribute = "main_album";
            // For example, a converted 3 selects "zone3_album"; an unknown id reads the main
            // zone's album.
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_album";
                    break;
                case 2:
                    attribute = "zone2_album";
                    break;
                case 3:
                    attribute = "zone3_album";
                    break;
                case 4:
                    attribute = "zone4_album";
                    break;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// The attribute suffix is "_albumart_url" even though the capability is named for a URI.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            // Defaults to the main zone, so an unknown id shows the main zone's cover art.
            var attribute = "main_albumart_url";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_albumart_url";
                    break;
                case 2:
                    attribute = "zone2_albumart_url";
                    break;
                case 3:
                    attribute = "zone3_albumart_url";
                    break;
                case 4:
                    attribute = "zone4_albumart_url";
                    break;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Artist follows the same four-zone table with a main-zone default.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            var attribute = "main_artist";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_artist";
                    break;
                case 2:
                    attribute = "zone2_artist";
                    break;
                case 3:
                    attribute = "zone3_artist";
                    break;
                case 4:
                    attribute = "zone4_artist";
                    break;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// This is the track length; elapsed position comes from the separate "_track_time"
        /// attribute.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device)
        {
            // For example, a converted 2 reads "zone2_track_duration"; any id outside 1 to 4 reads
            // the main zone's duration.
            var attribute = "main_track_duration";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_track_duration";
                    break;
                case 2:
                    attribute = "zone2_track_duration";
                    break;
                case 3:
                    attribute = "zone3_track_duration";
                    break;
                case 4:
                    attribute = "zone4_track_duration";
                    break;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// This is the elapsed time, kept separate from the duration attribute above.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackTimeVariable(Device device)
        {
            // For example, a converted 4 gives "zone4_track_time", and 7 keeps "main_track_time".
            var attribute = "main_track_time";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_track_time";
                    break;
                case 2:
                    attribute = "zone2_track_time";
                    break;
                case 3:
                    attribute = "zone3_track_time";
                    break;
                case 4:
                    attribute = "zone4_track_time";
                    break;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// The input source is used both directly and, through the override below, as the track
        /// source.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateInputSourceVariable(Device device)
        {
            // An unknown id reports and sets the main zone's source, not a null variable.
            var attribute = "main_source";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_source";
                    break;
                case 2:
                    attribute = "zone2_source";
                    break;
                case 3:
                    attribute = "zone3_source";
                    break;
                case 4:
                    attribute = "zone4_source";
                    break;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// The track source is the same attribute as the input source, so both report and set one
        /// value.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
        {
            // Each call builds a new IscpVariable, so the two capabilities get separate objects
            // naming the same attribute; changing the source table above changes both.
            return this.CreateInputSourceVariable(device);
        }

        /// <summary>
        /// The track title uses the "_track" suffix, which is distinct from the "_track_time" and
        /// "_track_duration" attributes.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            var attribute = "main_track";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_track";
                    break;
                case 2:
                    attribute = "zone2_track";
                    break;
                case 3:
                    attribute = "zone3_track";
                    break;
                case 4:
                    attribute = "zone4_track";
                    break;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Media commands are sent through a per-zone attribute with no remapping, so command names
        /// pass straight through.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            // An unknown id routes its commands to the main zone.
            var attribute = "main_media_command";
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_media_command";
                    break;
                case 2:
                    attribute = "zone2_media_command";
                    break;
                case 3:
                    attribute = "zone3_media_command";
                    break;
                case 4:
                    attribute = "zone4_media_command";
                    break;
            }

            return new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Both attribute names default to the main zone, so unknown ids read the main zone's
        /// actions and modes.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // These defaults are what an id outside 1 to 4 keeps, because the switch below has no
            // default branch.
            var playbackActionsAttribute = "main_playback_actions";
            var playbackModesAttribute = "main_play_modes";

            // Every zone supports these power, volume and mute commands.
            var commands = new List<string>
            {
                nameof(MediaPlayerCommands.PowerOff),
                nameof(MediaPlayerCommands.PowerOn),
                nameof(MediaPlayerCommands.PowerToggle),
                nameof(MediaPlayerCommands.VolumeUp),
                nameof(MediaPlayerCommands.VolumeDown),
                nameof(MediaPlayerCommands.Mute)
            };
            // Zones 2 to 4 change only the two attribute names; they keep the six base commands.
            switch (this.ConvertToInt(device.Id))
            {
                // Only the main zone adds menu navigation and sound-mode commands; "Option" and
                // "Setup" are passed as plain strings instead of enum names.
                case 1:
                    // These repeat the defaults, so the main zone and unknown ids share the same
                    // attributes; they differ only in the extra commands added below.
                    playbackActionsAttribute = "main_playback_actions";
                    playbackModesAttribute = "main_play_modes";
                    // Seventeen extra names, so the main zone ends up with 23 commands and other
                    // zones with 6.
                    string[] arr = new string[]
                    {
                        nameof(MediaPlayerCommands.Home),
                        nameof(MediaPlayerCommands.Info),
                        "Option",
                        "Setup",
                        nameof(MediaPlayerCommands.DirectionUp),
                        nameof(MediaPlayerCommands.DirectionLeft),
                        nameof(MediaPlayerCommands.DirectionRight),
                        nameof(MediaPlayerCommands.DirectionDown),
                        nameof(MediaPlayerCommands.Select),
                        nameof(MediaPlayerCommands.Back),
                        nameof(MediaPlayerCommands.ModeMovie),
                        nameof(MediaPlayerCommands.ModeMusic),
                        nameof(MediaPlayerCommands.ModeGame),
                        nameof(MediaPlayerCommands.ModePure),
                        nameof(MediaPlayerCommands.ModeDirect),
                        nameof(MediaPlayerCommands.ModeUp),
                        nameof(MediaPlayerCommands.ModeDown)
                    };
                    // The extras are appended after the six base commands, so the power, volume
                    // and mute entries always stay at the start of the list.
                    commands.AddRange(arr);
                    break;
                case 2:
                    // For example, a converted 2 reads "zone2_playback_actions" and
                    // "zone2_play_modes" alongside the six-command list.
                    playbackActionsAttribute = "zone2_playback_actions";
                    playbackModesAttribute = "zone2_play_modes";
                    break;
                case 3:
                    playbackActionsAttribute = "zone3_playback_actions";
                    playbackModesAttribute = "zone3_play_modes";
                    break;
                case 4:
                    playbackActionsAttribute = "zone4_playback_actions";
                    playbackModesAttribute = "zone4_play_modes";
                    break;
            }

            // Two separate variables are built because the actions and the play modes are read
            // from different attributes.
            AlveMex.Data.IscpVariable playbackActionsVariable = new AlveMex.Data.IscpVariable
            {
                Attribute = playbackActionsAttribute
            };
            AlveMex.Data.IscpVariable playbackModesVariable = new AlveMex.Data.IscpVariable
            {
                Attribute = playbackModesAttribute
            };

            // The actions and play-modes attributes are combined with the static command list into
            // one supported-commands variable.
            return this.CreateRemappedSupportedPlaybackRepeatModesVariable(playbackActionsVariable, playbackModesVariable, commands);
        }

        /// <summary>
        /// The switch is the zone's power, and it is declared as a RemappedVariable like mute.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            // Unknown ids fall back to the main zone's power.
            var attribute = "main_power";
            // A converted 3 gives "zone3_power"; an unknown id switches the main zone on and off.
            switch (this.ConvertToInt(device.Id))
            {
                case 1:
                    attribute = "main_power";
                    break;
                case 2:
                    attribute = "zone2_power";
                    break;
                case 3:
                    attribute = "zone3_power";
                    break;
                case 4:
                    attribute = "zone4_power";
                    break;
            }

            AlveMex.Data.IscpVariable iscpVariable = new AlveMex.Data.IscpVariable
            {
                Attribute = attribute
            };

            // The base power remapping turns the receiver's power values into switch states, so
            // this method never handles them directly.
            return this.CreateRemappedSwitchPowerVariable(iscpVariable);
        }
    }
}
