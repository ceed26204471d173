/*
 * Carries the devices a sync found, exposed read-only through NewDevices after construction.
 */
using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class SyncResult
    {
        public IEnumerable<Device> NewDevices { get; }

        public SyncResult(IEnumerable<Device> newDevices)
        {
            NewDevices = newDevices;
        }
    }
}
