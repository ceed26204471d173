/*
 * Browses a remote catalog at the root level and hands every other id to the base device browser.
 * On the first root browse, the browse endpoint is found in the JSON description's "endpoints"
 * array and cached. Later root browses reuse it. The browse response's "views" array becomes a
 * flat list of containers whose parent is the root.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlveMex.Data;
using AlveMex.Upnp;
using System;
using System.Net.Http;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;

internal sealed class SonosBrowseSource : DeviceBase3
{
    /// <summary>
    /// Holds the browse endpoint URL. It is empty until the first root browse discovers it or
    /// SetEndpointUri sets it, and it is then kept for the life of the instance.
    /// </summary>
    private string _smapiUrl;

    public SonosBrowseSource(DeviceHost host, int port, string path, int timeout, string ip, string ua, MediaAccount account = null) :
        base(host, port, path, timeout, ip, ua, account)
    {
    }

    public string GetEndpointUri()
    {
        return _smapiUrl;
    }

    public void SetEndpointUri(string val)
    {
        _smapiUrl = val;
    }

    public override async Task<MediaBrowserItemCollection> BrowseAsync(string id, CancellationToken cancellationToken)
    {
        if (id == "root")
        {
            // Discovery runs only while no endpoint is known, so an endpoint set earlier skips the
            // description request.
            if (string.IsNullOrEmpty(GetEndpointUri()))
            {
                using (var req = new HttpRequestMessage(HttpMethod.Get, GetDescriptionURL()))
                {
                    req.Headers.TryAddWithoutValidation("User-Agent", GetUserAgent());
                    req.Headers.TryAddWithoutValidation("X-Sonos-Device-Id", GetUpnpDevice().UDN());

                    using (var message = await GetHttpClient().SendAsync(req, cancellationToken))
                    {
                        var text = await message.Content.ReadAsStringAsync();

                        // Takes the uri of the first endpoint whose type is "browse". If none
                        // matches, FirstOrDefault yields null and the fixed default below is
                        // stored.
                        var serviceUrl = JObject.Parse(text)["endpoints"].
                                    Where(d => (string)d["type"] == "browse").
                                    Select(d => (string)d["uri"]).
                                    FirstOrDefault();

                        if (!string.IsNullOrEmpty(serviceUrl))
                        {
                            SetEndpointUri(serviceUrl);
                        }
                        else
                        {
                            SetEndpointUri("https://sali.sonos.radio/browse/v1");
                        }
                    }
                }
            }

            // Both requests send the same user-agent and device-id headers.
            using (var req = new HttpRequestMessage(HttpMethod.Get, GetEndpointUri()))
            {
                req.Headers.TryAddWithoutValidation("User-Agent", GetUserAgent());
                req.Headers.TryAddWithoutValidation("X-Sonos-Device-Id", GetUpnpDevice().UDN());

                using (var message = await GetHttpClient().SendAsync(req, cancellationToken))
                {
                    var text = await message.Content.ReadAsStringAsync();

                    var target = JObject.Parse(text);

                    var res = MediaBrowserItemCollection.Create();

                    // Each view becomes one container. Its objectId becomes the item id for later
                    // BrowseAsync calls, and its container name becomes the title.
                    foreach (var tile in target["views"] as JArray)
                    {
                        var resItem = new MediaObject();

                        resItem.ParentId = id;
                        resItem.Id = (string)tile["id"]["objectId"];
                        resItem.Title = (string)tile["content"]["container"]["name"];
                        resItem.MediaType = MediaType.Container;
                        resItem.FontIcon = FontSymbol.RedCommandPlaylist;

                        res.Items.Add(resItem);
                    }

                    return res;
                }
            }
        }
        else
        {
            // Any id other than "root", such as a view's objectId, is browsed by the base class.
            return await base.BrowseAsync(id, cancellationToken);
        }
    }
}
