using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
/// <summary>
/// The rest of DeviceService: the UPnP event listener start and the reset of the UPnP state.
/// The members with no layer-A type are in src/DeviceHub.Rest.cs, the SSDP search in
/// DeviceService.Ssdp.cs (both out of the build).
/// </summary>
internal sealed partial class DeviceService
{
    /// <summary>
    /// Each service starts at most once per run, and only when a source of the matching type is
    /// registered. A discovery start failure leaves its flag false so a later call retries.
    /// </summary>
    partial void StartServices(CancellationToken token)
    {
        this.StartServiceDiscovery(token);
        if (!this.listenersStarted && System.Linq.Enumerable.Any(this.sources, (BaseDeviceSource x) => x is Sonos || x is UpnpRootDevice || x is WeMoLink || x is UpnpMediaServer1 || x is WemoClient))
        {
            // The sources whose UPnP services subscribe to GENA events (UpnpServiceBase.Connect).
            AlveMex.Net.Http.HttpServer.Start(token);
            this.listenersStarted = true;
        }
    }

    // mDNS: layer A resolves on each source's connect through ZeroconfResolver; the B-only
    // ServiceDiscovery start is in src/DeviceHub.Rest.cs.
    partial void StartServiceDiscovery(CancellationToken token);

    partial void ResetMediaState()
    {
        this.ClearBrowseEntries();
        AlveMex.Net.Http.HttpServer.ClearRequestHandlers();
        AlveMex.Net.Upnp.UpnpLocations.Clear();
    }

    // The UPnP browser (BrowseEntry) has no layer-A type: UPnP media servers are sources
    // (UpnpMediaServer1). Its clear is in src/DeviceHub.Rest.cs.
    partial void ClearBrowseEntries();
}
}
