/*
 * Gives access to an array of BaseDeviceVariable, the multi-input counterpart of IInputVariable.
 */
namespace AlveMex.Data
{
    public interface IInputVariables
    {
        BaseDeviceVariable[] InputVariables { get; }
    }
}
