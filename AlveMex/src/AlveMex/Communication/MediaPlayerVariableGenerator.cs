/*
 * Builds variables that turn a media player's raw strings for shuffle, repeat, mute, power and
 * playback status into fixed state names. Each helper wraps the input variable the caller passes
 * in and adds its own value pairs, so calls share no state. A static helper sets up a device
 * builder with the capability flags of a receiver zone.
 */
using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class MediaPlayerVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Despite the name, this returns a supported-media-commands variable built from both the
        /// playback-actions and play-modes inputs, plus the optional always-supported commands,
        /// which are passed through unchanged even when null.
        /// </summary>
        protected MPSupportedMediaCommandsVariable CreateRemappedSupportedPlaybackRepeatModesVariable(AlveMex.Data.BaseDeviceVariable playbackActionsVariable, AlveMex.Data.BaseDeviceVariable playModesVariable, IEnumerable<string> alwaysSupportedMediaCommands = null)
        {
            return new MPSupportedMediaCommandsVariable(playbackActionsVariable, playModesVariable, alwaysSupportedMediaCommands);
        }
        protected AlveMex.Data.RemappedVariable CreateRemappedShuffleVariable(AlveMex.Data.BaseDeviceVariable inputVariable)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(inputVariable);
            // Each AddMapping pairs a raw value with its standard name, so a raw "off" reads as
            // "Disabled"; raw values without a pair are left to RemappedVariable.
            variable.AddMapping("off", "Disabled");
            variable.AddMapping("on", "Enabled");

            return variable;
        }

        protected AlveMex.Data.RemappedVariable CreateRemappedRepeatVariable(AlveMex.Data.BaseDeviceVariable inputVariable)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(inputVariable);
            variable.AddMapping("all", "All");
            variable.AddMapping("off", "Off");
            variable.AddMapping("one", "One");

            return variable;
        }

        protected AlveMex.Data.RemappedVariable CreateRemappedMuteVariable(AlveMex.Data.BaseDeviceVariable inputVariable)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(inputVariable);
            variable.AddMapping("true", "Muted");
            variable.AddMapping("false", "Unmuted");
            return variable;
        }

        protected AlveMex.Data.RemappedVariable CreateRemappedSwitchPowerVariable(AlveMex.Data.BaseDeviceVariable inputVariable)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(inputVariable);
            // A receiver in "standby" reads as power "Off"; only "standby" and "on" are paired.
            variable.AddMapping("standby", "Off");
            variable.AddMapping("on", "On");
            return variable;
        }

        protected AlveMex.Data.RemappedVariable CreateRemappedPlaybackStatusVariable(AlveMex.Data.BaseDeviceVariable inputVariable)
        {
            AlveMex.Data.RemappedVariable variable = new AlveMex.Data.RemappedVariable(inputVariable);
            variable.AddMapping("pause", "Pause");
            variable.AddMapping("play", "Play");
            variable.AddMapping("stop", "Stop");
            // Besides the three states, the raw "next" and "previous" are paired here, as
            // "SkipForward" and "SkipBackward".
            variable.AddMapping("next", "SkipForward");
            variable.AddMapping("previous", "SkipBackward");

            return variable;
        }

        /// <summary>
        /// A receiver zone as a player (power, volume, mute, input, media commands, track data,
        /// playback with repeat and shuffle), with the sound mode on the main zone "1"; the caller
        /// sets what else its receiver has.
        /// </summary>
        internal static AutoGen.Objects.DeviceBuilder CreateZoneBuilder(string id, string name)
        {
            // The id comparison is an exact string match, so a zone with id "01" or " 1" gets
            // every other flag but not sound mode.
            return new AutoGen.Objects.DeviceBuilder(id)
            {
                Name = name,
                IsSwitch = true,
                IsAudioVolume = true,
                IsAudioMute = true,
                IsAudioSoundMode = id == "1",
                IsMediaInputSource = true,
                IsMediaControl = true,
                IsAudioTrackData = true,
                IsMediaPlayback = true,
                IsMediaPlaybackRepeat = true,
                IsMediaPlaybackShuffle = true
            };
        }
    }
}
