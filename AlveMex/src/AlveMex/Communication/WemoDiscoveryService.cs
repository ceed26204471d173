/*
 * Discovers switch devices and bridge links by UPnP root-device search and reports them as
 * sources. GetAllWemoDevicesPrivate classifies each search response: the bridge device type
 * becomes a WeMoLink, and a root device exposing the basic-event service becomes a built Device
 * with a switch type. GetAvailableSources runs a fresh search, returns one WemoClient for all
 * found devices plus each link not yet in the source list, and stores the devices as a cache.
 * GetAllWemoDevices returns that cache while it is under 60 seconds old and otherwise searches
 * without refreshing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Upnp;

namespace AlveMex.Communication
{
    /// <summary>
    /// Result pair from one search: the built client devices and the bridge links, each copied out
    /// to an array.
    /// </summary>
    internal class WemoDevicesFound
    {
        internal Device[] WemoClientDevices { get; }
        internal AlveMex.Data.WeMoLink[] WemoLinks { get; }

        public WemoDevicesFound(Device[] wemoClientDevices, AlveMex.Data.WeMoLink[] wemoLinks)
        {
            WemoClientDevices = wemoClientDevices;
            WemoLinks = wemoLinks;
        }
    }

    internal class WemoDiscoveryService : IDiscoveryService
    {
        #region Fields

        /// <summary>
        /// Set only by GetAvailableSources, together with its timestamp.
        /// </summary>
        private Device[] _deviceCache;
        private DateTime _deviceCacheTimestamp;
        /// <summary>
        /// UDNs whose root data matched neither the bridge type nor the basic-event service; later
        /// searches on this instance skip them without fetching their descriptions.
        /// </summary>
        private readonly List<string> _ignoredUdns = new List<string>();

        #endregion Fields

        #region Private Methods

        internal async Task<Device[]> GetAllWemoDevices(CancellationToken cancellationToken1)
        {
            // With no cache, or one 60 seconds old or older, a new search runs and its result is
            // not stored back into the cache.
            if (_deviceCache != null)
                if (DateTime.Now.Subtract(_deviceCacheTimestamp).TotalSeconds < 60)
                    return _deviceCache;

            return (await GetAllWemoDevicesPrivate(cancellationToken1)).WemoClientDevices;
        }

        private async Task<WemoDevicesFound> GetAllWemoDevicesPrivate(
            CancellationToken cancellationToken1)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken1))
            {
                var linkedToken = cts.Token;

                var sources = new List<AlveMex.Data.WeMoLink>();
                var wemoClientDevices = new List<Device>();
                var currentUdns = new List<string>();

                // UDNs already known, either as links or as devices inside an existing WemoClient;
                // finding one of these does not shorten the search.
                foreach (var source in Devices.Current.Sources)
                    if (source is AlveMex.Data.WeMoLink wemoLink)
                        currentUdns.Add(wemoLink.UDN);
                    else if (source is AlveMex.Data.WemoClient wemoClient)
                        foreach (var device in wemoClient.Devices)
                            currentUdns.Add(device.Id);

                var browser = new UpnpDiscovery("upnp:rootdevice");
                // Runs once per search response and may run concurrently, so the shared lists are
                // locked; any exception, such as a failed description fetch, is swallowed and the
                // UDN is not ignored.
                EventHandler<SearchResponseMessage> handler = async (s, announcement) =>
                {
                    try
                    {
                        bool ignored;
                        lock (_ignoredUdns) ignored = _ignoredUdns.Contains(announcement.UDN);
                        if (!ignored)
                        {
                            var isWemoDevice = false;
                            var upnpData = await UpnpLocations.GetRootData(announcement, linkedToken);
                            var rootDevice = upnpData.RootDevice;

                            if (rootDevice.DeviceType == "urn:Belkin:device:bridge:1")
                            {
                                var source = new AlveMex.Data.WeMoLink
                                {
                                    UDN = rootDevice.Udn
                                };

                                lock (sources) sources.Add(source);

                                isWemoDevice = true;
                            }
                            else
                            {
                                // Only the root device's own services are checked, not those of
                                // nested devices.
                                var wemoDevice = rootDevice.Services.Where(x => x.ServiceId == "urn:Belkin:serviceId:basicevent1").FirstOrDefault();
                                if (wemoDevice != null)
                                {
                                    var device = new DeviceBuilder(announcement.UDN)
                                    {
                                        Name = rootDevice.FriendlyName,
                                        IsSwitch = true
                                    };

                                    // The controllee and insight types both map to Outlet, only
                                    // the dimmer type is marked as level-capable, and any unlisted
                                    // type becomes Automatic.
                                    switch (rootDevice.DeviceType)
                                    {
                                        case "urn:Belkin:device:controllee:1":
                                            device.SwitchType = SwitchType.Outlet;
                                            break;

                                        case "urn:Belkin:device:insight:1":
                                            device.SwitchType =  SwitchType.Outlet;
                                            break;

                                        case "urn:Belkin:device:dimmer:1":
                                            device.SwitchType = SwitchType.Dimmer;
                                            device.IsSwitchLevel = true;
                                            break;

                                        case "urn:Belkin:device:lightswitch:1":
                                            device.SwitchType = SwitchType.Switch;
                                            break;

                                        default:
                                            device.SwitchType = SwitchType.Automatic;
                                            break;
                                    }

                                    lock (wemoClientDevices) wemoClientDevices.Add(device.Build());

                                    isWemoDevice = true;
                                }
                            }

                            if (isWemoDevice)
                            {
                                // Only a device not already known ends the search five seconds
                                // later; each such later match resets that deadline again.
                                if (!currentUdns.Contains(announcement.UDN))
                                {
                                    cts.CancelAfter(5000);
                                    return;
                                }
                            }
                            else
                            {
                                lock (_ignoredUdns) _ignoredUdns.Add(announcement.UDN);
                            }
                        }
                    }
                    catch { }
                };

                browser.DeviceAdded += handler;
                await browser.Search(linkedToken, 60);
                browser.DeviceAdded -= handler;

                // Both lists are copied under their locks because handlers may still be running
                // after the search returns.
                lock (wemoClientDevices) lock (sources) return new WemoDevicesFound(wemoClientDevices.ToArray(), sources.ToArray());
            }
        }

        #endregion Private Methods

        #region Methods

        public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken)
        {
            var result = await GetAllWemoDevicesPrivate(cancellationToken);
            var sources = new List<AlveMex.Data.BaseDeviceSource>();

            // A single WemoClient stands for all found devices, however many there are.
            if (result.WemoClientDevices.Length > 0)
                sources.Add(new AlveMex.Data.WemoClient());

            // A link is skipped when a WeMoLink with the same UDN is already a source; client
            // devices are not filtered this way.
            foreach (var wemoLink in result.WemoLinks)
                if (Devices.Current.Sources.OfType<AlveMex.Data.WeMoLink>().Where(x => x.UDN == wemoLink.UDN).FirstOrDefault() == null)
                    sources.Add(wemoLink);

            // Each full search here refreshes the cache that GetAllWemoDevices reuses for up to 60
            // seconds.
            _deviceCache = result.WemoClientDevices;
            _deviceCacheTimestamp = DateTime.Now;

            return sources;
        }

        #endregion Methods
    }
}
