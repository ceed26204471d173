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
        public static string ConvertToIrCode(string value, string zone)
        {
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
            switch (value)
            {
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
        protected override BaseDeviceVariable CreateVolumeDecibelVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1Volume;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1Volume;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2Volume;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3Volume;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4Volume;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Sound programs exist only for zone 1; other zones get null rather than falling back to
        /// zone 1.
        /// </summary>
        protected override BaseDeviceVariable CreateSoundModeVariable(Device device)
        {
            YamahaMusicCastAttribute attribute;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1SoundProgram;
                    break;

                default:
                    return null;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// As with the sound mode, only zone 1 has a program list; other ids return null.
        /// </summary>
        protected override BaseDeviceVariable CreateSupportedSoundModesVariable(Device device)
        {
            YamahaMusicCastAttribute attribute;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1SoundProgramList;
                    break;

                default:
                    return null;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreateBassVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1AdvancedBass;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1AdvancedBass;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2AdvancedBass;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3AdvancedBass;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4AdvancedBass;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreateTrebleVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1AdvancedTreble;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1AdvancedTreble;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2AdvancedTreble;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3AdvancedTreble;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4AdvancedTreble;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Raw shuffle values are "on"/"off" and are remapped to Enabled/Disabled.
        /// </summary>
        protected override BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1PlaybackShuffle;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1PlaybackShuffle;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2PlaybackShuffle;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3PlaybackShuffle;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4PlaybackShuffle;
                    break;
            }

            YamahaMusicCastVariable inputVariable = new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            return CreateRemappedShuffleVariable(inputVariable);
        }

        protected override RemappedVariable CreateMuteVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1Mute;
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1Mute;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2Mute;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3Mute;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4Mute;
                    break;
            }
            YamahaMusicCastVariable inputVariable = new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            return CreateRemappedMuteVariable(inputVariable);
        }

        protected override BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1VolumePercentage;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1VolumePercentage;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2VolumePercentage;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3VolumePercentage;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4VolumePercentage;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1PlaybackRepeat;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1PlaybackRepeat;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2PlaybackRepeat;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3PlaybackRepeat;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4PlaybackRepeat;
                    break;
            }

            YamahaMusicCastVariable inputVariable = new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            return CreateRemappedRepeatVariable(inputVariable);
        }

        protected override BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1PlaybackPlayerStatus;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1PlaybackPlayerStatus;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2PlaybackPlayerStatus;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3PlaybackPlayerStatus;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4PlaybackPlayerStatus;
                    break;
            }

            YamahaMusicCastVariable inputVariable = new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            return CreateRemappedPlaybackStatusVariable(inputVariable);
        }

        protected override BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1PlaybackTrackAlbum;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1PlaybackTrackAlbum;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2PlaybackTrackAlbum;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3PlaybackTrackAlbum;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4PlaybackTrackAlbum;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1PlaybackTrackAlbumArt;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1PlaybackTrackAlbumArt;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2PlaybackTrackAlbumArt;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3PlaybackTrackAlbumArt;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4PlaybackTrackAlbumArt;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1PlaybackTrackArtist;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1PlaybackTrackArtist;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2PlaybackTrackArtist;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3PlaybackTrackArtist;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4PlaybackTrackArtist;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreateInputSourceVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1InputSource;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1InputSource;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2InputSource;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3InputSource;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4InputSource;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// The track source is the same as the zone's input source, so both read one attribute.
        /// </summary>
        protected override BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
        {
            return CreateInputSourceVariable(device);
        }

        protected override BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1PlaybackTrackTitle;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1PlaybackTrackTitle;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2PlaybackTrackTitle;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3PlaybackTrackTitle;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4PlaybackTrackTitle;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Commands written here are expected to be infrared codes, which only
        /// YamahaMediaCommandConverter produces.
        /// </summary>
        protected override BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1PlaybackIRCode;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1PlaybackIRCode;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2PlaybackIRCode;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3PlaybackIRCode;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4PlaybackIRCode;
                    break;
            }

            return new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Starts with the commands every zone has an infrared code for; zone 1 adds its extra
        /// remote codes.
        /// </summary>
        protected override BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            YamahaMusicCastAttribute playbackActionsAttribute = YamahaMusicCastAttribute.Zone1PlaybackAvailablePlaybackActions;
            YamahaMusicCastAttribute playbackModesAttribute = YamahaMusicCastAttribute.Zone1PlaybackAvailablePlaybackModes;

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
                    playbackActionsAttribute = YamahaMusicCastAttribute.Zone1PlaybackAvailablePlaybackActions;
                    playbackModesAttribute = YamahaMusicCastAttribute.Zone1PlaybackAvailablePlaybackModes;
                    // These must stay in step with the zone 1 cases of ConvertToIrCodeForZone1, or
                    // a listed command would map to null.
                    string[] zone1AdditionalCommands = new string[] { "Menu", "Info", "Option", "Setup", "DirectionUp", "DirectionLeft", "DirectionRight", "DirectionDown", "Select", "Back", "ModeMovie", "ModeMusic", "ModeGame", "ModePure", "ModeDirect", "ModeUp", "ModeDown" };
                    alwaysSupportedCommands.AddRange(zone1AdditionalCommands);
                    // Ids outside 1..4 keep the zone 1 attributes but get none of the zone 1 extra
                    // commands.
                    break;

                case 2:
                    playbackActionsAttribute = YamahaMusicCastAttribute.Zone2PlaybackAvailablePlaybackActions;
                    playbackModesAttribute = YamahaMusicCastAttribute.Zone2PlaybackAvailablePlaybackModes;
                    break;

                case 3:
                    playbackActionsAttribute = YamahaMusicCastAttribute.Zone3PlaybackAvailablePlaybackActions;
                    playbackModesAttribute = YamahaMusicCastAttribute.Zone3PlaybackAvailablePlaybackModes;
                    break;

                case 4:
                    playbackActionsAttribute = YamahaMusicCastAttribute.Zone4PlaybackAvailablePlaybackActions;
                    playbackModesAttribute = YamahaMusicCastAttribute.Zone4PlaybackAvailablePlaybackModes;
                    break;
            }

            YamahaMusicCastVariable playbackActionsVariable = new YamahaMusicCastVariable()
            {
                Attribute = playbackActionsAttribute
            };

            YamahaMusicCastVariable playbackModesVariable = new YamahaMusicCastVariable()
            {
                Attribute = playbackModesAttribute
            };

            return CreateRemappedSupportedPlaybackRepeatModesVariable(playbackActionsVariable, playbackModesVariable, alwaysSupportedCommands);
        }

        /// <summary>
        /// Power is read per zone and remapped so "standby" shows as Off.
        /// </summary>
        protected override RemappedVariable CreateSwitchVariable(Device device)
        {
            YamahaMusicCastAttribute attribute = YamahaMusicCastAttribute.Zone1Power;

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    attribute = YamahaMusicCastAttribute.Zone1Power;
                    break;

                case 2:
                    attribute = YamahaMusicCastAttribute.Zone2Power;
                    break;

                case 3:
                    attribute = YamahaMusicCastAttribute.Zone3Power;
                    break;

                case 4:
                    attribute = YamahaMusicCastAttribute.Zone4Power;
                    break;
            }

            YamahaMusicCastVariable inputVariable = new YamahaMusicCastVariable()
            {
                Attribute = attribute
            };

            return CreateRemappedSwitchPowerVariable(inputVariable);
        }
    }
}
