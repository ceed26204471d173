using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Global Caché sources do not sync device objects (CanSyncDeviceObjects is false), so this
    /// generator adds nothing to the base one.
    /// </summary>
    internal class GCVariableGenerator : BaseVariableGenerator
    {
    }
}
