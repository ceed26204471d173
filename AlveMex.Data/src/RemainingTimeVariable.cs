/*
 * An internal variable whose single input is the completion-time variable passed to its
 * constructor.
 */
namespace AlveMex.Data
{
    public class RemainingTimeVariable : InternalVariable, IInputVariable
    {
        public BaseDeviceVariable InputVariable { get; }

        public RemainingTimeVariable(BaseDeviceVariable completionTimeVariable)
        {
            InputVariable = completionTimeVariable;
        }
    }
}
