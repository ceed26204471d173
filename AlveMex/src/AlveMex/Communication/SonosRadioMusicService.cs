/*
 * Browses a radio service whose top level is fetched over HTTP instead of through the base class.
 * For the "root" container it first finds the browse endpoint in the service manifest and caches
 * it in BrowseUri. It then turns each entry of the browse reply's "views" array into a folder.
 * Every other container is handled by the base implementation.
 */
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication {
    internal class SonosRadioMusicService : SonosMusicService {
        public string BrowseUri { get; set; }

        public SonosRadioMusicService(SonosDevice device, int id, string name, int type, string uri, string manifestUri, SonosAccount account = null)
            : base(device, id, name, type, uri, manifestUri, account) {
        }
        
        public override async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken) {
            if (containerId == "root") {
                // The manifest is read only while BrowseUri is empty, so later root browses reuse
                // the cached address; setting BrowseUri beforehand skips the manifest request
                // entirely.
                if (string.IsNullOrEmpty(BrowseUri)) {
                    using (var request = new HttpRequestMessage(HttpMethod.Get, ManifestUri)) {
                        // Both requests identify the client by the user agent and the account's
                        // device id header.
                        request.Headers.TryAddWithoutValidation("User-Agent", UserAgentHttpHeader);
                        request.Headers.TryAddWithoutValidation("X-Sonos-Device-Id", Account.OADeviceID);

                        using (var response = await HttpClient.SendAsync(request, cancellationToken)) {
                            var stringResponse = await response.Content.ReadAsStringAsync();
                            var jsonResponse = JObject.Parse(stringResponse);

                            // Takes the uri of the first endpoint whose type is "browse". When
                            // none matches, FirstOrDefault gives null, which selects the fixed
                            // default address below.
                            var browseUri = jsonResponse["endpoints"].Where(x => (string)x["type"] == "browse").Select(y => (string)y["uri"]).FirstOrDefault();

                            if (!string.IsNullOrEmpty(browseUri)) {
                                BrowseUri = browseUri;
                            }
                            else {
                                BrowseUri = "https://sali.sonos.radio/browse/v1";
                            }
                        }
                    }
                }

                using (var request = new HttpRequestMessage(HttpMethod.Get, BrowseUri)) {
                    request.Headers.TryAddWithoutValidation("User-Agent", UserAgentHttpHeader);
                    request.Headers.TryAddWithoutValidation("X-Sonos-Device-Id", Account.OADeviceID);

                    using (var response = await HttpClient.SendAsync(request, cancellationToken)) {
                        var stringResponse = await response.Content.ReadAsStringAsync();
                        var jsonResponse = JObject.Parse(stringResponse);

                        var collection = MediaBrowserItemCollection.Create();

                        // Each view becomes a folder whose id is view.id.objectId and whose title
                        // is content.container.name, with the requested container as parent, so a
                        // later browse of that id goes to the base class.
                        foreach (JToken view in jsonResponse["views"] as JArray) {
                            var container = new MediaObject() {
                                ParentId = containerId,
                                Id = (string)view["id"]["objectId"],
                                Title = (string)view["content"]["container"]["name"],
                                MediaType = MediaType.Container,
                                FontIcon = FontSymbol.Folder
                            };
                            collection.Items.Add(container);
                        }

                        return collection;
                    }
                }
            }

            return await base.CreateMediaItems(containerId, cancellationToken);
        }
    }
}
