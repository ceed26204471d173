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
/// The SSDP search of DeviceService: sends the M-SEARCH to
/// AppSettings.SsdpAddress (the multicast group unless set) from every host address once per run start.
/// </summary>
internal sealed partial class DeviceService
{
    /// <summary>
    /// The known locations are cleared before searching, so only devices answering again are
    /// known. The search runs for 60 s, with cancellation and errors ignored.
    /// </summary>
    async partial void SearchUpnpDevices(CancellationToken token)
    {
        // UpnpDiscovery receives the replies on its own sockets and feeds UpnpLocations.
        AlveMex.Net.Upnp.UpnpDiscovery search = new AlveMex.Net.Upnp.UpnpDiscovery("upnp:rootdevice");
        try
        {
            AlveMex.Net.Upnp.UpnpLocations.Clear();
            await search.Search(token, 60);
        }
        catch (TaskCanceledException)
        {
        }
        catch
        {
        }
    }
}
}
