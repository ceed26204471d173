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
/// The SSDP search is in DeviceService.Ssdp.cs, the cameras in DeviceService.Cameras.cs.
/// </summary>
internal sealed partial class DeviceService
{
    /// <summary>
    /// The event listener starts at most once per run, and only when a source of the matching type
    /// is registered.
    /// </summary>
    partial void StartServices(CancellationToken token)
    {
        if (!this.listenersStarted && System.Linq.Enumerable.Any(this.sources, (BaseDeviceSource x) => x is Sonos || x is UpnpRootDevice || x is WeMoLink || x is UpnpMediaServer1 || x is WemoClient))
        {
            // The sources whose UPnP services subscribe to GENA events (UpnpServiceBase.Connect).
            AlveMex.Net.Http.HttpServer.Start(token);
            this.listenersStarted = true;
        }
    }

    partial void ResetMediaState()
    {
        AlveMex.Net.Http.HttpServer.ClearRequestHandlers();
        AlveMex.Net.Upnp.UpnpLocations.Clear();
    }
}
}
