using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using AlveMex.Net.Upnp;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class WebOSTVDiscoveryService : IDiscoveryService
    {
        // UDNs of devices that turned out not to be WebOS TVs
        private readonly List<string> _ignoredUdns = new List<string>();

        /// <summary>
        /// Searches UPnP for LG TVs, stopping about 2 s after the first hit or at the search limit,
        /// then keeps only TVs that accept a connection.
        /// </summary>
        public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken1)
        {
            // The linked source lets the handler shorten the search without cancelling the
            // caller's token.
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken1))
            {
                var cancellationToken = cts.Token;

                // Overall device list
                var devices = new Dictionary<string, AlveMex.Data.BaseDeviceSource>();
                // TVs that are already configured are skipped so they are not offered again.
                var currentTVs = new List<string>();

                foreach (var deviceSource in Devices.Current.Sources)
                {
                    if (deviceSource is AlveMex.Data.WebOSTV tv)
                        currentTVs.Add(tv.UDN);
                }

                // Add callback to the browser
                var browser = new UpnpDiscovery("urn:schemas-upnp-org:device:Basic:1");
                // Async void handler: exceptions would escape, so the whole body is wrapped in a
                // catch.
                EventHandler<SearchResponseMessage> handler = async (s, announcement) =>
                {
                    try
                    {
                        var udn = announcement.UDN;

                        // Does the announcement relate to an already added device?
                        if (currentTVs.Contains(udn))
                            return;

                        // Skip it if we've discovered and it's not an WebOS TV
                        lock (_ignoredUdns)
                        {
                            if (_ignoredUdns.Contains(udn))
                                return;
                        }

                        var root = await UpnpLocations.GetRootData(announcement, cancellationToken);
                        const string modelName = "LG Smart TV";
                        // Matches the exact model name only; any other device is added to the
                        // ignore list for later searches.
                        if (root.RootDevice.ModelName == modelName)
                        {
                            // Discovered a new device
                            lock (devices)
                            devices[udn] = new AlveMex.Data.WebOSTV
                            {
                                DisplayName = modelName,
                                HostName = announcement.Location.Host,
                                UDN = udn
                            };

                            // found the TV, wait just a couple of seconds
                            // so we'll get other TVs as well
                            cts.CancelAfter(2000);
                        }
                        else
                        {
                            // ignore all replies from non WebOSTVs
                            lock (_ignoredUdns) { _ignoredUdns.Add(udn); }
                        }
                    }
                    catch
                    {
                        // Never mind
                    }
                };
                browser.DeviceAdded += handler;

                // Start discovery process
                await browser.Search(cancellationToken, 60);

                // Stop watching the browser
                browser.DeviceAdded -= handler;

                var validatedDevices = new List<AlveMex.Data.WebOSTV>();
                
                // Check each discovered TV by connecting to it
                List<AlveMex.Data.BaseDeviceSource> found;
                lock (devices) { found = new List<AlveMex.Data.BaseDeviceSource>(devices.Values); }
                foreach (AlveMex.Data.WebOSTV device in found)
                {
                    // Connects a copy so the discovered entry stays unchanged and does not hold
                    // sockets.
                    var actualSource = new WebOSTV(device);
                    try
                    {
                        // Uses the caller's token, because the linked one may already be cancelled
                        // by the 2 s cutoff.
                        await actualSource.ConnectSockets(false, cancellationToken1);
                        //
                        // get MAC address so we can initiate magic packets to wake
                        // up the device if it's in deep sleep
                        //
                        try
                        {
                            // A missing MAC address does not reject the TV; it only means it
                            // cannot be woken later.
                            await actualSource.UpdateMacAddress(cancellationToken1);
                        }
                        catch { }
                        validatedDevices.Add(device);
                    }
                    catch
                    {
                        // The failing TV is remembered as ignored and skipped; only a cancellation
                        // by the caller ends the whole discovery.
                        lock (_ignoredUdns) { _ignoredUdns.Add(device.UDN); }
                        if (cancellationToken1.IsCancellationRequested)
                            throw;
                    }
                    finally
                    {
                        // Runs even after a failed connect, so any half-open socket is closed.
                        await actualSource.DisconnectSockets(cancellationToken1);
                    }
                }

                return validatedDevices;
            }
        }
    }
}
