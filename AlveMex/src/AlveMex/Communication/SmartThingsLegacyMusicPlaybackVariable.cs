/*
 * Mirrors a separate input variable into this variable: the input's playback values are normalized
 * to "Play", "Pause" or "Stop" and stored through SetVariable, while values from the view are
 * lowercased and written back to the input. The constructor registers the change handler with
 * DeviceService.Current and Dispose removes it.
 */
using AlveMex.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class SmartThingsLegacyMusicPlaybackVariable : IInternalVariable
    {
        public new AlveMex.Data.SmartThingsLegacyMusicPlaybackVariable Data => base.Data as AlveMex.Data.SmartThingsLegacyMusicPlaybackVariable;

        public string InputVariable { get; }

        public SmartThingsLegacyMusicPlaybackVariable(AlveMex.Data.SmartThingsLegacyMusicPlaybackVariable variableData) : base(variableData)
        {
            InputVariable = variableData.InputVariable.Name;

            // When DeviceService.Current is null, no handler is registered and this variable never
            // updates.
            DeviceService.Current?.AddVariableChanged(InputVariable, OnInputVariableChanged);
        }

        public override IEnumerable<BaseDeviceVariable> GetChildVariables()
        {
            yield return Service.GetVariable(InputVariable);
        }

        public override void Dispose()
        {
            base.Dispose();

            DeviceService.Current?.RemoveVariableChanged(InputVariable, OnInputVariableChanged);
        }

        private void OnInputVariableChanged(object sender, VariableChangedArgs e)
        {
            string val = string.Empty;

            switch (e.Value)
            {
                // A "transitioning" value is skipped, so the last stored state remains until a
                // settled state arrives.
                case "transitioning": return;
                case "pause":
                case "paused":
                    val = "Pause";
                    break;
                case "play":
                case "playing":
                    val = "Play";
                    break;
                case "stop":
                case "stopped":
                    val = "Stop";
                    break;
                default:
                    // Unmatched values pass through unchanged, so "buffering" is stored as
                    // "buffering".
                    val = e.Value;
                    break;
            }

            SetVariable(val);
        }

        public override async Task SetVariableFromView(string joinValue)
        {
            // Lowercasing turns "Play" into "play", which the handler maps back to "Play" if the
            // input reports it.
            await Service.SetVariableValueAsync(InputVariable, joinValue.ToLower());
        }
    }
}
