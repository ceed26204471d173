/*
 * Finds bridges on the local network and turns newly found ones into registered device sources.
 * GetAvailableBridges first queries a remote discovery endpoint and, only when that yields
 * nothing, falls back to a UPnP search that inspects each responding device's description.
 * GetAvailableSources drops bridges whose ID is already registered, asks the user to press the
 * bridge's link button, then calls RequestUsernameAsync to obtain a username. All HTTP traffic
 * goes through SendRequestAsync, which returns the response body as a string.
 */
using AlveMex.Data;
using AlveMex.Net.Http;
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
internal sealed class HueDiscoveryService : IDiscoveryService
{
    #region Fields

	readonly HttpClient httpClient;

	/// <summary>
	/// UDNs of devices whose descriptions did not match; kept for the life of the instance, so
	/// repeat announcements and later searches skip fetching those descriptions again.
	/// </summary>
	readonly List<string> nonHueDevices = new List<string>();

	#endregion

	#region Constructors

	public HueDiscoveryService()
	{
		this.httpClient = HttpClientManager.Get();
	}

	#endregion

	#region Methods

	internal HttpClient GetHttpClient() {
		return this.httpClient;
	}

    /// <summary>
    /// Returns a copy of the bridges found; an exception in either discovery step ends that step
    /// and keeps whatever was already collected.
    /// </summary>
    internal async Task<IEnumerable<AlveMex.Data.HueBridge>> GetAvailableBridges(CancellationToken cancellationToken)
    {
        var bridges = new List<AlveMex.Data.HueBridge>();
        try
        {
            var response = await this.SendRequestAsync(HttpMethod.Get, "https://discovery.meethue.com", cancellationToken);
            var items = JArray.Parse(response);
            foreach (JToken item in items) {
                string id = (string)item["id"];
                string address = (string)item["internalipaddress"];
                // Entries missing either the id or the internal address are skipped.
                if (id != null && address != null) {
                    bridges.Add(new AlveMex.Data.HueBridge()
                    {
                        HostName = address,
                        BridgeID = id
                    });
                }
            }
        }
        catch { }

        // The UPnP fallback runs only when the remote step produced no bridges, including when it
        // threw.
        if (bridges.Count == 0)
        {
            try
            {
                // A linked source lets the caller's cancellation still stop the search, while a
                // match can shorten it independently.
                using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    var token = timeoutSource.Token;
                    var searcher = new UpnpDiscovery("urn:schemas-upnp-org:device:Basic:1");
                    // The handler can run for several responses at once, so both shared lists are
                    // only touched under a lock.
                    EventHandler<SearchResponseMessage> handler = async (sender, args) =>
                    {
                        try
                        {
                            lock (this.nonHueDevices)
                            {
                                if (this.nonHueDevices.Contains(args.UDN))
                                {
                                    return;
                                }
                            }

                            var description = await UpnpLocations.GetRootData(args, token);
                            var device = description.RootDevice;
                            // Any one of these case-insensitive text matches, or the exact model
                            // number literal, is enough to treat the device as a bridge.
                            if ((device.FriendlyName != null && device.FriendlyName.ToLower().Contains("philips hue")) ||
                                (device.ModelDescription != null && device.ModelDescription.ToLower().Contains("philips hue")) ||
                                (device.ModelName != null && device.ModelName.ToLower().Contains("philips hue")) ||
                                (device.ManufacturerUrl != null && device.ManufacturerUrl.ToLower().Contains("meethue")) ||
                                device.ModelNumber == "BSB002"
                                )
                            {
                                var bridge = new AlveMex.Data.HueBridge();
                                bridge.HostName = args.Location.Host;
                                // Inserts "fffe" at index 6, so a 12-character serial
                                // "abcdefghijkl" becomes "abcdeffffeghijkl".
                                bridge.BridgeID = device.SerialNumber.Insert(6, "fffe");
                                lock (bridges) bridges.Add(bridge);
                                // Each match reschedules cancellation, so the search stops 5000 ms
                                // after the latest match unless it ends sooner.
                                timeoutSource.CancelAfter(5000);
                            }
                            else
                            {
                                lock (this.nonHueDevices) this.nonHueDevices.Add(args.UDN);
                            }
                        }
                        catch { }
                    };
                    searcher.DeviceAdded += handler;
                    await searcher.Search(token, 60);
                    searcher.DeviceAdded -= handler;
                    searcher = null;
                    handler = null;
                }
            }
            catch { }
        }

