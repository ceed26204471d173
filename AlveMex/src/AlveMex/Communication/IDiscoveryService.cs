/*
 * Declares one cancellable async call that lists the device sources found.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal interface IDiscoveryService
    {
        Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken);
    }
}
