/*
 * Strips group entries for given devices: in every group of every collection under Groups.Current,
 * each group device whose DeviceName equals some device's Name is removed.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class GroupDeviceCleaner
{
    public GroupDeviceCleaner()
    {
    }

    private static void CleanupGroups(IEnumerable<AlveMex.Data.Device> devices)
    {
        foreach (AlveMex.Data.GroupCollection groupCollection in AlveMex.Data.Groups.Current.Collections)
        {
            foreach (AlveMex.Data.Group group in groupCollection.Groups)
            {
                // ToArray snapshots the matches first, so group.Devices is not modified while
                // still being enumerated; duplicate names in devices yield an entry repeatedly.
                foreach (AlveMex.Data.GroupDevice groupDevice in group.Devices.Join(devices, a => a.DeviceName, b => b.Name,
                             (a, b) => a).ToArray())
                {
                    group.Devices.Remove(groupDevice);
                }
            }
        }
    }
}
