/*
 * Wraps an IPCameraVariable in VariableBase and returns it cast back, or null if the base holds
 * another type.
 */
using AlveMex.Data;

internal sealed class CameraVariableAdapter : VariableBase
{
    public CameraVariableAdapter(IPCameraVariable variable) : base(variable)
    {
    }
    public IPCameraVariable GetCameraVariable() => base.wecAoNa() as IPCameraVariable;
}
