/*
 * An internal variable wrapping one input variable, which is supplied at construction and
 * read-only afterwards.
 */
namespace AlveMex.Data
{
    public class SmartThingsLegacyMusicPlaybackVariable : InternalVariable, IInputVariable
    {
        public BaseDeviceVariable InputVariable { get; }

        public SmartThingsLegacyMusicPlaybackVariable(BaseDeviceVariable inputVariable)
        {
            InputVariable = inputVariable;
        }
    }
}
