/*
 * Removes references to the given devices from every group of every collection in Groups.Current,
 * matching each group device's DeviceName against a device's Name.
 */
using AlveMex.Data;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.Pages
{
    class DeviceEditorPage 
    { 
        private static void RemoveDeviceReferencesFromGroups(IEnumerable<AlveMex.Data.Device> devices)
        {
            foreach (GroupCollection collection in Groups.Current.Collections)
            {
                foreach (Group group in collection.Groups)
                {
                    // Remove device references from the device group
                    foreach (GroupDevice gdevice in group.Devices.Join(devices, a => a.DeviceName, b => b.Name, (a, b) => a).ToArray())
                    {
                        // The matches were copied with ToArray before this loop, so removing here
                        // does not change the sequence being enumerated.
                        group.Devices.Remove(gdevice);
                    }
                }
            }
        }
    }
}
