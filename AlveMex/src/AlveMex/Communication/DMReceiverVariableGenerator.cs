/*
 * Builds the variable objects that a receiver device exposes through MediaPlayerVariableGenerator,
 * with one override per capability. Each zone-aware override turns device.Id into a zone number
 * with ConvertToInt, picks the matching zone1, zone2 or zone3 DMReceiverAttribute and wraps it in
 * a DMReceiverVariable. Shuffle, mute, repeat, playback status, power and the supported-commands
 * list then go through a base-class CreateRemapped helper that translates their values. Sound
 * modes come from a fixed local list. Supported media commands combine a local command list with
 * two per-zone attributes, and the input source variable carries its own mapping table. The
 * overrides share no state, and each call returns a new object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// The overrides share one zone rule: an id that converts to 1, 2 or 3 selects that zone. Any
    /// other value keeps the zone1 attribute the local was initialised with, so an unexpected id
    /// reads zone 1 instead of failing. CreateSoundModeVariable is the one override that differs.
    /// </summary>
    class DMReceiverVariableGenerator : MediaPlayerVariableGenerator
    {
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeDecibelVariable(Device device)
        {
            // The initial zone1 value is the fallback for ids outside 1 to 3; the case 1 branch
            // only assigns the same value again.
            var attribute = DMReceiverAttribute.zone1_volume;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_volume; break;
                case 2: attribute = DMReceiverAttribute.zone2_volume; break;
                case 3: attribute = DMReceiverAttribute.zone3_volume; break;
            }
            return new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSoundModeVariable(Device device)
        {
            // Sound mode exists only for zone 1, so ids 2 and 3, and any other id, return null,
            // meaning no sound-mode variable instead of a zone 1 fallback.
            var attribute = DMReceiverAttribute.surround_mode;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.surround_mode; break;
                default: return null;
            }
            return new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSoundModesVariable(Device device)
        {
            // The list is the same for every zone and every device, because it is read from
            // DMReceiver.SoundModes and not from the receiver. Its order is the enumeration order
            // of that Values collection.
            return new AlveMex.Data.LocalVariable
            {
                DefaultArray = DMReceiver.SoundModes.Values.ToArray()
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_player_shuffle;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_player_shuffle; break;
                case 2: attribute = DMReceiverAttribute.zone2_player_shuffle; break;
                case 3: attribute = DMReceiverAttribute.zone3_player_shuffle; break;
            }
            var variable = new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
            // Shuffle values reach callers only through the base class remapping; the raw
            // DMReceiverVariable is not returned on its own.
            return CreateRemappedShuffleVariable(variable);
        }

        /// <summary>
        /// This override and CreateSwitchVariable return the narrower RemappedVariable type, so
        /// their base helpers must produce a RemappedVariable.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_mute;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_mute; break;
                case 2: attribute = DMReceiverAttribute.zone2_mute; break;
                case 3: attribute = DMReceiverAttribute.zone3_mute; break;
            }
            var variable = new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
            return CreateRemappedMuteVariable(variable);
        }

        /// <summary>
        /// Volume is the zone's percent, an attribute separate from the decibel one
        /// CreateVolumeDecibelVariable uses.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            // For example, an id converting to 2 yields zone2_player_volume, while an id
            // converting to 7 yields zone1_player_volume.
            var attribute = DMReceiverAttribute.zone1_player_volume;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_player_volume; break;
                case 2: attribute = DMReceiverAttribute.zone2_player_volume; break;
                case 3: attribute = DMReceiverAttribute.zone3_player_volume; break;
            }
            return new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_player_repeat;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_player_repeat; break;
                case 2: attribute = DMReceiverAttribute.zone2_player_repeat; break;
                case 3: attribute = DMReceiverAttribute.zone3_player_repeat; break;
            }
            var variable = new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
            // Repeat values are translated by the base helper, so the receiver's own repeat
            // strings never reach callers directly.
            return CreateRemappedRepeatVariable(variable);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_player_playback;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_player_playback; break;
                case 2: attribute = DMReceiverAttribute.zone2_player_playback; break;
                case 3: attribute = DMReceiverAttribute.zone3_player_playback; break;
            }
            var variable = new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
            // Playback status is likewise remapped by the base class before callers see it.
            return CreateRemappedPlaybackStatusVariable(variable);
        }

        /// <summary>
        /// The album, album art, artist, source and title variables are returned unwrapped, so
        /// their text passes through exactly as the attribute holds it.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_player_album;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_player_album; break;
                case 2: attribute = DMReceiverAttribute.zone2_player_album; break;
                case 3: attribute = DMReceiverAttribute.zone3_player_album; break;
            }
            return new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_player_albumart_url;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_player_albumart_url; break;
                case 2: attribute = DMReceiverAttribute.zone2_player_albumart_url; break;
                case 3: attribute = DMReceiverAttribute.zone3_player_albumart_url; break;
            }
            return new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_player_artist;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_player_artist; break;
                case 2: attribute = DMReceiverAttribute.zone2_player_artist; break;
                case 3: attribute = DMReceiverAttribute.zone3_player_artist; break;
            }
            return new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_player_source;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_player_source; break;
                case 2: attribute = DMReceiverAttribute.zone2_player_source; break;
                case 3: attribute = DMReceiverAttribute.zone3_player_source; break;
            }
            return new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_player_track;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_player_track; break;
                case 2: attribute = DMReceiverAttribute.zone2_player_track; break;
                case 3: attribute = DMReceiverAttribute.zone3_player_track; break;
            }
            return new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// The command variable itself is not remapped, unlike the supported-commands list built
        /// below.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_media_command;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_media_command; break;
                case 2: attribute = DMReceiverAttribute.zone2_media_command; break;
                case 3: attribute = DMReceiverAttribute.zone3_media_command; break;
            }
            return new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Builds the list of supported commands from three inputs: a fixed command list, plus the
        /// zone's playback-actions and play-modes attributes, which the base helper combines.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            var playStatusasttr = DMReceiverAttribute.zone1_player_playback_actions;
            var playModeattr = DMReceiverAttribute.zone1_player_play_modes;
            // These six power and volume commands apply to every zone, including ids that match no
            // case.
            var supportedMediaCommands = new List<string>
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
                    {
                        // Only zone 1 adds these 16 navigation and mode commands. Zone 1 therefore
                        // lists 6 + 16 = 22 commands, while zones 2 and 3, and unmatched ids, list
                        // 6.
                        var notpowerOffCommands = new[]
                            {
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
                                "ModeDirect",
                                "ModeUp",
                                "ModeDown",
                            };
                        supportedMediaCommands.AddRange(notpowerOffCommands);
                        // These two assignments restate the initial values; zone 1 differs from
                        // the default path only by the added commands.
                        playStatusasttr = DMReceiverAttribute.zone1_player_playback_actions;
                        playModeattr = DMReceiverAttribute.zone1_player_play_modes;
                        break;

                    }
                case 2:
                    {
                        playStatusasttr = DMReceiverAttribute.zone2_player_playback_actions;
                        playModeattr = DMReceiverAttribute.zone2_player_play_modes;
                        break;
                    }
                case 3:
                    {
                        playStatusasttr = DMReceiverAttribute.zone3_player_playback_actions;
                        playModeattr = DMReceiverAttribute.zone3_player_play_modes;
                        break;
                    }



            }
            // playModeVariable holds the zone's playback-actions attribute and playStatusVariable
            // holds its play-modes attribute. The helper receives them in that order, followed by
            // the command list.
            var playModeVariable = new AlveMex.Data.DMReceiverVariable
            {
                Attribute = playStatusasttr
            };
            var playStatusVariable = new AlveMex.Data.DMReceiverVariable
            {
                Attribute = playModeattr
            };
            // A new list is built on each call, so adding commands for zone 1 never alters the
            // list built for another device.
            return CreateRemappedSupportedPlaybackRepeatModesVariable(playModeVariable, playStatusVariable, supportedMediaCommands);
        }




        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_power;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_power; break;
                case 2: attribute = DMReceiverAttribute.zone2_power; break;
                case 3: attribute = DMReceiverAttribute.zone3_power; break;
            }
            var variable = new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            };
            // Power state goes through the base switch remapping, so callers see the switch
            // vocabulary and not the receiver's raw power value.
            return CreateRemappedSwitchPowerVariable(variable);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateInputSourceVariable(Device device)
        {
            var attribute = DMReceiverAttribute.zone1_source;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.zone1_source; break;
                case 2: attribute = DMReceiverAttribute.zone2_source; break;
                case 3: attribute = DMReceiverAttribute.zone3_source; break;
            }
            // Unlike the other remapped variables, this one is built directly and not through a
            // base helper, so its whole mapping table lives here and is identical for all three
            // zones.
            var variable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.DMReceiverVariable
            {
                Attribute = attribute
            });
            // Each call pairs a receiver source code with the label it is shown as. Adding a
            // source means adding a pair here.
            variable.AddMapping("PHONO", "Phono");
            variable.AddMapping("CD", "CD");
            variable.AddMapping("DVD", "DVD");
            variable.AddMapping("BD", "Blu-ray");
            variable.AddMapping("TV", "TV Audio");
            // Combined codes such as SAT/CBL, NET/USB and USB/IPOD are listed as their own
            // entries, separate from SAT, NET and USB.
            variable.AddMapping("SAT/CBL", "CBL/SAT");
            variable.AddMapping("SAT", "SAT");
            variable.AddMapping("MPLAY", "Media Player");
            variable.AddMapping("VCR", "VCR");
            variable.AddMapping("GAME", "Game");
            variable.AddMapping("V.AUX", "V.AUX");
            variable.AddMapping("TUNER", "Tuner");
            variable.AddMapping("HDRADIO", "HD Radio");
            variable.AddMapping("SIRIUS", "Sirius");
            variable.AddMapping("SPOTIFY", "Spotify");
            variable.AddMapping("SIRIUSXM", "SiriusXM");
            variable.AddMapping("RHAPSODY", "Rhapsody");
            variable.AddMapping("PANDORA", "Pandora");
            variable.AddMapping("NAPSTER", "Napster");
            variable.AddMapping("LASTFM", "Last.fm");
            variable.AddMapping("FLICKR", "Flickr");
            variable.AddMapping("IRADIO", "Internet Radio");
            variable.AddMapping("SERVER", "Media Server");
            variable.AddMapping("FAVORITES", "Favorites");
            variable.AddMapping("CDR", "CDR");
            variable.AddMapping("AUX1", "AUX1");
            variable.AddMapping("AUX2", "AUX2");
            variable.AddMapping("AUX3", "AUX3");
            variable.AddMapping("AUX4", "AUX4");
            variable.AddMapping("AUX5", "AUX5");
            variable.AddMapping("AUX6", "AUX6");
            variable.AddMapping("AUX7", "AUX7");
            variable.AddMapping("NET", "Network");
            variable.AddMapping("NET/USB", "Network/USB");
            variable.AddMapping("BT", "Bluetooth");
            variable.AddMapping("MXPORT", "M-XPort");
            variable.AddMapping("USB/IPOD", "iPod/USB");
            variable.AddMapping("USB", "USB");
            variable.AddMapping("IPD", "iPod");
            // The variable is returned with all pairs already added; callers get no chance to add
            // more before it is used.
            return variable;
        }
    }
}
