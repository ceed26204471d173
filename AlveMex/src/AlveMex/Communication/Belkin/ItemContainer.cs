/*
 * A device entry that also holds a list of nested device entries.
 */
using System.Collections.Generic;

namespace AlveMex.Communication.Belkin
{
internal sealed class ItemContainer : DeviceInfo
{
    public ItemContainer()
    {
    }

    internal List<DeviceInfo> Children { get; set; }
}
}
