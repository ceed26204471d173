/*
 * Looks for a HEOS device on the network through UPnP discovery and returns it as a single source.
 * Each search response triggers a fetch of that responder's root description. The first response
 * whose device tree contains the Denon ACT device type becomes the source and cancels the linked
 * token, which ends the search early. If the search ends without a match, null is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Linq;
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;

namespace AlveMex.Communication
{
    class HeosDiscoveryService : IDiscoveryService
    {
        public async Task<IEnumerable<Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken1)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken1))
            {
                var linkedToken = cts.Token;
                Data.BaseDeviceSource[] sources = null;
                var browser = new UpnpDiscovery("urn:schemas-denon-com:device:ACT-Denon:1");

                EventHandler<SearchResponseMessage> handler = async (s, announcement) =>
                {
                    // Any failure while fetching or reading the root data, including cancellation,
                    // is swallowed, so only that response is skipped.
                    try
                    {
                        var rootData = await UpnpLocations.GetRootData(announcement, linkedToken);
                        // The matching device may be nested below the root device, so the whole
                        // flattened device tree is checked.
                        var allDevices = rootData.RootDevice.Flatten(x => x.Devices);
                        if (allDevices.Any(x => x.DeviceType == "urn:schemas-denon-com:device:ACT-Denon:1"))
                        {
                            var heosClient = new Data.HeosClient();
                            heosClient.HostName = announcement.Location.Host;
                            sources = new Data.BaseDeviceSource[] { heosClient };
                            cts.Cancel();
                        }
                    }
                    catch
                    {
                    }
                };
                browser.DeviceAdded += handler;
                await browser.Search(linkedToken, 60);
                browser.DeviceAdded -= handler;
                return sources;
            }
        }
    }


}
