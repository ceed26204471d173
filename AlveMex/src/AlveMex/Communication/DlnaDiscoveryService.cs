/*
 * Finds UPnP root devices on the local network that are not yet listed as sources, and returns
 * those that hold a supported device type. GetAvailableSources starts a search for
 * "upnp:rootdevice". Each response runs an async handler that fetches the device description and
 * checks it with HasSupportedDevice. The handler then either adds a new source or records the UDN
 * as ignored. The ignore list lives on the instance, so later calls skip rejected devices without
 * fetching their descriptions again.
 */
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class DlnaDiscoveryService : IDiscoveryService
    {
        /// <summary>
        /// UDNs whose descriptions held no supported device. The list is kept across calls and is
        /// locked wherever the async handlers read or write it.
        /// </summary>
        private readonly List<string> _ignoredUdns = new List<string>();

        public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken1)
        {
            // The linked source lets the search end when the caller cancels or when CancelAfter
            // fires after a find, and the caller's own token is never cancelled here.
            using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken1))
            {
                var linkedToken = cts.Token;
                // UDNs of root devices that already exist as sources; announcements for these are
                // skipped before any network request.
                var currentRoots = new List<string>();

                foreach (var source in Devices.Current.Sources)
                {
                    if (source is AlveMex.Data.UpnpRootDevice upnpSource)
                    {
                        currentRoots.Add(upnpSource.UDN);
                    }
                }

                var sources = new List<AlveMex.Data.BaseDeviceSource>();

                var browser = new UpnpDiscovery("upnp:rootdevice");
                EventHandler<SearchResponseMessage> processFoundDevice = async (s, announcement) =>
                {
                    // An exception while fetching or checking one announcement is swallowed, so
                    // that device is left out and the search goes on.
                    try
                    {
                        if (!currentRoots.Contains(announcement.UDN))
                        {
                            lock (_ignoredUdns)
                            {
                                if (_ignoredUdns.Contains(announcement.UDN))
                                {
                                    return;
                                }
                            }

                            var rootData = await UpnpLocations.GetRootData(announcement, linkedToken);
                            var rootDevice = rootData.RootDevice;

                            // Roots from the excluded manufacturer are rejected even when they
                            // have a supported type, and they go into the ignore list like any
                            // other rejection.
                            if (HasSupportedDevice(rootDevice) && !rootDevice.IsManufacturedBy("MiOS"))
                            {
                                var source = new AlveMex.Data.UpnpRootDevice
                                {
                                    DisplayName = rootDevice.FriendlyName,
                                    UDN = announcement.UDN
                                };
                                lock (sources)
                                {
                                    sources.Add(source);
                                }

                                // Each new find reschedules cancellation to 5000 ms from now and
                                // replaces any earlier schedule. The search therefore ends about
                                // five seconds after the last supported device answers, or earlier
                                // if Search returns on its own.
                                cts.CancelAfter(5000);
                            }
                            else
                            {
                                lock (_ignoredUdns)
                                {
                                    _ignoredUdns.Add(announcement.UDN);
                                }
                            }
                        }
                    }
                    catch { }
                };
                browser.DeviceAdded += processFoundDevice;

                await browser.Search(linkedToken, 60);

                // After the handler is detached, the result is copied under the same lock the
                // handlers use when adding to the list.
                browser.DeviceAdded -= processFoundDevice;

                lock (sources)
                {
                    return sources.ToList();
                }
            }
        }

        /// <summary>
        /// Decides recursively whether a device, or any device embedded in it, is of a supported
        /// type. Light types always count. Media renderers count unless one of the listed
        /// manufacturers made them; in that case break leads to false without checking embedded
        /// devices. Any other type counts only through an embedded device, so a root of unknown
        /// type that holds a DimmableLight:1 returns true.
        /// </summary>
        private bool HasSupportedDevice(AlveMex.Net.Upnp.Data.Device rootDevice)
        {
            switch (rootDevice.DeviceType)
            {
                case "urn:schemas-upnp-org:device:BinaryLight:1":
                case "urn:schemas-upnp-org:device:DimmableLight:1":
                    return true;
                case "urn:schemas-upnp-org:device:MediaRenderer:1":
                case "urn:schemas-upnp-org:device:MediaRenderer:2":
                    if (rootDevice.IsManufacturedBy("Denon") ||
                        rootDevice.IsManufacturedBy("Marantz") ||
                        rootDevice.IsManufacturedBy("Yamaha") ||
                        rootDevice.IsManufacturedBy("Onkyo") ||
                        rootDevice.IsManufacturedBy("Integra") ||
                        rootDevice.IsManufacturedBy("Pioneer") ||
                        rootDevice.IsManufacturedBy("Sonos") ||
                        rootDevice.IsManufacturedBy("LG"))
                    {
                        break;
                    }
                    return true;
                default:
                    if (rootDevice.Devices != null)
                    {
                        foreach (var embeddedDevice in rootDevice.Devices)
                        {
                            if (HasSupportedDevice(embeddedDevice))
                            {
                                return true;
                            }
                        }
                    }
                    break;
            }

            return false;
        }
    }
}