        // Copied under the lock because handlers still in flight may be adding to the list.
        lock (bridges) return bridges.ToList();
    }

    public Task<string> SendRequestAsync(HttpMethod method, string url, CancellationToken cancellationToken)
    {
        return this.SendRequestAsync(method, url, null, cancellationToken);
    }
    /// <summary>
    /// With a null body no content is attached; a non-success status throws before the body is
    /// read.
    /// </summary>
    public async Task<string> SendRequestAsync(HttpMethod method, string url, string body, CancellationToken cancellationToken)
    {
        using (var request = new HttpRequestMessage(method, url))
        {
            if (body != null)
            {
                request.Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
            }

            using (var response = await this.GetHttpClient().SendAsync(request, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }
    }
    
    public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetAvailableSources(CancellationToken cancellationToken)
    {
        // IDs of already registered bridges, captured once before discovery so known bridges are
        // not offered again.
        var existingIds = Devices.Current.Sources.OfType<AlveMex.Data.HueBridge>().Select(bridge => bridge.BridgeID).ToArray();
        var sources = new List<AlveMex.Data.BaseDeviceSource>();
        var found = await this.GetAvailableBridges(cancellationToken);
        foreach (var candidate in found)
        {
            var bridgeId = candidate.BridgeID;
            var hostName = candidate.HostName;
            var name = candidate.Name;
            if (bridgeId == null || hostName == null)
            {
                continue;
            }

            if (existingIds.Contains(bridgeId))
            {
                continue;
            }

            string message;
            if (name != null)
            {
                message = string.Format("Please press the link button on the bridge \"{0}\" & then click OK.  Do not click OK until you've pressed the link button.", name);
            }
            else
            {
                message = "Please press the link button on the bridge & then click OK.  Do not click OK until you've pressed the link button.";
            }
            
            // Only a true result proceeds; choosing Cancel skips this bridge and moves to the
            // next.
            if (await DeviceService.Current.DisplayAlert(null, message, "OK", "Cancel") == true)
            {
                try
                {
                    var bridge = new AlveMex.Data.HueBridge();
                    bridge.DisplayName = name != null ? name : "Philips Hue";
                    bridge.BridgeID = bridgeId;
                    var userName = await this.RequestUsernameAsync(hostName, cancellationToken);
                    bridge.UserName = userName;
                    bridge.HostName = hostName;
                    sources.Add(bridge);
                }
                catch (Exception ex)
                {
                    // A failed registration is shown to the user and the loop continues with the
                    // remaining bridges.
                    await DeviceService.Current.DisplayAlert("Hue Error", ex.Message, null, "OK");
                }
            }
        }

        return sources;
    }

    internal async Task<string> RequestUsernameAsync(string hostName, CancellationToken cancellationToken)
    {
        string userName = null;
        // The bridge answers with a JSON array of result objects, each holding either a success or
        // an error member.
        var response = await this.SendRequestAsync(HttpMethod.Post, string.Format("http://{0}/api", hostName), "{\"devicetype\":\"alvemex#any\"}", cancellationToken);
        var results = JArray.Parse(response);
        // If several entries succeed, the last username wins; any error entry throws with its
        // description, even after a success.
        foreach (JObject result in results)
        {
            if (result["success"] != null)
            {
                userName = (string)result["success"]["username"];
            }
            else if (result["error"] != null)
            {
                throw new Exception((string)result["error"]["description"]);
            }
        }

        // Null when the array held no success entry.
        return userName;
    }

	#endregion
}
}
