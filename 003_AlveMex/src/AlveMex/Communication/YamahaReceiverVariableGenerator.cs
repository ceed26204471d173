using AlveMex.Data;
using System;
using System.Collections.Generic;

namespace AlveMex.Communication
{
    /// <summary>
    /// This factory contains instructions for how to generate the local, scaled and remapped variables
    /// in the Yamaha connector.
    /// </summary>
    class YamahaReceiverVariableGenerator : MediaPlayerVariableGenerator
    {
        /// <summary>
        /// Device id 1 to 4 selects the receiver zone attribute. Any other id, including one
        /// ConvertToInt cannot map to 1 to 4, falls back to zone 1 rather than returning null.
        /// </summary>
        protected override BaseDeviceVariable CreateVolumeDecibelVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.VolumeDecibel1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.VolumeDecibel2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.VolumeDecibel3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.VolumeDecibel4 };
            }

            // The fallback gives an unknown zone id the same attribute as zone 1, so two devices
            // can end up reading and writing the same zone.
            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.VolumeDecibel1 };
        }

        /// <summary>
        /// Sound mode exists only on device id 1. Every other zone gets null, so the capability is
        /// left without a variable there.
        /// </summary>
        protected override BaseDeviceVariable CreateSoundModeVariable(Device device)
        {
            if (ConvertToInt(device.Id) != 1) return null;
            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.SoundMode };
        }

        /// <summary>
        /// This follows the same zone 1 only rule as CreateSoundModeVariable. If one of the two is
        /// changed without the other, a zone could offer a sound mode list but no way to set it, or
        /// the reverse.
        /// </summary>
        protected override BaseDeviceVariable CreateSupportedSoundModesVariable(Device device)
        {
            if (ConvertToInt(device.Id) != 1) return null;
            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.SupportedSoundModes };
        }

        /// <summary>
        /// Bass, treble, volume and the track data methods below all use the same layout: ids 1 to
        /// 4 map to the matching numbered attribute, and anything else maps to the zone 1
        /// attribute.
        /// </summary>
        protected override BaseDeviceVariable CreateBassVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Bass1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Bass2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Bass3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Bass4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Bass1 };
        }

        protected override BaseDeviceVariable CreateTrebleVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Treble1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Treble2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Treble3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Treble4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Treble1 };
        }

        /// <summary>
        /// Shuffle goes through the base remapping helper, so the receiver's raw shuffle values are
        /// translated to the app's values rather than passed through. The same applies to mute,
        /// repeat, playback status and power below.
        /// </summary>
        protected override BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return CreateRemappedShuffleVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Shuffle1 });
                case 2:
                    return CreateRemappedShuffleVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Shuffle2 });
                case 3:
                    return CreateRemappedShuffleVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Shuffle3 });
                case 4:
                    return CreateRemappedShuffleVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Shuffle4 });
            }

            return CreateRemappedShuffleVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Shuffle1 });
        }

        /// <summary>
        /// This returns RemappedVariable, not BaseDeviceVariable, because the override signature
        /// requires it. The zone mapping is the same 1 to 4 with zone 1 fallback.
        /// </summary>
        protected override RemappedVariable CreateMuteVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return CreateRemappedMuteVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Mute1 });
                case 2:
                    return CreateRemappedMuteVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Mute2 });
                case 3:
                    return CreateRemappedMuteVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Mute3 });
                case 4:
                    return CreateRemappedMuteVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Mute4 });
            }

            return CreateRemappedMuteVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Mute1 });
        }

        protected override BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Volume1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Volume2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Volume3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Volume4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Volume1 };
        }

        protected override BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return CreateRemappedRepeatVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Repeat1 });
                case 2:
                    return CreateRemappedRepeatVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Repeat2 });
                case 3:
                    return CreateRemappedRepeatVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Repeat3 });
                case 4:
                    return CreateRemappedRepeatVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Repeat4 });
            }

            return CreateRemappedRepeatVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Repeat1 });
        }

        protected override BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return CreateRemappedPlaybackStatusVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Playback1 });
                case 2:
                    return CreateRemappedPlaybackStatusVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Playback2 });
                case 3:
                    return CreateRemappedPlaybackStatusVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Playback3 });
                case 4:
                    return CreateRemappedPlaybackStatusVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Playback4 });
            }

            return CreateRemappedPlaybackStatusVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Playback1 });
        }

        protected override BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Album1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Album2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Album3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Album4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Album1 };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.AlbumArt1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.AlbumArt2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.AlbumArt3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.AlbumArt4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.AlbumArt1 };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Artist1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Artist2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Artist3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Artist4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Artist1 };
        }

        protected override BaseDeviceVariable CreateInputSourceVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.InputSource1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.InputSource2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.InputSource3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.InputSource4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.InputSource1 };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackSource1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackSource2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackSource3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackSource4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackSource1 };
        }

        protected override BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackTitle1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackTitle2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackTitle3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackTitle4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.TrackTitle1 };
        }

        protected override BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Command1 };
                case 2:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Command2 };
                case 3:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Command3 };
                case 4:
                    return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Command4 };
            }

            return new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Command1 };
        }

        /// <summary>
        /// The result combines two receiver attributes, supported commands and supported repeat
        /// modes, with a fixed list of commands the app adds itself. All three go to the base
        /// helper.
        /// </summary>
        protected override BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // These initial values act as the default for ids outside 1 to 4. They pair the zone 1
            // attributes with the plain base command list, without the zone 1 extras.
            var supportedCommandsAttribute = YamahaReceiverAttribute.SupportedCommands1;
            var repeatModeAttribute = YamahaReceiverAttribute.SupportedRepeatModes1;

            // Every zone gets these power, volume and mute commands. The list is created fresh on
            // each call, so the AddRange below cannot leak into another device's variable.
            var commands = new List<string> { "PowerOff", "PowerOn", "PowerToggle", "VolumeUp", "VolumeDown", "Mute" };

            switch (ConvertToInt(device.Id))
            {
                case 1:
                    supportedCommandsAttribute = YamahaReceiverAttribute.SupportedCommands1;
                    repeatModeAttribute = YamahaReceiverAttribute.SupportedRepeatModes1;

                    // Only zone 1 gets the menu, navigation and sound mode commands. This matches
                    // the sound mode variables, which also exist only for id 1.
                    commands.AddRange(new[] { "Menu", "Info", "Option", "Setup", "DirectionUp", "DirectionLeft", "DirectionRight", "DirectionDown", "Select", "Back", "ModeMovie", "ModeMusic", "ModeGame", "ModePure", "ModeDirect" });
                    break;

                case 2:
                    supportedCommandsAttribute = YamahaReceiverAttribute.SupportedCommands2;
                    repeatModeAttribute = YamahaReceiverAttribute.SupportedRepeatModes2;
                    break;

                case 3:
                    supportedCommandsAttribute = YamahaReceiverAttribute.SupportedCommands3;
                    repeatModeAttribute = YamahaReceiverAttribute.SupportedRepeatModes3;
                    break;

                case 4:
                    supportedCommandsAttribute = YamahaReceiverAttribute.SupportedCommands4;
                    repeatModeAttribute = YamahaReceiverAttribute.SupportedRepeatModes4;
                    break;
            }

            // Both variables are built after the switch, so each one uses the attribute chosen for
            // this zone.
            var supportedCommandsVariable = new YamahaReceiverVariable { Attribute = supportedCommandsAttribute };
            var repeatModeVariable = new YamahaReceiverVariable { Attribute = repeatModeAttribute };

            return CreateRemappedSupportedPlaybackRepeatModesVariable(supportedCommandsVariable, repeatModeVariable, commands);
        }

        /// <summary>
        /// Power is remapped through the base switch helper so the receiver's power value appears
        /// as the app's switch state. Unknown ids control zone 1 power.
        /// </summary>
        protected override RemappedVariable CreateSwitchVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return CreateRemappedSwitchPowerVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Power1 });
                case 2:
                    return CreateRemappedSwitchPowerVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Power2 });
                case 3:
                    return CreateRemappedSwitchPowerVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Power3 });
                case 4:
                    return CreateRemappedSwitchPowerVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Power4 });
            }

            return CreateRemappedSwitchPowerVariable(new YamahaReceiverVariable { Attribute = YamahaReceiverAttribute.Power1 });
        }
    }
}
