/*
 * Gives access to one BaseDeviceVariable, the single-input counterpart of IInputVariables.
 */
namespace AlveMex.Data
{
    public interface IInputVariable
    {
        BaseDeviceVariable InputVariable { get; }
    }
}
