using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Shared value mappings for networked audio receivers; subclasses pick the zone-specific
    /// attribute and wrap it here.
    /// </summary>
    class MediaPlayerVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Combines the device's reported actions and modes with commands that are always offered,
        /// which may be null.
        /// </summary>
        protected MPSupportedMediaCommandsVariable CreateRemappedSupportedPlaybackRepeatModesVariable(BaseDeviceVariable playbackActionsVariable, BaseDeviceVariable playModesVariable, IEnumerable<string> alwaysSupportedMediaCommands = null)
        {
            return new MPSupportedMediaCommandsVariable(playbackActionsVariable, playModesVariable, alwaysSupportedMediaCommands);
        }
        protected RemappedVariable CreateRemappedShuffleVariable(BaseDeviceVariable inputVariable)
        {
            RemappedVariable variable = new RemappedVariable(inputVariable);
            variable.AddMapping("off", "Disabled");
            variable.AddMapping("on", "Enabled");

            return variable;
        }

        protected RemappedVariable CreateRemappedRepeatVariable(BaseDeviceVariable inputVariable)
        {
            RemappedVariable variable = new RemappedVariable(inputVariable);
            variable.AddMapping("all", "All");
            variable.AddMapping("off", "Off");
            variable.AddMapping("one", "One");

            return variable;
        }

        protected RemappedVariable CreateRemappedMuteVariable(BaseDeviceVariable inputVariable)
        {
            RemappedVariable variable = new RemappedVariable(inputVariable);
            variable.AddMapping("true", "Muted");
            variable.AddMapping("false", "Unmuted");
            return variable;
        }

        protected RemappedVariable CreateRemappedSwitchPowerVariable(BaseDeviceVariable inputVariable)
        {
            // Receivers report "standby" rather than "off", so it maps to the standard Off.
            RemappedVariable variable = new RemappedVariable(inputVariable);
            variable.AddMapping("standby", "Off");
            variable.AddMapping("on", "On");
            return variable;
        }

        protected RemappedVariable CreateRemappedPlaybackStatusVariable(BaseDeviceVariable inputVariable)
        {
            // Next and previous map to skip states so commands and status share one vocabulary.
            RemappedVariable variable = new RemappedVariable(inputVariable);
            variable.AddMapping("pause", "Pause");
            variable.AddMapping("play", "Play");
            variable.AddMapping("stop", "Stop");
            variable.AddMapping("next", "SkipForward");
            variable.AddMapping("previous", "SkipBackward");

            return variable;
        }
    }
}
