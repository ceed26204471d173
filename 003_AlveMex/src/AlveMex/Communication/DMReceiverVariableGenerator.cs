using System;
using System.Collections.Generic;
using System.Linq;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Builds receiver variables per zone, where the device Id selects zone 1, 2 or 3. Any Id
    /// outside those three falls back to the zone 1 attribute chosen before each switch, except
    /// sound mode, which returns null.
    /// </summary>
    class DMReceiverVariableGenerator : MediaPlayerVariableGenerator
    {
        /// <summary>
        /// Zone 1 uses VolumeDb1a, and any unrecognised Id keeps that same default.
        /// </summary>
        protected override BaseDeviceVariable CreateVolumeDecibelVariable(Device device)
        {
            var attribute = DMReceiverAttribute.VolumeDb1a;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.VolumeDb1a; break;
                case 2: attribute = DMReceiverAttribute.VolumeDb2a; break;
                case 3: attribute = DMReceiverAttribute.VolumeDb3a; break;
            }
            return new DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Only zone 1 exposes a sound mode. Every other Id gets null, so callers must accept
        /// having no variable here.
        /// </summary>
        protected override BaseDeviceVariable CreateSoundModeVariable(Device device)
        {
            var attribute = DMReceiverAttribute.InputSoundMode;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.InputSoundMode; break;
                default: return null;
            }
            return new DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Lists the values of DMReceiver.SoundModes in that collection's enumeration order, the
        /// same for every zone.
        /// </summary>
        protected override BaseDeviceVariable CreateSupportedSoundModesVariable(Device device)
        {
            return new LocalVariable
            {
                DefaultArray = DMReceiver.SoundModes.Values.ToArray()
            };
        }

        /// <summary>
        /// Shuffle is carried on the per-zone device option attribute and translated by the shared
        /// shuffle remapping.
        /// </summary>
        protected override BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            var attribute = DMReceiverAttribute.DeviceOption;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.DeviceOption; break;
                case 2: attribute = DMReceiverAttribute.DeviceOption2; break;
                case 3: attribute = DMReceiverAttribute.DeviceOption3; break;
            }
            var variable = new DMReceiverVariable
            {
                Attribute = attribute
            };
            return CreateRemappedShuffleVariable(variable);
        }

        /// <summary>
        /// Mute is remapped into common terms by the base class helper, with one attribute per
        /// zone.
        /// </summary>
        protected override RemappedVariable CreateMuteVariable(Device device)
        {
            var attribute = DMReceiverAttribute.Mute;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.Mute; break;
                case 2: attribute = DMReceiverAttribute.Mute2; break;
                case 3: attribute = DMReceiverAttribute.Mute3; break;
            }
            var variable = new DMReceiverVariable
            {
                Attribute = attribute
            };
            return CreateRemappedMuteVariable(variable);
        }

        /// <summary>
        /// Volume is read in the decibel-valued attribute, which is separate from the one
        /// CreateVolumeDecibelVariable uses.
        /// </summary>
        protected override BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            var attribute = DMReceiverAttribute.VolumeInDb;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.VolumeInDb; break;
                case 2: attribute = DMReceiverAttribute.VolumeInDb2; break;
                case 3: attribute = DMReceiverAttribute.VolumeInDb3; break;
            }
            return new DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Repeat mode rides on the per-zone Cursor7Select attribute and goes through the shared
        /// repeat remapping.
        /// </summary>
        protected override BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            var attribute = DMReceiverAttribute.Cursor7Select;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.Cursor7Select; break;
                case 2: attribute = DMReceiverAttribute.Cursor7Select2; break;
                case 3: attribute = DMReceiverAttribute.Cursor7Select3; break;
            }
            var variable = new DMReceiverVariable
            {
                Attribute = attribute
            };
            return CreateRemappedRepeatVariable(variable);
        }

        /// <summary>
        /// Playback status is taken from the zone's power on/off attribute, so the remapped status
        /// reflects power state.
        /// </summary>
        protected override BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            var attribute = DMReceiverAttribute.PowerOnOff;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.PowerOnOff; break;
                case 2: attribute = DMReceiverAttribute.PowerOnOff2; break;
                case 3: attribute = DMReceiverAttribute.PowerOnOff3; break;
            }
            var variable = new DMReceiverVariable
            {
                Attribute = attribute
            };
            return CreateRemappedPlaybackStatusVariable(variable);
        }

        protected override BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            var attribute = DMReceiverAttribute.AudioAlbum;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.AudioAlbum; break;
                case 2: attribute = DMReceiverAttribute.AudioAlbum2; break;
                case 3: attribute = DMReceiverAttribute.AudioAlbum3; break;
            }
            return new DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            var attribute = DMReceiverAttribute.AudioAlbumArtUrl;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.AudioAlbumArtUrl; break;
                case 2: attribute = DMReceiverAttribute.AudioAlbumArtUrl2; break;
                case 3: attribute = DMReceiverAttribute.AudioAlbumArtUrl3; break;
            }
            return new DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            var attribute = DMReceiverAttribute.AudioArtist;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.AudioArtist; break;
                case 2: attribute = DMReceiverAttribute.AudioArtist2; break;
                case 3: attribute = DMReceiverAttribute.AudioArtist3; break;
            }
            return new DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
        {
            var attribute = DMReceiverAttribute.AudioPlaying;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.AudioPlaying; break;
                case 2: attribute = DMReceiverAttribute.AudioPlaying2; break;
                case 3: attribute = DMReceiverAttribute.AudioPlaying3; break;
            }
            return new DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            var attribute = DMReceiverAttribute.AudioTrack;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.AudioTrack; break;
                case 2: attribute = DMReceiverAttribute.AudioTrack2; break;
                case 3: attribute = DMReceiverAttribute.AudioTrack3; break;
            }
            return new DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// Commands are written to the per-zone DirectSel attribute without remapping, so values
        /// pass through as given.
        /// </summary>
        protected override BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            var attribute = DMReceiverAttribute.DirectSel;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.DirectSel; break;
                case 2: attribute = DMReceiverAttribute.DirectSel2; break;
                case 3: attribute = DMReceiverAttribute.DirectSel3; break;
            }
            return new DMReceiverVariable
            {
                Attribute = attribute
            };
        }

        /// <summary>
        /// The power and volume commands are offered in every zone. Zone 1 alone adds the menu,
        /// navigation and sound-mode commands.
        /// </summary>
        protected override BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // These defaults equal the zone 1 choices, so any other Id behaves like zone 1 but
            // without the extra commands.
            var playStatusasttr = DMReceiverAttribute.ListItems2;
            var playModeattr = DMReceiverAttribute.ListItems;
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
                        // These repeat the defaults set above.
                        playStatusasttr = DMReceiverAttribute.ListItems2;
                        playModeattr = DMReceiverAttribute.ListItems;
                        break;

                    }
                case 2:
                    {
                        playStatusasttr = DMReceiverAttribute.ListItems5;
                        playModeattr = DMReceiverAttribute.ListItems4;
                        break;
                    }
                case 3:
                    {
                        playStatusasttr = DMReceiverAttribute.ListItems7;
                        playModeattr = DMReceiverAttribute.ListItems6;
                        break;
                    }



            }
            // The names are crossed over: this variable carries the attribute held in
            // playStatusasttr, and the next one carries playModeattr. Both are passed in this
            // order to the remapping helper.
            var playModeVariable = new DMReceiverVariable
            {
                Attribute = playStatusasttr
            };
            var playStatusVariable = new DMReceiverVariable
            {
                Attribute = playModeattr
            };
            // Both list attributes and the command list go through the repeat-modes remapping
            // helper.
            return CreateRemappedSupportedPlaybackRepeatModesVariable(playModeVariable, playStatusVariable, supportedMediaCommands);
        }




        /// <summary>
        /// Power is switched through the zone's PowerControl attribute with the shared on/off
        /// remapping.
        /// </summary>
        protected override RemappedVariable CreateSwitchVariable(Device device)
        {
            var attribute = DMReceiverAttribute.PowerControl;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.PowerControl; break;
                case 2: attribute = DMReceiverAttribute.PowerControl2; break;
                case 3: attribute = DMReceiverAttribute.PowerControl3; break;
            }
            var variable = new DMReceiverVariable
            {
                Attribute = attribute
            };
            return CreateRemappedSwitchPowerVariable(variable);
        }

        /// <summary>
        /// Translates the receiver's input codes into display names. Codes with no mapping here are
        /// left to RemappedVariable's own handling.
        /// </summary>
        protected override BaseDeviceVariable CreateInputSourceVariable(Device device)
        {
            var attribute = DMReceiverAttribute.InputFuncSelect;
            switch (ConvertToInt(device.Id))
            {
                case 1: attribute = DMReceiverAttribute.InputFuncSelect; break;
                case 2: attribute = DMReceiverAttribute.InputFuncSelect2; break;
                case 3: attribute = DMReceiverAttribute.InputFuncSelect3; break;
            }
            var variable = new RemappedVariable(new DMReceiverVariable
            {
                Attribute = attribute
            });
            variable.AddMapping("PHONO", "Phono");
            variable.AddMapping("CD", "CD");
            variable.AddMapping("DVD", "DVD");
            variable.AddMapping("BD", "Blu-ray");
            variable.AddMapping("TV", "TV Audio");
            // SAT/CBL and SAT are separate codes that map to different names, so both must stay.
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
            // NET/USB and USB/IPOD are distinct codes from NET, USB and IPD and need their own
            // entries.
            variable.AddMapping("NET/USB", "Network/USB");
            variable.AddMapping("BT", "Bluetooth");
            variable.AddMapping("MXPORT", "M-XPort");
            variable.AddMapping("USB/IPOD", "iPod/USB");
            variable.AddMapping("USB", "USB");
            variable.AddMapping("IPD", "iPod");
            return variable;
        }
    }
}
