/*
 * Finds receivers on the local network by running a UPnP root-device search and probing each new
 * responder with an XML command request, then returns them as sources to add. The discovery
 * handler runs once per search response and may run concurrently, so the result dictionary and the
 * ignored-UDN list are locked on each access. Once any device from one of the two accepted
 * manufacturers is found, the search ends two seconds later. When nothing is found, the user is
 * offered a manual address entry, which becomes a single receiver source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using AlveMex.Data;
using AlveMex.Net.Http;
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;

namespace AlveMex.Communication
{
    internal class DMDiscoveryService : IDiscoveryService
    {
        #region Fields

        /// <summary>
        /// UDNs whose root data matched neither accepted manufacturer; the list lives as long as
        /// this instance, so later searches skip fetching those descriptions again.
        /// </summary>
        private readonly List<string> _ignoredUdns = new List<string>();

        #endregion Fields

        #region Methods

        public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken1)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken1))
            {
                var linkedToken = cts.Token;
                var devices = new Dictionary<string, AlveMex.Data.BaseDeviceSource>();

                // Snapshot of receivers already in the source list, taken before searching; their
                // announcements are skipped but never added to the ignored list.
                var currentDMs = new List<string>();
                foreach (var source in Devices.Current.Sources)
                    if (source is AlveMex.Data.DMReceiver)
                        currentDMs.Add(((AlveMex.Data.DMReceiver)source).UDN);

                var browser = new UpnpDiscovery("upnp:rootdevice");
                // Runs once per search response as an async lambda; the outer catch swallows any
                // failure, and a response whose root data could not be fetched is not ignored, so
                // it is tried again on the next search.
                EventHandler<SearchResponseMessage> handler = async (s, announcement) =>
                    {
                        try
                        {
                            bool ignored;
                            lock (_ignoredUdns) ignored = _ignoredUdns.Contains(announcement.UDN);
                            if (!currentDMs.Contains(announcement.UDN) && !ignored)
                            {
                                var upnpData = await UpnpLocations.GetRootData(announcement, linkedToken);
                                var rootDevice = upnpData.RootDevice;

                                if (rootDevice.IsManufacturedBy("Denon") || rootDevice.IsManufacturedBy("Marantz"))
                                {
                                    var port = rootDevice.X_WebAPIPort;
                                    var host = announcement.Location.Host;
                                    // A positive web API port is appended after the host, so port
                                    // 8080 adds ":8080"; zero or a negative value leaves the
                                    // scheme's default port.
                                    var url = (port > 0 ? string.Format("http://{0}:{1}", host, port) : "http://" + host);

                                    // A failed probe, or a UDN already in the dictionary (Add
                                    // throws on a duplicate key), is swallowed here, so that
                                    // device is simply left out and the handler carries on.
                                    try
                                    {
                                        if (await IsValidReceiver(url, linkedToken))
                                            lock (devices) devices.Add(rootDevice.Udn, new AlveMex.Data.DMReceiver {
                                                DisplayName = rootDevice.FriendlyName,
                                                URI = url,
                                                UDN = rootDevice.Udn,
                                                Manufacturer = rootDevice.Manufacturer });
                                    }
                                    catch { }

                                    // Reached for any device from an accepted manufacturer,
                                    // whether or not the probe succeeded.
                                    if (!linkedToken.IsCancellationRequested)
                                    {
                                        // The extra HeosClient source is offered only while none
                                        // exists yet and some device in the root device's tree has
                                        // the given type; its key adds a suffix to the UDN so it
                                        // cannot clash with the receiver entry.
                                        if (!Devices.Current.Sources.OfType<AlveMex.Data.HeosClient>().Any() &&
                                            Enumerable.Any(rootDevice.Flatten(x => x.Devices), x => x.DeviceType == "urn:schemas-denon-com:device:ACT-Denon:1"))
                                                lock (devices) devices.Add(rootDevice.Udn + ":HEOS", new AlveMex.Data.HeosClient { HostName = host });

                                        // Ends the search two seconds after this match; each later
                                        // match calls CancelAfter again and pushes the deadline
                                        // back by another two seconds.
                                        cts.CancelAfter(2000);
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
                // Returns when the search ends or the linked token is cancelled, either by the
                // caller or by a CancelAfter in the handler.
                await browser.Search(linkedToken, 60);
                browser.DeviceAdded -= handler;

                // Fallback path: with no devices found, the user may type an address and port
                // instead.
                if (devices.Count == 0)
                {
                    var retryResult = await DeviceService.Current.DisplayAlert(null, "We couldn't find any new devices on your network.  However, if you know its IP Address we can attempt to connect directly.  Would you like to try?", "Yes", "No");
                    if (retryResult == true)
                    {
                        var ipObject = new IPObject();
                        var editor = new IPObjectEditor(ipObject, true, IsValidReceiver);
                        var result = await DeviceService.Current.AppManager.ShowEditorOnMain(editor, new EditorOptions { IsNameEntryVisible = false });

                        if (result == EditorResult.Save)
                        {
                            var source = new AlveMex.Data.DMReceiver();
                            source.DisplayName = "Denon AVR";
                            source.URI = string.Format("http://{0}:{1}", ipObject.IPAddress, ipObject.Port);
                            source.Manufacturer = "Denon";

                            // The manual entry has no UDN, so it is keyed by the empty string; at
                            // most one is added per call.
                            devices.Add(string.Empty, source);
                        }
                    }
                }
                
                // Handlers still awaiting a probe may write to the dictionary after the search
                // ends, so the copy is taken under the lock.
                lock (devices) return devices.Values.ToList();
            }
        }

        /// <summary>
        /// Variant that throws instead of returning a flag: it builds an http URL from the address
        /// and port and delegates to the string overload.
        /// </summary>
        public async Task IsValidReceiver(IPObject ipObject, CancellationToken cancellationToken)
        {
            var connectionString = string.Format("http://{0}:{1}", ipObject.IPAddress, ipObject.Port);
            if (!await IsValidReceiver(connectionString, cancellationToken))
            {
                throw new Exception("The device is not a valid AVR");
            }
        }

        /// <summary>
        /// Posts one XML batch of four cmd entries to the AppCommand endpoint under the URL, and
        /// treats the device as valid only when the reply's root has exactly four child elements. A
        /// non-success status, a network failure, cancellation or a reply that is not well-formed
        /// XML throws rather than returning false.
        /// </summary>
        public async Task<bool> IsValidReceiver(string url, CancellationToken cancellationToken)
        {
            var getContent = new System.Text.StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<tx>")
                .Append(@"<cmd id=""1"">")
                .Append("GetDeletedSource")
                .Append(@"</cmd>")
                .Append(@"<value>")
                .Append("1")
                .Append(@"</value>")
                .Append(@"<cmd id=""1"">")
                .Append("GetZoneName")
                .Append(@"</cmd>")
                .Append(@"<cmd id=""1"">")
                .Append("GetRenameSource")
                .Append(@"</cmd>")
                .Append(@"<cmd id=""1"">")
                .Append("GetDeletedNetworkSource")
                .Append(@"</cmd>")
                .Append("</tx>");

            using (var response =
                await HttpClientManager.Get().PostAsync(url + "/goform/AppCommand.xml",
                    new StringContent(getContent.ToString()), cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                var responseBody =
                    (await response.Content.ReadAsStringAsync()).Replace("& ", "&amp; ");
                var x = XDocument.Parse(responseBody).Root;
                var elements = x.Elements().ToArray();
                if (elements.Length != 4)
                {
                    //not a valid Denon/Marantz
                    return false;
                }
                else
                {
                    return true;
                }
            }

        }

        #endregion Methods
    }
}
