/*
 * Finds Harmony hubs on the local network that are not yet configured, trying three ways in turn
 * and stopping at the first that yields anything. First the Harmony discovery browse, then a UPnP
 * search for the Harmony device type, and finally, after asking the user, an IP address entered by
 * hand. A linked cancellation source lets the first two stages end early: once a new hub is seen,
 * the search is cut short after a few more seconds so further hubs can still answer. UDNs that
 * answer UPnP but turn out to be other device types are remembered across calls on the same
 * instance and skipped afterwards.
 */
using Harmony;
using AlveMex.Data;
using AlveMex.Net.Upnp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Device = AlveMex.Data.Device;

namespace AlveMex.Communication
{
    internal class HarmonySourceDiscoveryService : IDiscoveryService
    {
        /// <summary>
        /// UDNs whose UPnP root device was not a Harmony hub; checked by both discovery stages and
        /// filled only by the UPnP stage.
        /// </summary>
        private readonly List<string> _ignoredUdns = new List<string>();

        public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var linkedToken = cts.Token;
                var newDevices = new List<AlveMex.Data.BaseDeviceSource>();
                var nothingFound = true;
                // Deferred LINQ query, so each Contains call re-reads the current sources rather
                // than a snapshot.
                var currentIdentifiers = Devices.Current.Sources.OfType<Data.HarmonyHub>().Select(x => x.UDN);
                if (newDevices.Count == 0)
                {
                    var discovery = new HarmonyDiscoveryService();
                    var handler = new EventHandler<HubFoundEventArgs>((s, e) =>
                    {
                        nothingFound = false;
                        var hubInfo = e.HubInfo;
                        var udn = hubInfo.UDN();
                        if (!currentIdentifiers.Contains(udn) && !_ignoredUdns.Contains(udn))
                        {
                            newDevices.Add(new Data.HarmonyHub
                            {
                                DisplayName = hubInfo.FriendlyName,
                                HostName = hubInfo.IP,
                                UDN = udn,
                                RemoteId = hubInfo.RemoteId
                            });
                            // After a new hub is found, the browse is allowed two more seconds to
                            // collect others; each further hub pushes the deadline out again.
                            cts.CancelAfter(2000);
                        }
                    });
                    discovery.HubFound += handler;
                    await discovery.Browse(linkedToken);
                    discovery.HubFound -= handler;
                }
                if (newDevices.Count == 0 && !linkedToken.IsCancellationRequested)
                {
                    // Runs only if the browse found nothing and the caller did not cancel.
                    var browser = new UpnpDiscovery("urn:myharmony-com:device:harmony:1");
                    var harmonyResponses = new List<Tuple<SearchResponseMessage, string>>();
                    // Async handler: the root device description is fetched per announcement, so
                    // responses may arrive concurrently and the shared lists are locked. Fetch
                    // failures are swallowed so one bad device does not stop the search.
                    var handler = new EventHandler<SearchResponseMessage>(async (s, announcement) =>
                    {
                        try
                        {
                            bool ignored;
                            lock (_ignoredUdns) ignored = _ignoredUdns.Contains(announcement.UDN);
                            if (!currentIdentifiers.Contains(announcement.UDN) && !ignored)
                            {
                                var rootData = await UpnpLocations.GetRootData(announcement, linkedToken);
                                if (rootData.RootDevice.DeviceType == "urn:myharmony-com:device:harmony:1")
                                {
                                    nothingFound = false;
                                    lock (harmonyResponses) harmonyResponses.Add(new Tuple<SearchResponseMessage, string>(announcement, rootData.RootDevice.FriendlyName));
                                    // Like the browse stage, a match gives the search five more
                                    // seconds before the linked token cancels it.
                                    cts.CancelAfter(5000);
                                }
                                else
                                {
                                    lock (_ignoredUdns) _ignoredUdns.Add(announcement.UDN);
                                }
                            }
                        }
                        catch
                        {
                        }
                    });
                    browser.DeviceAdded += handler;
                    await browser.Search(linkedToken, 25);
                    browser.DeviceAdded -= handler;
                    List<Tuple<SearchResponseMessage, string>> responses;
                    // Copies the collected responses under the lock, because handlers may still be
                    // running when Search returns.
                    lock (harmonyResponses) responses = harmonyResponses.ToList();
                    foreach (var harmonyResponse in responses)
                    {
                        var searchResponse = harmonyResponse.Item1;
                        // Uses the caller's token, not the linked one, which the five-second timer
                        // may already have cancelled.
                        var remoteId = await HarmonyHub.GetRemoteId(searchResponse.Location.Host, cancellationToken);
                        newDevices.Add(new Data.HarmonyHub
                        {
                            DisplayName = harmonyResponse.Item2,
                            HostName = searchResponse.Location.Host,
                            UDN = searchResponse.UDN,
                            RemoteId = remoteId
                        });
                    }
                }
                // The manual-entry prompt appears only when both automatic stages came up empty
                // and the caller did not cancel; the dialog result must be exactly true.
                if (newDevices.Count == 0 && !linkedToken.IsCancellationRequested &&
                    await DeviceService.Current.DisplayAlert(null, "We couldn't find any new devices on your network.  However, if you know its IP Address we can attempt to connect directly.  Would you like to try?", "Yes", "No") == true)
                {
                    var ipObject = new IPObject();
                    var editor = new IPObjectEditor(ipObject, false);
                    if (await DeviceService.Current.AppManager.ShowEditorOnMain(editor, new EditorOptions { IsNameEntryVisible = false }) == EditorResult.Save)
                    {
                        var remoteId = await HarmonyHub.GetRemoteId(ipObject.IPAddress, cancellationToken);
                        // A hand-entered hub has a fixed display name and no UDN.
                        newDevices.Add(new Data.HarmonyHub
                        {
                            DisplayName = "Harmony",
                            HostName = ipObject.IPAddress,
                            RemoteId = remoteId
                        });
                    }
                }
                return newDevices;
            }
        }
    }
}
