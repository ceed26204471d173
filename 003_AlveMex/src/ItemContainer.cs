using System.Collections.Generic;

/// <summary>
/// A device entry that also holds nested devices.
/// </summary>
internal sealed class ItemContainer : DeviceInfo
{
    public ItemContainer()
    {
    }

    internal List<DeviceInfo> Children { get; set; }
}
