/*
 * Combines a playback-actions variable and a play-modes variable with a fixed set of
 * always-supported media commands. InputVariables exposes both input variables through
 * IInputVariables.
 */
using System.Collections.Generic;

namespace AlveMex.Data
{
    public class MPSupportedMediaCommandsVariable : InternalVariable, IInputVariables
    {
        public IEnumerable<string> AlwaysSupportedMediaCommands { get; }
        public BaseDeviceVariable PlaybackActionsVariable { get; }
        public BaseDeviceVariable PlayModesVariable { get; }

        /// <summary>
        /// Builds a new two-element array on each read, with playback actions first, so changing
        /// the array does not change the stored references.
        /// </summary>
        public BaseDeviceVariable[] InputVariables => new[] { PlaybackActionsVariable, PlayModesVariable };

        public MPSupportedMediaCommandsVariable(BaseDeviceVariable playbackActionsVariable, BaseDeviceVariable playModesVariable, IEnumerable<string> alwaysSupportedMediaCommands)
        {
            PlayModesVariable = playModesVariable;
            PlaybackActionsVariable = playbackActionsVariable;
            AlwaysSupportedMediaCommands = alwaysSupportedMediaCommands;
        }
    }
}
