/*
 * Translates standard media command names into receiver infrared code strings for a named zone,
 * and chooses which receiver attribute each standard state of a zone reads.
 * YamahaMediaCommandConverter dispatches on a zone name ("Main", "Zone2" to "Zone4") to one lookup
 * table per zone and returns null for any zone or command without a code.
 * YamahaMusicCastVariableGenerator passes the device id through ConvertToInt to get a zone number
 * 1 to 4 and builds a YamahaMusicCastVariable for the matching attribute. Most overrides fall back
 * to the main-zone attribute for any other number, while the sound-mode pair returns null instead.
 * Shuffle, repeat, mute, playback status and power go through the inherited remapping helpers, and
 * the supported-commands list joins the zone's reported actions and modes with fixed command names
 * that mirror the converter's tables.
 */
using System;
using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Turns a standard media command into a receiver infrared code for a named zone, or null when
    /// unsupported.
    /// </summary>
    static class YamahaMediaCommandConverter
    {
        /// <summary>
        /// Dispatch is on a zone name, not on the numeric id the generator below uses. For example
        /// ("VolumeUp", "Zone3") goes to ConvertToIrCodeForZone3 and returns "7A85FD02", while
        /// ("Menu", "Zone2") returns null because the zone 2 table has no Menu case.
        /// </summary>
        public static string ConvertToIrCode(string value, string zone)
        {
            // A C# string switch compares exactly and is case-sensitive, so "main" or "zone2"
            // falls to the default. A null zone matches no case, also reaches the default and
            // yields null.
            switch (zone)
            {
                case "Main":
                    return ConvertToIrCodeForZone1(value);
                case "Zone2":
                    return ConvertToIrCodeForZone2(value);
                case "Zone3":
                    return ConvertToIrCodeForZone3(value);
                case "Zone4":
                    return ConvertToIrCodeForZone4(value);
                // Any zone name besides Main and Zone2 to Zone4 yields null, so no code is sent.
                default:
                    return null; //preventing access to other zones
            }
        }

        /// <summary>
        /// The main zone supports menu, navigation and sound-mode codes on top of power, volume and
        /// mute.
        /// </summary>
        private static string ConvertToIrCodeForZone1(string value)
        {
            // Each listed command name maps to one fixed code string. Any other name, including a
            // null value, reaches the default, so a null result means this zone has no code for
            // the command.
            switch (value)
            {
                // PowerOff, PowerOn, PowerToggle, VolumeUp, VolumeDown and Mute appear in all four
                // zone tables with a different code in each. The same command name therefore sends
                // a different string depending on the zone it is converted for.
                case "PowerOff":
                    return "7E817F80";
                case "PowerOn":
                    return "7E817E81";
                case "PowerToggle":
                    return "7E812AD5";
                case "VolumeUp":
                    return "7A851AE5";
                case "VolumeDown":
                    return "7A851BE4";
                case "Mute":
                    return "7A851CE3";
                // Menu through Back are ten names that have codes only in this table. Converting
                // any of them for Zone2, Zone3 or Zone4 returns null.
                case "Menu":
                    return "7A85A4DB";
                case "Info":
                    return "7F01609F";
                case "Option":
                    return "7A856B14";
                case "Setup":
                    return "7A85847B";
                case "DirectionUp":
                    return "7A859D62";
                case "DirectionLeft":
                    return "7A859F60";
                case "DirectionRight":
                    return "7A859E61";
                case "DirectionDown":
                    return "7A859C63";
                case "Select":
                    return "7A85DE21";
                case "Back":
                    return "7A85AA55";
                // The seven Mode names are also exclusive to the main zone. Together with the ten
                // above they are the same seventeen names listed in zone1AdditionalCommands in
                // CreateSupportedMediaCommandsVariable.
                case "ModeMovie":
                    return "7A858E71";
                case "ModeMusic":
                    return "7A858976";
                case "ModeGame":
                    return "7A858C73";
                case "ModePure":
                    return "7A85DD22";
                case "ModeDirect":
                    return "7A8556A9";
                case "ModeUp":
                    return "7A8558A7";
                case "ModeDown":
                    return "7A8559A6";
                // Unknown commands yield null for every zone.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Zones 2 to 4 only have power, volume and mute codes; this must match the
        /// always-supported list in CreateSupportedMediaCommandsVariable.
        /// </summary>
        private static string ConvertToIrCodeForZone2(string value)
        {
            // Zones 2, 3 and 4 use the same six case names and differ only in their code strings.
            // A command added to one secondary table but not to the others returns null for those
            // zones. If it is also left out of the always-supported list, it is not offered for
            // any secondary zone.
            switch (value)
            {
                case "PowerOff":
                    return "7E81BB44";
                case "PowerOn":
                    return "7E81BA45";
                case "PowerToggle":
                    return "7A85453A";
                case "VolumeUp":
                    return "7A85DA25";
                case "VolumeDown":
                    return "7A85DB24";
                case "Mute":
                    return "7A85DC23";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The zone 3 table takes the same six command names as zone 2. Anything else returns null.
        /// </summary>
        private static string ConvertToIrCodeForZone3(string value)
        {
            switch (value)
            {
                case "PowerOff":
                    return "7A85EE11";
                case "PowerOn":
                    return "7A85ED12";
                case "PowerToggle":
                    return "7A854639";
                case "VolumeUp":
                    return "7A85FD02";
                case "VolumeDown":
                    return "7A85FE01";
                case "Mute":
                    return "7A85FF00";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Zone 4 is the last zone name ConvertToIrCode dispatches to. Any other zone name never
        /// reaches a table.
        /// </summary>
        private static string ConvertToIrCodeForZone4(string value)
        {
            switch (value)
            {
                case "PowerOff":
                    return "7A857C83";
                case "PowerOn":
                    return "7A857B84";
                case "PowerToggle":
                    return "7A856F10";
                case "VolumeUp":
                    return "7A852BD4";
                case "VolumeDown":
                    return "7A852CD3";
                case "Mute":
                    return "7A852DD2";
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Each override picks the attribute for zone 1 to 4 from the numeric device id; an id outside
    /// 1..4 falls back to zone 1.
    /// </summary>
    class YamahaMusicCastVariableGenerator : MediaPlayerVariableGenerator
    {
        /// <summary>
        /// The default stays Zone1Volume when the id is not 1 to 4, so a bad id reads zone 1.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeDecibelVariable(Device device)
        {
            // Starting with the zone 1 attribute lets the switch below do without a default case.
            // It also satisfies C# definite assignment, because the local is read after the switch
            // on every path.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_volume_decibel;

            // The device id converted by ConvertToInt selects the zone. An id that converts to 3
            // picks zone3_volume_decibel, and any result outside 1 to 4 leaves the initial zone 1
            // value.
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_volume_decibel;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_volume_decibel;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_volume_decibel;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_volume_decibel;
                    break;
            }

            // Only Attribute is set and nothing is remapped, so the decibel value reaches the
            // caller as the receiver reports it.
            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Sound programs exist only for zone 1; other zones get null rather than falling back to
        /// zone 1.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSoundModeVariable(Device device)
        {
            // No initial value is given here. The default case returns before the local would be
            // read, which still satisfies definite assignment.
            YamahaMusicCastAttribute attribute;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_sound_program;
                    break;

                default:
                    // Callers of this override get null for zones 2 to 4 and for any other
                    // converted id, so a null variable has to be expected here.
                    return null;
            }

            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// As with the sound mode, only zone 1 has a program list; other ids return null.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSoundModesVariable(Device device)
        {
            YamahaMusicCastAttribute attribute;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_sound_program_list;
                    break;

                default:
                    return null;
            }

            // Returns a plain attribute variable holding the program list as reported. By
            // contrast, CreateSupportedMediaCommandsVariable merges several sources.
            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateBassVariable(Device device)
        {
            // Bass, and treble below, follow the same per-zone pattern as volume: zone 1 is the
            // start value, ids 2 to 4 overwrite it, and the raw value is passed through without
            // remapping.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_bass;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_bass;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_bass;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_bass;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_bass;
                    break;
            }

            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateTrebleVariable(Device device)
        {
            // Treble mirrors bass case for case. Only the attribute names differ.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_treble;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_treble;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_treble;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_treble;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_treble;
                    break;
            }

            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Raw shuffle values are "on"/"off" and are remapped to Enabled/Disabled.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            // The zone 1 default also covers ids outside 1 to 4, so such a device reads the main
            // zone's shuffle attribute.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_player_shuffle;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_player_shuffle;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_player_shuffle;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_player_shuffle;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_player_shuffle;
                    break;
            }

            // The raw attribute variable is built first so that the inherited helper can wrap it.
            // Callers receive the wrapper, not this inner variable.
            AlveMex.Data.YamahaMusicCastVariable inputVariable = new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            return CreateRemappedShuffleVariable(inputVariable);
        }

        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
        {
            // The return type of this override is RemappedVariable, so the result has to stay a
            // remapped wrapper. Through CreateRemappedMuteVariable, raw "true" becomes Muted and
            // "false" becomes Unmuted.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_mute;
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_mute;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_mute;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_mute;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_mute;
                    break;
            }
            AlveMex.Data.YamahaMusicCastVariable inputVariable = new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            return CreateRemappedMuteVariable(inputVariable);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            // This is the player volume attribute. It is separate from the decibel attribute
            // chosen in CreateVolumeDecibelVariable, although both select the zone the same way.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_player_volume;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_player_volume;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_player_volume;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_player_volume;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_player_volume;
                    break;
            }

            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_player_repeat;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_player_repeat;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_player_repeat;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_player_repeat;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_player_repeat;
                    break;
            }

            AlveMex.Data.YamahaMusicCastVariable inputVariable = new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            // The inherited repeat mapping turns raw "all" into All, "one" into One and "off" into
            // Off. Any other raw value is left to RemappedVariable's handling of unmapped input.
            return CreateRemappedRepeatVariable(inputVariable);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_player_playback;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_player_playback;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_player_playback;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_player_playback;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_player_playback;
                    break;
            }

            AlveMex.Data.YamahaMusicCastVariable inputVariable = new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            // Through CreateRemappedPlaybackStatusVariable, raw "pause" becomes Pause and "next"
            // becomes SkipForward, so a zone's status uses the same names as its commands.
            return CreateRemappedPlaybackStatusVariable(inputVariable);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            // Album, album art, artist and title each pick the zone's own player attribute, return
            // it unmapped and fall back to zone 1 like the other overrides.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_player_album;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_player_album;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_player_album;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_player_album;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_player_album;
                    break;
            }

            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_player_albumart_url;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_player_albumart_url;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_player_albumart_url;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_player_albumart_url;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_player_albumart_url;
                    break;
            }

            // The album art value is passed through as read. Nothing here checks it or rewrites it
            // as a URI.
            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_player_artist;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_player_artist;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_player_artist;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_player_artist;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_player_artist;
                    break;
            }

            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateInputSourceVariable(Device device)
        {
            // CreateAudioTrackDataSourceVariable calls this method. Changing the attribute chosen
            // here therefore changes both the input source and the track source.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_input;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_input;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_input;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_input;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_input;
                    break;
            }

            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// The track source is the same as the zone's input source, so both read one attribute.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
        {
            // Each call builds a new variable, so the source state and the input state get
            // separate instances that read the same attribute.
            return CreateInputSourceVariable(device);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_player_track;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_player_track;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_player_track;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_player_track;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_player_track;
                    break;
            }

            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Commands written here are expected to be infrared codes, which only
        /// YamahaMediaCommandConverter produces.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            // An id outside 1 to 4 falls back to main_media_command, so such a device uses the
            // main zone's command attribute.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_media_command;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_media_command;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_media_command;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_media_command;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_media_command;
                    break;
            }

            return new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Starts with the commands every zone has an infrared code for; zone 1 adds its extra
        /// remote codes.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // The two attributes are assigned together in every case, so a zone's actions and its
            // modes always come from the same zone.
            YamahaMusicCastAttribute playbackActionsAttribute = YamahaMusicCastAttribute.main_player_playback_actions;
            YamahaMusicCastAttribute playbackModesAttribute = YamahaMusicCastAttribute.main_player_play_modes;

            // A new list is built on each call, so the zone 1 AddRange below cannot add the extra
            // commands to another device's list.
            List<string> alwaysSupportedCommands = new List<string>()
            {
                "PowerOff",
                "PowerOn",
                "PowerToggle",
                "VolumeUp",
                "VolumeDown",
                "Mute"
            };

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    playbackActionsAttribute = YamahaMusicCastAttribute.main_player_playback_actions;
                    playbackModesAttribute = YamahaMusicCastAttribute.main_player_play_modes;
                    // These must stay in step with the zone 1 cases of ConvertToIrCodeForZone1, or
                    // a listed command would map to null.
                    string[] zone1AdditionalCommands = new string[] { "Menu", "Info", "Option", "Setup", "DirectionUp", "DirectionLeft", "DirectionRight", "DirectionDown", "Select", "Back", "ModeMovie", "ModeMusic", "ModeGame", "ModePure", "ModeDirect", "ModeUp", "ModeDown" };
                    // After this step zone 1 offers 6 + 17 = 23 fixed commands, while zones 2 to 4
                    // keep only the six shared ones.
                    alwaysSupportedCommands.AddRange(zone1AdditionalCommands);
                    // Ids outside 1..4 keep the zone 1 attributes but get none of the zone 1 extra
                    // commands.
                    break;

                case 2:
                    playbackActionsAttribute = YamahaMusicCastAttribute.zone2_player_playback_actions;
                    playbackModesAttribute = YamahaMusicCastAttribute.zone2_player_play_modes;
                    break;

                case 3:
                    playbackActionsAttribute = YamahaMusicCastAttribute.zone3_player_playback_actions;
                    playbackModesAttribute = YamahaMusicCastAttribute.zone3_player_play_modes;
                    break;

                case 4:
                    playbackActionsAttribute = YamahaMusicCastAttribute.zone4_player_playback_actions;
                    playbackModesAttribute = YamahaMusicCastAttribute.zone4_player_play_modes;
                    break;
            }

            // Actions and modes are read through two separate raw variables, one per attribute,
            // and neither is remapped here.
            AlveMex.Data.YamahaMusicCastVariable playbackActionsVariable = new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = playbackActionsAttribute
            };

            AlveMex.Data.YamahaMusicCastVariable playbackModesVariable = new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = playbackModesAttribute
            };

            // The inherited helper only constructs an MPSupportedMediaCommandsVariable from the
            // two variables and the fixed list. Any joining of reported and fixed commands happens
            // inside that type.
            return CreateRemappedSupportedPlaybackRepeatModesVariable(playbackActionsVariable, playbackModesVariable, alwaysSupportedCommands);
        }

        /// <summary>
        /// Power is read per zone and remapped so "standby" shows as Off.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            // The zone 1 power attribute is the start value and is replaced for ids 2 to 4.
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.main_power;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.main_power;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.zone2_power;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.zone3_power;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.zone4_power;
                    break;
            }

            AlveMex.Data.YamahaMusicCastVariable inputVariable = new AlveMex.Data.YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            // Through CreateRemappedSwitchPowerVariable, raw "standby" becomes Off and "on"
            // becomes On. Any other raw power value has no mapping listed.
            return CreateRemappedSwitchPowerVariable(inputVariable);
        }
    }
}
