/*
 * Builds the music service objects a speaker device offers from its available-services XML, then
 * browses each service through SOAP calls over HTTP. GetSubscribedServices parses the list,
 * creates one TuneIn object plus one object per matching account, and picks a subclass by id, name
 * or URI. Browsing starts with CreateMediaItems and GetMetadata, which fetch the first 100
 * children and pad the collection with "Loading..." placeholders up to the reported total.
 * UpdateMediaItemsOnScroll later fills those placeholders in 50-aligned pages, one fetch at a time
 * under a semaphore. Every request goes through SendSoapAction, which adds credentials from the
 * account and retries once after a fault, while virtual hooks let subclasses change tokens,
 * headers and preparation.
 */
using AlveMex.Net.Http;
using AlveMex.Upnp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class SonosMusicService : IMediaServer, IUpnpMediaServer
    {
        /// <summary>
        /// Container id for the top level of a service: CanGoBack returns false only for this id,
        /// and GetMediaObject gives it no parent.
        /// </summary>
        private const string RootId = "root";
        public static XNamespace SonosServicesNamespace = "http://www.sonos.com/Services/1.1";

        /// <summary>
        /// Null until the first GetSubscribedServices call, which fills it with that list's
        /// id-to-name map; later calls never replace it.
        /// </summary>
        private static Dictionary<int, string> ServiceNameList = null;

        /// <summary>
        /// Returns the built-in table until a service list has been parsed, and after that the map
        /// from the first parsed list, even if later lists differ.
        /// </summary>
        public static Dictionary<int, string> GetServiceNameList()
        {
            if(ServiceNameList == null)
            {
                return DefaultServiceNameList;
            }
            return ServiceNameList;
        }

        /// <summary>
        /// Fallback map from inner service id to display name, used by GetServiceNameList until a
        /// device list has been parsed.
        /// </summary>
        private static readonly Dictionary<int, string> DefaultServiceNameList = new Dictionary<int, string> {
            {296,"Cloud Cover Music"},
            {306,"Atmosphere by Kollekt.fm"},
            {303,"Sonos Radio"},
            {310,"iBroadcast"},
            {295,"Soundtrack Player"},
            {294,"Radio Javan"},
            {301,"Primephonic"},
            {305,"Libby by OverDrive"},
            {308,"Radio Paradise"},
            {307,"Bookmate"},
            {314,"JazzGroove.org"},
            {284,"YouTube Music"},
            {280,"Radio.com"},
            {279,"Global Player"},
            {283,"Calm"},
            {262,"My Cloud Home"},
            {264,"radio.net"},
            {263,"Canopy"},
            {268,"myTuner Radio"},
            {265,"PowerApp"},
            {276,"Jukeboxy Music for Business"},
            {275,"ARTRADIO - RadioArt.com"},
            {272,"Worldwide FM"},
            {271,"IDAGIO"},
            {270,"Relisten"},
            {259,"Triple M"},
            {260,"Minidisco"},
            {256,"CBC Radio & Music"},
            {261,"Hit Network"},
            {277,"NRK Radio" },
            {285,"Epidemic Spaces"},
            {312,"Radioshop"},
            {202,"Napster"},
            {151,"Google Play Music"},
            {37,"SiriusXM"},
            {38,"7digital"},
            {44,"Hype Machine"},
            {45,"hotelradio.fm"},
            {181,"Mixcloud"},
            {174,"TIDAL"},
            {169,"Tribe of Noise"},
            {171,"Mood Mix"},
            {168,"Deezer"},
            {160,"SoundCloud"},
            {157,"Bandcamp"},
            {164,"Saavn"},
            {167,"Gaana"},
            {162,"radioPup"},
            {163,"Spreaker"},
            {254,"TuneIn"},
            {237,"storePlay"},
            {238,"Radio Disney"},
            {239,"Audible"},
            {53,"MLB.com Gameday Audio"},
            {150,"RUSC"},
            {144,"Calm Radio"},
            {12,"Spotify"},
            {6,"iHeartRadio"},
            {13,"Stitcher"},
            {31,"Qobuz"},
            {36,"Hearts of Space"},
            {17,"LiveXLive"},
            {201,"Amazon Music"},
            {199,"Qsic"},
            {188,"AccuRadio"},
            {184,"Stingray Music"},
            {186,"Dash Radio"},
            {187,"NhacCuaTui"},
            {192,"focus@will"},
            {189,"SOUNDMACHINE"},
            {191,"Classical Archives"},
            {198,"Anghami"},
            {204,"Apple Music"},
            {210,"Rockbot"},
            {212,"Plex"},
            {233,"Pocket Casts"},
            {230,"NTS Radio"},
            {223,"RauteMusik.FM"},
            {231,"Wolfgang's Music"},
            {235,"Sveriges Radio"},
            {234,"deliver.media"},
            {217,"FIT Radio Workout Music"},
            {213,"Custom Channels"},
            {221,"LivePhish+"},
            {219,"Audiobooks.com"},
            {218,"Soundsuit.fm"},
            {222,"nugs.net"},
            {236,"Pandora"},
            {9, "Spotify"}
        };
        /// <summary>
        /// Expects XML whose root is "Services", with one child per service. Each child yields at
        /// most one TuneIn object with no account, or one object per account whose ServiceType
        /// matches. The result puts the TuneIn entry first and the rest in name order, because
        /// OrderBy on a bool sorts false before true. accounts must not be null.
        /// </summary>
        public static SonosMusicService[] GetSubscribedServices(SonosDevice device, SonosAccount[] accounts, string availableServices, string radioLocation)
        {
            // Stays -1 when no service is named TuneIn. The ordering key is then true for every
            // entry, so the result is sorted by name alone.
            var tuneInServiceType = -1;
            var xmlDocument = XDocument.Parse(availableServices);
            var serviceList = xmlDocument.Element("Services").Elements();

            var services = new List<SonosMusicService>();
            var serviceNames = new Dictionary<int, string>();
            
            foreach (var serviceElement in serviceList)
            {
                var serviceIdAttribute = serviceElement.Attribute("Id")?.Value;
                // A missing or non-numeric Id makes int.Parse throw, which aborts the whole list
                // rather than skipping that one service.
                int serviceInnerId = int.Parse(serviceIdAttribute);
                // Accounts are matched on this derived value, not on the inner id. For example,
                // inner id 12 gives 12 * 256 + 7 = 3079.
                int serviceType = serviceInnerId * 256 + 7;
                var serviceName = serviceElement.Attribute("Name")?.Value;
                var serviceAuth = serviceElement.Element("Policy")?.Attribute("Auth")?.Value;
                var serviceManifestUri = serviceElement.Element("Manifest")?.Attribute("Uri")?.Value;
                var serviceSecureUri = serviceElement.Attribute("SecureUri")?.Value;

                // Every service is recorded here, including services with no account. If an id
                // repeats, the later name overwrites the earlier one.
                serviceNames[serviceInnerId] = serviceName;

                // TuneIn is added whether or not an account exists and is built without one, so
                // GetMediaUri leaves off the sn parameter for it.
                if (serviceName == "TuneIn")
                {
                    tuneInServiceType = serviceType;
                    services.Add(new TuneInMusicService(device, serviceInnerId, serviceName, serviceType, serviceSecureUri, serviceManifestUri, radioLocation));
                }
                else
                {
                    // Each matching account produces its own object, so two accounts on one
                    // service give two entries that differ in Name only by SerialNumber.
                    foreach (var account in accounts.Where(x => x.ServiceType == serviceType))
                    {
                        // The branches are tried in order and the first match wins. For example, a
                        // third-party account on inner id 303 still becomes
                        // SonosRadioMusicService, while a third-party account on any service
                        // checked later gets the base class instead of a named subclass.
                        if (serviceInnerId == 303 || serviceName == "Sonos Radio" || serviceSecureUri == "https://sali.sonos.radio/smapi")
                        {
                            services.Add(new SonosRadioMusicService(device, serviceInnerId, serviceName, serviceType, serviceSecureUri, serviceManifestUri, account));
                        }
                        else if (serviceInnerId == 284 || serviceName == "YouTube Music" || serviceSecureUri == "https://music.googleapis.com/v1:sendRequest")
                        {
                            services.Add(new YouTubeMusicService(device, serviceInnerId, serviceName, serviceType, serviceSecureUri, serviceManifestUri, account));
                        }
                        else if(account.IsThirdParty)
                        {
                            services.Add(new SonosMusicService(device, serviceInnerId, serviceName, serviceType, serviceSecureUri, serviceManifestUri, account));
                        }
                        else if (serviceName == "Pandora")
                        {
                            services.Add(new PandoraMusicService(device, serviceInnerId, serviceName, serviceType, serviceSecureUri, serviceManifestUri, account));
                        }
                        else if (serviceName == "Spotify")
                        {
                            services.Add(new SpotifyMusicService(device, serviceInnerId, serviceName, serviceType, serviceSecureUri, serviceManifestUri, account));
                        }
                        else if (serviceAuth == "UserId")
                        {
                            services.Add(new SonosMusicService(device, serviceInnerId, serviceName, serviceType, serviceSecureUri, serviceManifestUri, account));
                        }
                    }
                }
            }

            // The id-to-name map is cached only on the first call, whatever later calls parse.
            if(ServiceNameList == null)
            {
                ServiceNameList = serviceNames;
            }

            // Move TuneIn service to the front, the rest is sorted by name
            return services.OrderBy(x => x.ServiceType != tuneInServiceType).ThenBy(x => x.ServiceName).ToArray();
        }

        private static void BuildDefaultServiceNameList(Dictionary<int, string> serviceNames)
        {
            serviceNames[9] = "Spotify";
            serviceNames[12] = "Spotify";

            var entries = new List<string>();

            foreach(var n in serviceNames)
            {
                entries.Add("{"+ n.Key + ", \"" + n.Value + "\"}");
            }
            var debug = "{" + string.Join(",", entries) + "}";
        }

        public bool IsEventBrowser
        {
            get
            {
                return false;
            }
        }

        public bool ResetContainerOnConnected
        {
            get
            {
                return false;
            }
        }

        public event EventHandler Connected;
        public event EventHandler<ServerChangedEventArgs> ServerChanged;
        public event EventHandler SelectionReset;

        /// <summary>
        /// Copying the delegate to a local means an unsubscribe on another thread between the null
        /// check and the call cannot cause a null dereference.
        /// </summary>
        internal void OnConnected(EventArgs e)
        {
            var connected = Connected;
            if (connected != null)
                connected(this, e);
        }

        /// <summary>
        /// Holds one slot, so only one scroll-driven page fetch runs at a time on this instance.
        /// Other callers wait in UpdateItemsOnScrollChange.
        /// </summary>
        readonly SemaphoreSlim _updateItemsSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// account defaults to null, which is how TuneIn is built. The HttpClient comes from
        /// HttpClientManager rather than being created per service.
        /// </summary>
        internal SonosMusicService(SonosDevice device, int id, string name, int type, string uri, string manifestUri, SonosAccount account = null)
        {
            HttpClient = HttpClientManager.Get();
            Device = device;
            ServiceID = id;
            ServiceName = name;
            ServiceType = type;
            SecureUri = uri;
            ManifestUri = manifestUri;
            Account = account;
        }

        public SonosDevice Device
        {
            get;
        }

        public SonosAccount Account
        {
            get;
            set;
        }

        public string ServiceName
        {
            get;
            set;
        }

        public int ServiceType
        {
            get;
            set;
        }

        public int ServiceID
        {
            get;
            set;
        }

        public string SecureUri
        {
            get;
            set;
        }

        public string ManifestUri
        {
            get;
        }

        /// <summary>
        /// Cached between requests. SendSoapAction fills it lazily for accounts with a Username,
        /// and clears it after a fault that is not about tokens, so the retry asks the device for a
        /// new one.
        /// </summary>
        public string SessionId
        {
            get;
            set;
        }
        /// <summary>
        /// Key that tells services and accounts apart on one device. For example, a device named
        /// "Den", service id 12 and serial "2" give "Den.12.2", and with no serial the result is
        /// "Den.12".
        /// </summary>
        public string Name
        {
            get {
                if (!string.IsNullOrEmpty(Account?.SerialNumber))
                {
                    return Device.Name + "." + ServiceID +"."+ Account.SerialNumber;
                }
                else
                {
                    return Device.Name + "." + ServiceID;
                }
            }
        }

        public string BaseUrl
        {
            get { return Device.BaseUrl; }
        }

        public bool IsConnected
        {
            get { return Device.IsConnected; }
        }

        protected HttpClient HttpClient
        {
            get;
        }

        /// <summary>
        /// Maps to Account.Token and Account.Key. The properties are virtual so a subclass can keep
        /// tokens elsewhere, and SendSoapAction reads them only when Account is non-null.
        /// </summary>
        protected virtual string AccessToken
        {
            get { return Account.Token; }
            set { Account.Token = value; }
        }

        protected virtual string RefreshToken
        {
            get { return Account.Key; }
            set { Account.Key = value; }
        }

        protected bool IncludeContextHeader()
        {
            return false;
        }

        /// <summary>
        /// Builds a new object through the same routine UpdateItems uses to refill placeholders, so
        /// items from the first page and items loaded on scroll are shaped the same way.
        /// </summary>
        IMediaObject CreateMediaObject(XElement metadata)
        {
            var mediaObj = new MediaObject();
            UpdateMediaObject(mediaObj, metadata);
            
            return mediaObj;
        }

        /// <summary>
        /// Reads id, itemType and title from the element, where a missing child gives null. It
        /// picks media type and icon from itemType, then sets ResourceUri and IconUri depending on
        /// whether the result is a container.
        /// </summary>
        void UpdateMediaObject(MediaObject mediaObj, XElement metadata)
        {
            string id = metadata.Element(SonosServicesNamespace + "id")?.Value;
            string itemType = metadata.Element(SonosServicesNamespace + "itemType")?.Value;
            string title = metadata.Element(SonosServicesNamespace + "title")?.Value;

            // These defaults are overwritten by every branch of the switch below.
            MediaType mediaType = MediaType.Container;
            FontSymbol fontIcon = FontSymbol.ArrowDropRight;

            switch (itemType)
            {
                case "container":
                    mediaType = MediaType.Container;
                    fontIcon = FontSymbol.ArrowDropRight;
                    break;

                case "playlist":
                    mediaType = MediaType.Container;
                    fontIcon = FontSymbol.PlaylistPlay;
                    break;

                case "album":
                    mediaType = MediaType.Container;
                    fontIcon = FontSymbol.Album;
                    break;

                case "track":
                    // Tracks count as playable queue items only when SupportsSonosQueue is true,
                    // which subclasses may override. Otherwise they are treated as broadcasts.
                    mediaType = SupportsSonosQueue() ? MediaType.AudioTrack : MediaType.AudioBroadcast;
                    fontIcon = FontSymbol.Radio;
                    break;

                case "program":
                case "stream":
                    mediaType = MediaType.AudioBroadcast;
                    fontIcon = FontSymbol.Radio;
                    break;

                default:
                    // When itemType is missing or unknown, the element's own name decides:
                    // mediaCollection becomes a container, and anything else, such as
                    // mediaMetadata, is handled like a track.
                    if (metadata.Name == SonosServicesNamespace + "mediaCollection")
                    {
                        mediaType = MediaType.Container;
                        fontIcon = FontSymbol.ArrowDropRight;
                    }
                    else
                    {
                        mediaType = SupportsSonosQueue() ? MediaType.AudioTrack : MediaType.AudioBroadcast;
                        fontIcon = FontSymbol.Radio;
                    }
                    break;
            }

            mediaObj.MediaType = mediaType;
            mediaObj.FontIcon = fontIcon;
            mediaObj.Id = id;
            mediaObj.Title = title;

            // A container gets a ResourceUri only when canPlay is exactly "true". Otherwise the
            // property is left untouched, so a refilled placeholder keeps whatever it had.
            if (mediaType == MediaType.Container)
            {
                mediaObj.IconUri = metadata.Element(SonosServicesNamespace + "albumArtURI")?.Value;
                if (metadata.Element(SonosServicesNamespace + "canPlay")?.Value == "true")
                {
                    mediaObj.ResourceUri = GetMediaUri(id, itemType);
                }
            }
            else
            {
                mediaObj.ResourceUri = GetMediaUri(id, itemType);

                // Icon lookup order for playable items: the albumArtURI in trackMetadata, else the
                // logo in streamMetadata, else the top-level albumArtURI. If trackMetadata exists
                // but has no albumArtURI, the icon becomes null without trying the other two.
                var trackMetadata = metadata.Element(SonosServicesNamespace + "trackMetadata");
                if (trackMetadata != null)
                {
                    mediaObj.IconUri = trackMetadata.Element(SonosServicesNamespace + "albumArtURI")?.Value;
                }
                else
                {
                    var streamMetadata = metadata.Element(SonosServicesNamespace + "streamMetadata");
                    if (streamMetadata != null)
                    {
                        mediaObj.IconUri = streamMetadata.Element(SonosServicesNamespace + "logo")?.Value;
                    }
                    else
                    {
                        mediaObj.IconUri = metadata.Element(SonosServicesNamespace + "albumArtURI")?.Value;
                    }
                }
            }
        }

        public virtual bool SupportsSonosQueue()
        {
            return true;
        }

        /// <summary>
        /// Picks a scheme prefix from itemType and appends the URL-encoded id plus the service id.
        /// For example, a track "abc 1" in a service named "Foo" with id 12 and account serial 3
        /// gives "x-sonos-foo:abc+1?sid=12&amp;sn=3".
        /// </summary>
        protected string GetMediaUri(string id, string itemType)
        {
            string prefix;
            switch (itemType)
            {
                case "track":
                    if (ServiceName == "TuneIn")
                    {
                        prefix = "x-sonosapi-rtrecent";
                        break;
                    }
                    else
                    {
                        prefix = string.Format("x-sonos-{0}", ServiceName.ToLower());
                        break;
                    }

                case "program":
                    prefix = "x-sonosapi-radio";
                    break;

                case "stream":
                    prefix = "x-sonosapi-stream";
                    break;

                default:
                    // Containers and every other item type, including a null itemType, return here
                    // early, so no sid or sn query is added.
                    return string.Format("x-rincon-cpcontainer:12345678{0}", WebUtility.UrlEncode(id));
            }

            // sn is added only when there is an account, so services built without one, such as
            // TuneIn, get the shorter form.
            if (Account != null)
            {
                return string.Format("{0}:{1}?sid={2}&sn={3}", prefix, WebUtility.UrlEncode(id), ServiceID, Account.SerialNumber);
            }
            else
            {
                return string.Format("{0}:{1}?sid={2}", prefix, WebUtility.UrlEncode(id), ServiceID);
            }
        }

        /// <summary>
        /// Always asks for index 0 and count 100. Real children come first, and placeholders then
        /// fill out to the reported total. For example, total 250 with 100 returned adds 150
        /// "Loading..." items at positions 100 to 249, and no placeholders are added when total is
        /// not above the returned count.
        /// </summary>
        internal async Task<MediaBrowserItemCollection> GetMetadata(string item, CancellationToken cancellationToken)
        {
            var metadata = new XElement(SonosServicesNamespace + "getMetadata");
            metadata.Add(new XElement(SonosServicesNamespace + "id", item));
            metadata.Add(new XElement(SonosServicesNamespace + "index", 0));
            metadata.Add(new XElement(SonosServicesNamespace + "count", 100));
            metadata.Add(new XElement(SonosServicesNamespace + "recursive", "false"));
            var response = await SendSoapAction("getMetadata", metadata, cancellationToken);

            var metadataResult = response.Descendants(SonosServicesNamespace + "getMetadataResult").FirstOrDefault();
            if (metadataResult != null)
            {
                try
                {
                    // Parsing index and count too means that if any of the three elements is
                    // missing, control falls through to the exception below with the raw response.
                    var index = int.Parse(metadataResult.Element(SonosServicesNamespace + "index").Value);
                    var count = int.Parse(metadataResult.Element(SonosServicesNamespace + "count").Value);
                    var total = int.Parse(metadataResult.Element(SonosServicesNamespace + "total").Value);

                    var items = MediaBrowserItemCollection.Create();

                    // All mediaCollection children are placed before all mediaMetadata children,
                    // whatever their order in the response. UpdateItems relies on this same order
                    // when it refills placeholders by position.
                    var children = metadataResult.Elements(SonosServicesNamespace + "mediaCollection").Concat(metadataResult.Elements(SonosServicesNamespace + "mediaMetadata"));
                    foreach (var media in children)
                    {
                        var o = CreateMediaObject(media);
                        // Children record the requested container id as their parent, not anything
                        // from the response.
                        o.ParentId = item;
                        items.Items.Add(o);
                    }

                    // Add placeholder items so the UI knows the full size of the collection.
                    while (items.Items.Count < total)
                    {
                        var placeholderItem = new MediaObject();
                        placeholderItem.ParentId = item;
                        placeholderItem.Title = "Loading...";
                        placeholderItem.MediaType = MediaType.Unknown;
                        items.Items.Add(placeholderItem);
                    }

                    return items;
                }
                catch
                {
                    
                }
            }

            throw new Exception("Could not parse getMetadata response \n\n" + response.ToString());
        }

        /// <summary>
        /// Refetches one page starting at index and overwrites existing items in place by position.
        /// The count is capped at 100 and at the number of remaining items; for example, 250 items
        /// and index 200 give 50. The call throws if the response index differs from the request or
        /// if it returns zero items, and it skips any returned children past the end of the
        /// collection.
        /// </summary>
        private async Task UpdateItems(MediaBrowserItemCollection metadata, string item, int index, CancellationToken cancellationToken)
        {
            var count = Math.Min(100, metadata.Items.Count - index);
            var metadataReq = new XElement(SonosServicesNamespace + "getMetadata");
            metadataReq.Add(new XElement(SonosServicesNamespace + "id", item));
            metadataReq.Add(new XElement(SonosServicesNamespace + "index", index));
            metadataReq.Add(new XElement(SonosServicesNamespace + "count", count));
            metadataReq.Add(new XElement(SonosServicesNamespace + "recursive", "false"));
            var response = await SendSoapAction("getMetadata", metadataReq, cancellationToken);

            var metadataResult = response.Descendants(SonosServicesNamespace + "getMetadataResult").FirstOrDefault();
            if (metadataResult != null)
            {
                var newIndex = int.Parse(metadataResult.Element(SonosServicesNamespace + "index").Value);
                var newCount = int.Parse(metadataResult.Element(SonosServicesNamespace + "count").Value);
                var total = int.Parse(metadataResult.Element(SonosServicesNamespace + "total").Value);

                if (index != newIndex)
                {
                    throw new Exception("Unexpected return index");
                }

                if (newCount == 0)
                {
                    throw new Exception("No items for current index");
                }

                var children = metadataResult.Elements(SonosServicesNamespace + "mediaCollection").Concat(metadataResult.Elements(SonosServicesNamespace + "mediaMetadata"));

                int idx = newIndex;
                foreach (var media in children)
                {
                    if (idx < metadata.Items.Count)
                    {
                        // The cast holds because GetMetadata fills the collection only with
                        // MediaObject instances.
                        var item2 = (MediaObject)metadata.Items[idx];
                        item2.ParentId = item;
                        UpdateMediaObject(item2, media);
                    }
                   
                    idx++;
                }
            }
        }

        /// <summary>
        /// Scans the visible window from startIndex for itemCount items, clipped to the collection,
        /// and stops at the first placeholder. It rounds that position down to a multiple of 50;
        /// for example, a placeholder at 137 gives 137 - 37 = 100. It returns -1 when the window
        /// has no placeholders left.
        /// </summary>
        private int GetNextMetadataIndex(MediaBrowserItemCollection lite, int startIndex, int itemCount)
        {
            const int groupSize = 50;
            for (int i = startIndex; i < startIndex + itemCount && i < lite.Items.Count; i++)
            {
                if (lite.Items[i].Title == "Loading...")
                {
                    var offset = i % groupSize;
                    var correctedIndex = (i - offset);
                    return correctedIndex;
                }
            }

            return -1;
        }

        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
        }

        /// <summary>
        /// Repeats find-then-fetch until the visible window has no placeholders left. Each fetch
        /// starts at a 50-aligned index and asks for up to 100 items, so one request can clear two
        /// groups. Cancellation is checked before each fetch.
        /// </summary>
        public async Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
        {
            // To avoid an infinite loop if the result from GetNextMetadataIndex never changes
            // even after the first run of UpdateItemsOnScrollChange.
            int previousNextIndex = -1;

            while (true)
            {
                int nextIndex = GetNextMetadataIndex(lite, startIndex, itemCount);
                if (nextIndex == -1)
                {
                    break;
                }

                if (nextIndex == previousNextIndex)
                {
                    throw new Exception("Index matches previous index");
                }
                cancellationToken.ThrowIfCancellationRequested();

                await UpdateItemsOnScrollChange(lite, startIndex, itemCount, nextIndex, cancellationToken);

                previousNextIndex = nextIndex;
            }
        }

        /// <summary>
        /// Sampling CurrentCount before waiting shows whether another fetch held the lock. In that
        /// case the index is computed again after acquiring it, because that fetch may already have
        /// filled these placeholders. WaitAsync takes no token here, so cancellation is seen only
        /// once the lock is held, and finally releases the lock on every exit, including the early
        /// return and exceptions.
        /// </summary>
        private async Task UpdateItemsOnScrollChange(MediaBrowserItemCollection lite, int startIndex, int itemCount, int nextIndex, CancellationToken cancellationToken)
        {
            bool executingInAnotherThread = _updateItemsSemaphore.CurrentCount == 0;
            await _updateItemsSemaphore.WaitAsync();
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (executingInAnotherThread)
                {
                    // We are potentially in a different state, so check for changes and determine if we can continue
                    nextIndex = GetNextMetadataIndex(lite, startIndex, itemCount);
                    if (nextIndex == -1)
                    {
                        return;
                    }
                }
                
                await UpdateItems(lite, lite.ContainerID, nextIndex, cancellationToken);
            }
            finally
            {
                _updateItemsSemaphore.Release();
            }
        }

        /// <summary>
        /// Awaited at the start of every SendSoapAction, including the single retry; the base
        /// version completes at once.
        /// </summary>
        protected virtual Task PrepareSoapAction()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// True only when there is an account with a non-empty token; subclasses may change this
        /// test.
        /// </summary>
        protected virtual bool UsesTokens()
        {
            return Account != null && !string.IsNullOrEmpty(Account.Token);
        }

        /// <summary>
        /// Runs after an AuthTokenExpired fault and before the retry. The base version does
        /// nothing, so the retry sends the same credentials.
        /// </summary>
        protected virtual Task HandleAuthTokenExpired()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Stores the new token and key from the fault detail through the virtual properties, so
        /// the retry sends them. Either value is null if the detail lacks it.
        /// </summary>
        protected virtual Task HandleTokenRefreshRequired(string authToken, string privateKey)
        {
            RefreshToken = privateKey;
            AccessToken = authToken;
            return Task.FromResult(0);
        }

        /// <summary>
        /// Sent as the User-Agent header on every SOAP request, with the device's software version
        /// filled in.
        /// </summary>
        protected string UserAgentHttpHeader
        {
            get { return string.Format("Linux UPnP/1.0 Sonos/{0} (WDCR:Microsoft Windows NT 10.0.15063)", Device.SoftwareVersion); }
        }

        /// <summary>
        /// Runs after the standard headers are set and before sending, so a subclass can add
        /// headers or replace them.
        /// </summary>
        protected virtual void AddExtraHeadersToSoapAction(HttpRequestHeaders headers)
        {

        }

        /// <summary>
        /// Wraps body in a SOAP envelope whose header carries credentials, then POSTs it to
        /// SecureUri. It returns the first child of the response Body on success. After a fault it
        /// updates tokens or the session and retries once with tryAgain false, so one call sends at
        /// most two requests, not counting a session fetch.
        /// </summary>
        public async Task<XElement> SendSoapAction(string action, XElement body, CancellationToken cancellationToken, bool tryAgain = true)
        {
            await PrepareSoapAction();

            var ns = XNamespace.Get("http://schemas.xmlsoap.org/soap/envelope/");
            var e = new XElement(ns + "Envelope", new XAttribute(XNamespace.Xmlns + "s", ns.NamespaceName));

            var credentialsHeader = new XElement(SonosServicesNamespace + "credentials");
            credentialsHeader.Add(new XElement(SonosServicesNamespace + "deviceId", Device.SonosDeviceId));
            // An account with neither a login token nor a Username gets only these two elements.
            credentialsHeader.Add(new XElement(SonosServicesNamespace + "deviceProvider", "Sonos"));

            if (Account != null)
            {
                // A login-token account sends token, key and household id and never uses
                // SessionId. Other accounts send a session id only when Username is set.
                if (Account.UsesLoginToken)
                {
                    var token = new XElement(SonosServicesNamespace + "loginToken");
                    token.Add(new XElement(SonosServicesNamespace + "token", AccessToken));
                    token.Add(new XElement(SonosServicesNamespace + "key", RefreshToken));
                    token.Add(new XElement(SonosServicesNamespace + "householdId", Account.OADeviceID));
                    credentialsHeader.Add(token);
                }
                else
                {
                    if (!string.IsNullOrEmpty(Account.Username))
                    {
                        // The session id is fetched from the device once and reused until a fault
                        // clears it.
                        if (string.IsNullOrEmpty(SessionId))
                        {
                            SessionId = await Device.GetSessionId(this, Account, cancellationToken);
                        }

                        SessionId = SessionId;
                        credentialsHeader.Add(new XElement(SonosServicesNamespace + "sessionId", SessionId));
                    }
                }
            }

            e.Add(new XElement(ns + "Header", credentialsHeader));

            if (IncludeContextHeader())
            {
                var context = new XElement(SonosServicesNamespace + "context");
                context.Add(new XElement(SonosServicesNamespace + "timeZone", "-06:00"));
                e.Add(new XElement(ns + "Header", context));
            }

            e.Add(new XElement(ns + "Body", body));

            var doc = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                e);

            // XDocument.ToString leaves out the declaration, so it is added by hand in front of
            // the unformatted XML.
            var req = doc.Declaration + doc.ToString(SaveOptions.DisableFormatting);

            using (var request = new HttpRequestMessage(HttpMethod.Post, SecureUri))
            {
                request.Content = new StringContent(req, Encoding.UTF8, "text/xml");

                // Turning off Expect: 100-continue sends the body at once instead of waiting for
                // an interim reply.
                request.Headers.ExpectContinue = false;
                request.Headers.TryAddWithoutValidation("User-Agent", UserAgentHttpHeader);
                request.Headers.TryAddWithoutValidation("SOAPACTION", string.Format("\"{0}#{1}\"", SonosServicesNamespace, action));

                AddExtraHeadersToSoapAction(request.Headers);

                using (HttpResponseMessage response = await HttpClient.SendAsync(request, cancellationToken))
                {
                    using (Stream responseStream = await response.Content.ReadAsStreamAsync())
                    {
                        // Load throws on a body that is not XML, so the status-code exception
                        // below is never reached in that case.
                        var doc2 = XDocument.Load(responseStream);
                        var body2 = doc2
                            .Descendants(ns + "Body")
                            .FirstOrDefault();

                        if (body2 != null)
                        {
                            var responseBodyContent = body2.Elements().FirstOrDefault();
                            if (responseBodyContent != null)
                            {
                                // Success needs both a 2xx status and a first Body child that is
                                // not named Fault.
                                if (response.IsSuccessStatusCode && responseBodyContent.Name.LocalName != "Fault")
                                {
                                    return responseBodyContent;
                                }

                                // faultcode is looked up without a namespace, matching the
                                // unqualified child elements of a SOAP 1.1 fault.
                                var faultCode = responseBodyContent.Element("faultcode")?.Value;

                                if (faultCode?.Contains("Client.TokenRefreshRequired") == true)
                                {
                                    // The new credentials are read from the refreshAuthTokenResult
                                    // in the fault detail, using ElementByLocalName.
                                    var refreshAuthTokenResult = responseBodyContent.Element("detail")?.ElementByLocalName("refreshAuthTokenResult");
                                    var authToken = refreshAuthTokenResult?.ElementByLocalName("authToken")?.Value;
                                    var privateKey = refreshAuthTokenResult?.ElementByLocalName("privateKey")?.Value;
                                    await HandleTokenRefreshRequired(authToken, privateKey);
                                }
                                else if (faultCode?.Contains("Client.AuthTokenExpired") == true)
                                {
                                    await HandleAuthTokenExpired();
                                }
                                else if (!string.IsNullOrEmpty(SessionId))
                                {
                                    SessionId = string.Empty;
                                }

                                if (tryAgain)
                                {
                                    return await SendSoapAction(action, body, cancellationToken, false);
                                }

                                // Reached only on the retry. A faultstring is thrown as the
                                // message and clears the session. With no faultstring, or with no
                                // Body or Body child, control drops to the status-code exception.
                                var faultString = responseBodyContent.Element("faultstring");
                                if (faultString != null)
                                {
                                    SessionId = null;
                                    throw new Exception(faultString.Value);
                                }
                            }
                        }

                        throw new Exception("Response status code does not indicate success: "
                            + ((int)response.StatusCode) + " (" + response.ReasonPhrase + ").");
                    }
                }
            }
        }

        public bool CanGoBack(string containerId)
        {
            return containerId != RootId;
        }

        public bool CanReuseMediaItems()
        {
            return false;
        }

        public bool KeepSelection()
        {
            return false;
        }

        /// <summary>
        /// The base version loads the first page, plus placeholders, of the container; subclasses
        /// may build the collection another way.
        /// </summary>
        public virtual async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            return await GetMetadata(containerId, cancellationToken);
        }

        /// <summary>
        /// Builds a container object locally without a request, titled with the service name. Any
        /// id other than root is given root as its parent, whatever its real depth.
        /// </summary>
        public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            MediaObject item = new MediaObject();
            item.MediaType = MediaType.Container;
            item.FontIcon = FontSymbol.ArrowDropRight;

            if (objectId == RootId)
            {
                item.Id = RootId;
                item.Title = ServiceName;
            }
            else
            {
                item.ParentId = RootId;
                item.Id = objectId;
                item.Title = ServiceName;
            }

            return Task.FromResult<IMediaObject>(item);
        }

        /// <summary>
        /// Prepended to the URL-encoded item id in the DIDL-Lite item element; subclasses may
        /// return their own prefix.
        /// </summary>
        public virtual string GetRandomIdPrefix()
        {
            return "F10032020";
        }

        /// <summary>
        /// Returns fixed DIDL-Lite text with the prefixed, URL-encoded id and the HTML-encoded
        /// title. The desc element holds "SA_RINCON" plus ServiceType plus "_" plus the account
        /// username; for example, ServiceType 3079 and username "u" give "SA_RINCON3079_u", and
        /// with no account the part after the underscore is empty.
        /// </summary>
        public Task<string> GetUpnpMetadataAsync(IMediaObject item, CancellationToken cancellationToken)
        {
            var sn = string.Format("SA_RINCON{0}_{1}", ServiceType, Account?.Username);

            return Task.FromResult("<DIDL-Lite xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\" xmlns:r=\"urn:schemas-rinconnetworks-com:metadata-1-0/\" xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\">\r\n" +
                                "                                    <item id=\"" + GetRandomIdPrefix()+WebUtility.UrlEncode(item.Id) + "\" restricted=\"true\">\r\n" +
                                "                                        <dc:title>"+ WebUtility.HtmlEncode(item.Title) + "</dc:title>\r\n" +
                                "                                        <desc id=\"cdudn\" nameSpace=\"urn:schemas-rinconnetworks-com:metadata-1-0/\">" + sn + "</desc>\r\n" +
                                "                                    </item>\r\n" +
                                "                                </DIDL-Lite>");
        }
    }
}
