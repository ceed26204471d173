namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for IP Camera devices.
    /// </summary>
    public class IPCameraVariable : BaseDeviceVariable
    {
    }
}
