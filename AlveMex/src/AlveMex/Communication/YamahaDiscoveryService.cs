/*
 * Finds Yamaha devices on the local network through a UPnP root-device search and returns them as
 * new sources. Each search response runs an async handler. The handler skips UDNs already in
 * Devices.Current.Sources or ignored earlier, fetches the device description and lets its XML pick
 * the kind. An X_device element with X_yxcControlURL becomes a MusicCast entry, and one with
 * X_controlURL becomes a receiver. A plain device whose manufacturer contains YAMAHA is probed
 * with a Basic_Status request and, if it answers, added as a receiver. Each find cuts the search
 * to two more seconds, and errors inside a handler only leave that device out.
 */
using AlveMex.Net.Http;
using AlveMex.Net.Upnp;
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlveMex.Communication
{
    class YamahaDiscoveryService : IDiscoveryService
    {
        /// <summary>
        /// One HttpClient from HttpClientManager is shared by every instance and call.
        /// </summary>
        static YamahaDiscoveryService()
        {
            Http = HttpClientManager.Get();
        }

        /// <summary>
        /// UDNs whose description had X_device but neither control URL. The list lasts for the
        /// instance's lifetime, so later searches skip these without refetching. It is locked on
        /// itself because handlers may run at the same time.
        /// </summary>
        private readonly List<string> _ignoredUdns = new List<string>();

        private static readonly HttpClient Http;

        public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken1)
        {
            // A linked source lets the caller's token still cancel everything, while CancelAfter
            // below ends the search early without touching the caller's token.
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken1))
            {
                var devices = new List<AlveMex.Data.BaseDeviceSource>();

                // Snapshot of Yamaha UDNs already known, taken once before the search starts.
                var currentYamahaUdns = new List<string>();
                foreach (var device in Devices.Current.Sources)
                {
                    if (device is AlveMex.Data.YamahaMusicCast)
                    {
                        currentYamahaUdns.Add(((AlveMex.Data.YamahaMusicCast)device).UDN);
                    }
                    else if (device is AlveMex.Data.YamahaReceiver)
                    {
                        currentYamahaUdns.Add(((AlveMex.Data.YamahaReceiver)device).UDN);
                    }
                }

                var linkedToken = cts.Token;

                var browser = new UpnpDiscovery("upnp:rootdevice");

                // The lambda is async void, so raising DeviceAdded does not wait for it to finish.
                // That is why the shared devices list is locked on every access.
                EventHandler<SearchResponseMessage> handler = async (s, announcement) =>
                {
                    try
                    {

                        lock (_ignoredUdns)
                        {
                            if (currentYamahaUdns.Contains(announcement.UDN) || _ignoredUdns.Contains(announcement.UDN))
                            {
                                return;
                            }
                        }

                        // Fetches the UPnP device description from the announced location under
                        // the linked token.
                        using (var info = await Http.GetAsync(announcement.Location, linkedToken))
                        {
                            var deviceBytes = await info.Content.ReadAsByteArrayAsync();
                            var document = System.Xml.Linq.XDocument.Parse(Encoding.UTF8.GetString(deviceBytes, 0, deviceBytes.Length)).Root;
                            XElement rendererDevice = document?.ElementByLocalName("X_device");
                            if (rendererDevice != null)
                            {
                                // Namespaces are read from the elements themselves, so lookups
                                // match whatever namespace the description declares.
                                XNamespace ns = document.Name.Namespace;
                                XNamespace rendererNs = rendererDevice.Name.Namespace;

                                var friendlyName = document.Element(ns + "device")?.Element(ns + "friendlyName")?.Value;

                                // X_URLBase may be absent, which leaves URI null.
                                var xURLBase = rendererDevice.Descendants(rendererNs + "X_URLBase")
                                                    .FirstOrDefault();

                                var yxcControlURL = rendererDevice.Descendants(rendererNs + "X_yxcControlURL")
                                                    .FirstOrDefault();

                                var controlUrl = rendererDevice.Descendants(rendererNs + "X_controlURL")
                                                  .FirstOrDefault();

                                // The yxc control URL is checked first, so a description listing
                                // both URLs yields a MusicCast entry.
                                if (yxcControlURL != null)
                                {
                                    var digitalRenderer = new AlveMex.Data.YamahaMusicCast();
                                    digitalRenderer.DisplayName = friendlyName;
                                    digitalRenderer.URI = xURLBase?.Value;
                                    digitalRenderer.UDN = announcement.UDN;
                                    lock (devices) { devices.Add(digitalRenderer); }
                                    // CancelAfter restarts the timer on each call, so the search
                                    // ends 2000 ms after the latest find.
                                    cts.CancelAfter(2000);
                                }
                                else if (controlUrl != null)
                                {
                                    var digitalRenderer = new AlveMex.Data.YamahaReceiver();
                                    digitalRenderer.DisplayName = friendlyName;
                                    digitalRenderer.URI = xURLBase?.Value;
                                    digitalRenderer.UDN = announcement.UDN;
                                    lock (devices) { devices.Add(digitalRenderer); }
                                    cts.CancelAfter(2000);
                                }
                                else
                                {
                                    lock (_ignoredUdns) { _ignoredUdns.Add(announcement.UDN); }
                                }
                            }
                            else
                            {
                                XElement device = document?.ElementByLocalName("device");
                                // The manufacturer check is case-insensitive through ToUpper. The
                                // comparison with true turns a null anywhere in the chain into
                                // false.
                                if (device != null && device.ElementByLocalName("manufacturer")?.Value?.ToUpper()?.Contains("YAMAHA") == true)
                                {
                                    var presentationUrlEl = device?.ElementByLocalName("presentationURL")?.Value;
                                    var modelNameEl = device?.ElementByLocalName("modelName")?.Value;

                                    // Main-zone Basic_Status query, posted to the presentationURL
                                    // host by SendHttpRequest.
                                    string data = "<YAMAHA_AV cmd=\"GET\"><Main_Zone><Basic_Status>GetParam</Basic_Status></Main_Zone></YAMAHA_AV>";

                                    string response = await SendHttpRequest(presentationUrlEl, data, linkedToken);

                                    // A reply that does not parse as XML throws, and the catch
                                    // drops the device. Only receivers that answer the control
                                    // request are added.
                                    var mainZone = XDocument.Parse(response).Root.Element("Main_Zone");

                                    var receiver = new AlveMex.Data.YamahaReceiver();
                                    receiver.DisplayName = "Yamaha " + modelNameEl;
                                    receiver.URI = presentationUrlEl;
                                    receiver.UDN = announcement.UDN;
                                    lock (devices) { devices.Add(receiver); }
                                    cts.CancelAfter(2000);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // fail silently
                    }
                };

                browser.DeviceAdded += handler;
                await browser.Search(linkedToken, 60);
                browser.DeviceAdded -= handler;

                // Returns a copy taken under the lock.
                lock (devices) { return devices.ToList(); }
            }
        }

        /// <summary>
        /// Prepends an XML declaration and posts the command to /YamahaRemoteControl/ctrl. Because
        /// that path is absolute, it replaces any path in baseUrl and keeps only the scheme, host
        /// and port. A non-success status throws through EnsureSuccessStatusCode.
        /// </summary>
        private async Task<string> SendHttpRequest(string baseUrl, string command, CancellationToken cancellationToken)
        {
            var soapMessageBody = $"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n{command}";

            using (var httpContent = new StringContent(soapMessageBody, Encoding.UTF8, "text/xml"))
            using (var response = await Http.PostAsync(new Uri(new Uri(baseUrl), "/YamahaRemoteControl/ctrl"), httpContent, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                // Strips quotes from a quoted charset, so "UTF-8" in quotes becomes UTF-8 and
                // ReadAsStringAsync sees a plain encoding name.
                if (response.Content.Headers.ContentType != null
                    && response.Content.Headers.ContentType.CharSet != null
                    && response.Content.Headers.ContentType.CharSet.Contains(@""""))
                {
                    response.Content.Headers.ContentType.CharSet = response.Content.Headers.ContentType.CharSet.Replace(@"""", "");
                }
                return await response.Content.ReadAsStringAsync();
            }
        }
    }
}
