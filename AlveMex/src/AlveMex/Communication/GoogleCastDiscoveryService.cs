using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zeroconf;

namespace AlveMex.Communication
{
    /// <summary>
    /// Looks for cast devices by mDNS. All of them are served by one Google Cast source, so a
    /// single source is offered when any device answers and none is configured yet.
    /// </summary>
    internal class GoogleCastDiscoveryService : IDiscoveryService
    {
        internal const string ServiceName = "_googlecast._tcp.local.";

        public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken)
        {
            if (AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.GoogleCast>().Any())
                return null;

            var hosts = await ZeroconfResolver.ResolveAsync(ServiceName, TimeSpan.FromSeconds(4), cancellationToken);
            if (hosts != null && hosts.Count > 0)
            {
                return new List<AlveMex.Data.BaseDeviceSource>
                {
                    new AlveMex.Data.GoogleCast()
                };
            }
            return null;
        }
    }
}
