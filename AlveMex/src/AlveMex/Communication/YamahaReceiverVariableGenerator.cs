/*
 * Builds the Yamaha receiver's device variables by overriding the media player factory methods,
 * with one method for each capability. Each method turns device.Id into a zone number with
 * ConvertToInt and picks the YamahaReceiverAttribute for zones 1 to 4. Most methods fall back to
 * zone 1 for any other number, while the two sound mode methods return null instead. Some
 * attributes come back as a plain YamahaReceiverVariable. Shuffle, mute, repeat, playback status,
 * power and the supported command list are first wrapped by remapping helpers from the base class.
 * The class has no fields and each call builds new objects, so the methods can be called in any
 * order.
 */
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
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeDecibelVariable(Device device)
        {
            // Example: an id that converts to 3 lands on case 3 and reads zone_3_volume. An id
            // that converts to 0 or 5 matches no case and drops to the line after the switch.
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_volume };
                case 2:
                    // Zone attributes put an underscore before the number, as in zone_2_volume,
                    // while the player attributes further down are spelled zone2_player_volume. A
                    // new case should copy the spelling used by the same kind of attribute.
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_2_volume };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_3_volume };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_4_volume };
            }

            // The fallback gives an unknown zone id the same attribute as zone 1, so two devices
            // can end up reading and writing the same zone.
            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_volume };
        }

        /// <summary>
        /// Sound mode exists only on device id 1. Every other zone gets null, so the capability is
        /// left without a variable there.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSoundModeVariable(Device device)
        {
            // For an id of 2 the method returns null at once and builds nothing. Only an id that
            // converts to exactly 1 reaches the next line.
            if (ConvertToInt(device.Id) != 1) return null;
            // Any device whose id converts to 1 reads and writes this one main_zone_dsp attribute
            // for its sound mode.
            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_dsp };
        }

        /// <summary>
        /// This follows the same zone 1 only rule as CreateSoundModeVariable. If one of the two is
        /// changed without the other, a zone could offer a sound mode list but no way to set it, or
        /// the reverse.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedSoundModesVariable(Device device)
        {
            // This is the same check as in CreateSoundModeVariable, so only id 1 gets past this
            // line.
            if (ConvertToInt(device.Id) != 1) return null;
            // main_zone_dsp_list is the list counterpart of main_zone_dsp, which
            // CreateSoundModeVariable returns, and both are tied to zone 1.
            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_dsp_list };
        }

        /// <summary>
        /// Bass, treble, volume and the track data methods below all use the same layout: ids 1 to
        /// 4 map to the matching numbered attribute, and anything else maps to the zone 1
        /// attribute.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateBassVariable(Device device)
        {
            // Example: id 2 gives zone_2_bass, and id 9 matches no case and gets main_zone_bass
            // from the line after the switch.
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_bass };
                case 2:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_2_bass };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_3_bass };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_4_bass };
            }

            // This line is reached only when no case returned, so zone 1 bass also serves as the
            // default.
            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_bass };
        }

        /// <summary>
        /// Treble follows the bass layout case for case, using main_zone_treble and the
        /// zone_N_treble attributes.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateTrebleVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_treble };
                case 2:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_2_treble };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_3_treble };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_4_treble };
            }

            // Unknown ids share zone 1 treble with id 1.
            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_treble };
        }

        /// <summary>
        /// Shuffle goes through the base remapping helper, so the receiver's raw shuffle values are
        /// translated to the app's values rather than passed through. The same applies to mute,
        /// repeat, playback status and power below.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device)
        {
            // Each case builds the raw receiver variable first and then hands it to
            // CreateRemappedShuffleVariable. The caller gets the helper's result, not the bare
            // YamahaReceiverVariable.
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    // Shuffle is a player attribute, spelled main_player_shuffle and
                    // zoneN_player_shuffle, not a zone attribute like the decibel volume.
                    return CreateRemappedShuffleVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_shuffle });
                case 2:
                    return CreateRemappedShuffleVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_shuffle });
                case 3:
                    return CreateRemappedShuffleVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_shuffle });
                case 4:
                    return CreateRemappedShuffleVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_shuffle });
            }

            // The fallback also goes through the helper, so an unknown id gets a remapped variable
            // just as the known zones do.
            return CreateRemappedShuffleVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_shuffle });
        }

        /// <summary>
        /// This returns RemappedVariable, not BaseDeviceVariable, because the override signature
        /// requires it. The zone mapping is the same 1 to 4 with zone 1 fallback.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateMuteVariable(Device device)
        {
            // Each branch returns the result of CreateRemappedMuteVariable directly, and this is
            // what satisfies the RemappedVariable return type.
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return CreateRemappedMuteVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_mute });
                case 2:
                    return CreateRemappedMuteVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_2_mute });
                case 3:
                    return CreateRemappedMuteVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_3_mute });
                case 4:
                    return CreateRemappedMuteVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_4_mute });
            }

            // Unknown ids mute and unmute zone 1.
            return CreateRemappedMuteVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_mute });
        }

        /// <summary>
        /// This differs from CreateVolumeDecibelVariable: this method reads the player volume
        /// attributes, while that one reads the zone volume attributes. Each zone therefore has two
        /// volume variables backed by different attributes.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_volume };
                case 2:
                    // Player attributes drop the underscore before the zone number, so this is
                    // zone2_player_volume rather than zone_2_volume.
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_volume };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_volume };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_volume };
            }

            // Unknown ids read the main player volume.
            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_volume };
        }

        /// <summary>
        /// Repeat mode is wrapped by CreateRemappedRepeatVariable, so the receiver's raw repeat
        /// values are translated before they are used as the app's values.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return CreateRemappedRepeatVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_repeat });
                case 2:
                    return CreateRemappedRepeatVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_repeat });
                case 3:
                    return CreateRemappedRepeatVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_repeat });
                case 4:
                    return CreateRemappedRepeatVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_repeat });
            }

            // Unknown ids get the main player repeat, wrapped in the same way as the known zones.
            return CreateRemappedRepeatVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_repeat });
        }

        /// <summary>
        /// Every branch, including the fallback, passes the player playback attribute through
        /// CreateRemappedPlaybackStatusVariable.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return CreateRemappedPlaybackStatusVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_playback });
                case 2:
                    return CreateRemappedPlaybackStatusVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_playback });
                case 3:
                    return CreateRemappedPlaybackStatusVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_playback });
                case 4:
                    return CreateRemappedPlaybackStatusVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_playback });
            }

            // Unknown ids report zone 1's playback status.
            return CreateRemappedPlaybackStatusVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_playback });
        }

        /// <summary>
        /// Album, album art, artist, source and title are not passed to any remapping helper here,
        /// so each comes back as a plain YamahaReceiverVariable.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_album };
                case 2:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_album };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_album };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_album };
            }

            // Unknown ids show zone 1's album.
            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_album };
        }

        /// <summary>
        /// Album art uses the player attributes that end in _albumart_url, following the same 1 to
        /// 4 layout.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_albumart_url };
                case 2:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_albumart_url };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_albumart_url };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_albumart_url };
            }

            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_albumart_url };
        }

        /// <summary>
        /// Artist follows the player layout: main_player_artist for id 1 and zoneN_player_artist
        /// for ids 2 to 4.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_artist };
                case 2:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_artist };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_artist };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_artist };
            }

            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_artist };
        }

        /// <summary>
        /// Input source is a zone attribute (main_zone_input, zone_N_input).
        /// CreateAudioTrackDataSourceVariable below reads the player source attributes instead.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateInputSourceVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_input };
                case 2:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_2_input };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_3_input };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_4_input };
            }

            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_input };
        }

        /// <summary>
        /// This is the player's source, separate from the zone input selected in
        /// CreateInputSourceVariable above.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_source };
                case 2:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_source };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_source };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_source };
            }

            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_source };
        }

        /// <summary>
        /// The title comes from the attributes that end in _player_track.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_track };
                case 2:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_track };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_track };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_track };
            }

            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_player_track };
        }

        /// <summary>
        /// Media commands are sent to the zone attributes. The list of supported commands, built in
        /// CreateSupportedMediaCommandsVariable, reads player attributes instead.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device)
        {
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_media_command };
                case 2:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_2_media_command };
                case 3:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_3_media_command };
                case 4:
                    return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_4_media_command };
            }

            // Unknown ids send their media commands to zone 1.
            return new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_media_command };
        }

        /// <summary>
        /// The result combines two receiver attributes, supported commands and supported repeat
        /// modes, with a fixed list of commands the app adds itself. All three go to the base
        /// helper.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device)
        {
            // These initial values act as the default for ids outside 1 to 4. They pair the zone 1
            // attributes with the plain base command list, without the zone 1 extras.
            var supportedCommandsAttribute = AlveMex.Data.YamahaReceiverAttribute.main_player_playback_actions;
            // Together with the line above, this default pair means an id of 0 gets
            // main_player_playback_actions and main_player_play_modes but only the six base
            // commands.
            var repeatModeAttribute = AlveMex.Data.YamahaReceiverAttribute.main_player_play_modes;

            // Every zone gets these power, volume and mute commands. The list is created fresh on
            // each call, so the AddRange below cannot leak into another device's variable.
            var commands = new List<string> { "PowerOff", "PowerOn", "PowerToggle", "VolumeUp", "VolumeDown", "Mute" };

            // Example: id 2 keeps the six base commands and moves both attributes to zone 2. Id 1
            // adds fifteen commands, for a list of twenty-one.
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    // Case 1 sets the same attributes as the defaults, so zone 1 and an unknown id
                    // differ only in the extra commands added below.
                    supportedCommandsAttribute = AlveMex.Data.YamahaReceiverAttribute.main_player_playback_actions;
                    repeatModeAttribute = AlveMex.Data.YamahaReceiverAttribute.main_player_play_modes;

                    // Only zone 1 gets the menu, navigation and sound mode commands. This matches
                    // the sound mode variables, which also exist only for id 1.
                    commands.AddRange(new[] { "Menu", "Info", "Option", "Setup", "DirectionUp", "DirectionLeft", "DirectionRight", "DirectionDown", "Select", "Back", "ModeMovie", "ModeMusic", "ModeGame", "ModePure", "ModeDirect" });
                    break;

                case 2:
                    // Zones 2 to 4 change only the two attributes and leave the command list at
                    // the six base entries.
                    supportedCommandsAttribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_playback_actions;
                    repeatModeAttribute = AlveMex.Data.YamahaReceiverAttribute.zone2_player_play_modes;
                    break;

                case 3:
                    supportedCommandsAttribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_playback_actions;
                    repeatModeAttribute = AlveMex.Data.YamahaReceiverAttribute.zone3_player_play_modes;
                    break;

                case 4:
                    supportedCommandsAttribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_playback_actions;
                    repeatModeAttribute = AlveMex.Data.YamahaReceiverAttribute.zone4_player_play_modes;
                    break;
            }

            // Both variables are built after the switch, so each one uses the attribute chosen for
            // this zone.
            var supportedCommandsVariable = new AlveMex.Data.YamahaReceiverVariable { Attribute = supportedCommandsAttribute };
            var repeatModeVariable = new AlveMex.Data.YamahaReceiverVariable { Attribute = repeatModeAttribute };

            // commands is passed after all additions for this zone, so the helper receives the
            // full list: six entries, or twenty-one for id 1.
            return CreateRemappedSupportedPlaybackRepeatModesVariable(supportedCommandsVariable, repeatModeVariable, commands);
        }

        /// <summary>
        /// Power is remapped through the base switch helper so the receiver's power value appears
        /// as the app's switch state. Unknown ids control zone 1 power.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            // Example: id 4 gives zone_4_power wrapped by CreateRemappedSwitchPowerVariable. Every
            // branch, including the fallback, returns the helper's RemappedVariable.
            switch (ConvertToInt(device.Id))
            {
                case 1:
                    return CreateRemappedSwitchPowerVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_power });
                case 2:
                    return CreateRemappedSwitchPowerVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_2_power });
                case 3:
                    return CreateRemappedSwitchPowerVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_3_power });
                case 4:
                    return CreateRemappedSwitchPowerVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.zone_4_power });
            }

            return CreateRemappedSwitchPowerVariable(new AlveMex.Data.YamahaReceiverVariable { Attribute = AlveMex.Data.YamahaReceiverAttribute.main_zone_power });
        }
    }
}
