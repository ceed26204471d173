/*
 * Presents a Nest camera as a device, a media server of motion events and a camera stream source.
 * LoadObjectData reads its online, streaming and history state from the object JSON, and
 * UpdateVariables pushes stream and snapshot state into the device's variables. Images are fetched
 * over HTTP with a cookie from the client, refreshed when missing or rejected. A shared semaphore
 * serializes downloads from every camera, and live snapshots are spaced at least two seconds
 * apart. CreateMediaItems lists one day of important events; invoking one switches the snapshot to
 * that event's image, and SetAttribute with "live" switches back to the live stream.
 */
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Device = AlveMex.Data.Device;
using NestClientAttribute = AlveMex.Data.NestClientAttribute;

namespace AlveMex.Communication
{
    internal class NestCam : NestDevice, IMediaServer, IMediaRenderer, ICameraConnection
    {
        /// <summary>
        /// Static, so downloads from every NestCam instance are serialized, and LastDownload
        /// spacing applies across cameras.
        /// </summary>
        private static readonly SemaphoreSlim _lockSemaphore = new SemaphoreSlim(1, 1);
        private static DateTime LastDownload = DateTime.MinValue;
        /// <summary>
        /// Used as the live view refresh interval in GetStreamProperties: 6 × 1000 = 6000 ms.
        /// </summary>
        private const int MaxDownloadRateInSeconds = 6;
        private const int SnapshotResolution = 640;
        /// <summary>
        /// Id of the event last chosen in the browser, so a rebuilt list can mark it selected.
        /// </summary>
        private string selectedEvent;

        public bool IsConnected => Client.IsConnected;

        public bool IsVideoHistoryEnabled { get; set; }

        public bool IsOnline { get; set; }

        public bool IsStreaming { get; set; }

        public string Name { get; }

        public string NexusApiHttpServer { get; set; }

        public string UUID { get; }

        public string SnapshotType { get; private set; }

        /// <summary>
        /// Starts as "Stream", the live source name that GetStreamProperties recognises.
        /// </summary>
        public string SnapshotUrl { get; private set; } = "Stream";

        public NestCam(NestClient client, string id, string name)
            : base(client, id)
        {
            // The first seven characters of the id are dropped to form the UUID used in API URLs;
            // an id shorter than seven characters throws.
            UUID = id.Substring(7);
            Name = name;
        }

        /// <summary>
        /// A 401 or 403 refreshes the cookie and a 500 does not; both retry once after 2 s. The
        /// recursive call passes retryOnError false, so there is at most one retry. Any other
        /// failure throws from EnsureSuccessStatusCode.
        /// </summary>
        public async Task<Stream> GetImageStream(string url, CancellationToken cancellationToken, bool retryOnError)
        {
            if (string.IsNullOrEmpty(Client.NestCamCookie))
            {
                await Client.RefreshNestCamCookie(cancellationToken);
            }
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                request.Headers.Add("User-Agent", "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_14_5) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/75.0.3770.100 Safari/537.36");
                request.Headers.Add("Cookie", Client.NestCamCookie);
                // ResponseHeadersRead lets the body be returned as a stream without buffering the
                // whole image first.
                var response = await Client.Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    var allowedToRetry = false;
                    switch (response.StatusCode)
                    {
                        case System.Net.HttpStatusCode.Unauthorized:
                        case System.Net.HttpStatusCode.Forbidden:
                            allowedToRetry = true;
                            await Client.RefreshNestCamCookie(cancellationToken);
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            allowedToRetry = true;
                            break;
                    }
                    if (allowedToRetry && retryOnError)
                    {
                        response.Dispose();
                        await Task.Delay(2000, cancellationToken);
                        return await GetImageStream(url, cancellationToken, false);
                    }
                }
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStreamAsync();
            }
        }

        public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            return GetStream(LiveUrl(), cancellationToken);
        }

        public async Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            // Waits without the cancellation token, so a caller blocked here cannot be cancelled
            // until the current download finishes.
            await _lockSemaphore.WaitAsync();
            try
            {
                var isLive = url == LiveUrl();
                if (isLive)
                {
                    if (!IsStreaming)
                    {
                        throw new Exception("Camera is off");
                    }
                    // Enforces at least two seconds between downloads for live images: if the last
                    // one started 0.5 s ago, this waits 1.5 s. Event images skip the wait but
                    // still update LastDownload.
                    var delay = TimeSpan.FromSeconds(2) - DateTime.Now.Subtract(LastDownload);
                    if (delay.TotalMilliseconds > 0)
                    {
                        await Task.Delay(delay, cancellationToken);
                    }
                }
                LastDownload = DateTime.Now;
                var imageStream = await GetImageStream(url, cancellationToken, true);
                // Only live images get a timestamp, in the long time pattern; event images already
                // carry their time in the title.
                var timestamp = isLive ? DateTime.Now.ToString("T") : string.Empty;
                return new CameraStream(imageStream)
                {
                    Timestamp = timestamp
                };
            }
            finally
            {
                _lockSemaphore.Release();
            }
        }

        public StreamProperties GetStreamProperties(string source)
        {
            var properties = new StreamProperties
            {
                Codec = StreamDecoder.Mjpeg
            };
            // "Stream" means the live view, refreshed on a timer with a timestamp; any other
            // source is taken as an event image URL, such as a SnapshotUrl set by
            // InvokeMediaBrowserCommand.
            if (source == nameof(Stream))
            {
                properties.RefreshRate = MaxDownloadRateInSeconds * 1000;
                properties.ShowTimestamp = true;
                properties.Url = LiveUrl();
            }
            else
            {
                properties.Url = source;
            }
            return properties;
        }

        private string LiveUrl()
        {
            return $"{NexusApiHttpServer}/get_image?uuid={UUID}&width={SnapshotResolution}";
        }

        public override void LoadObjectData(string objectKey, JObject objectData)
        {
            NexusApiHttpServer = (string)objectData["nexus_api_http_server_url"];
            var vslState = (string)objectData["cvr_enrolled"];
            var streamingState = (string)objectData["streaming_state"];
            // History counts as enabled for any cvr_enrolled value other than "none".
            IsVideoHistoryEnabled = vslState != "none";
            // Online covers both disabled and enabled streaming states; only "streaming-enabled"
            // counts as streaming, which GetStream requires for live images.
            IsOnline = streamingState == "online-disabled" || streamingState == "online-enabled" || streamingState == "streaming-enabled";
            IsStreaming = streamingState == "streaming-enabled";
        }

        public Task TakeSnapshot(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public override Task SetAttribute(NestClientAttribute attribute, string value, CancellationToken cancellationToken)
        {
            // Only snapshot_type can be set, and only "live" changes anything: it returns the
            // snapshot to the live stream. Other values are ignored and other attributes throw.
            if (attribute == NestClientAttribute.snapshot_type)
            {
                if (value == "live")
                {
                    SnapshotType = "live";
                    SnapshotUrl = nameof(Stream);
                    UpdateVariables();
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
            return Task.FromResult(0);
        }

        public override void UpdateVariables()
        {
            foreach (var variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case NestClientAttribute.stream:
                        variable.SetVariable(nameof(Stream));
                        break;
                    case NestClientAttribute.is_streaming:
                        // Written as lower-case "true" or "false".
                        variable.SetVariable(IsStreaming.ToString().ToLower());
                        break;
                    case NestClientAttribute.snapshot_type:
                        variable.SetVariable(SnapshotType);
                        break;
                    case NestClientAttribute.snapshot_url:
                        variable.SetVariable(SnapshotUrl);
                        break;
                }
            }
        }

        public string BaseUrl => null;

        public event EventHandler SelectionReset;

        public event EventHandler<ServerChangedEventArgs> ServerChanged;

        /// <summary>
        /// Marks this server as a browser of events, whose containers are the day offsets parsed in
        /// CreateMediaItems.
        /// </summary>
        public bool IsEventBrowser => true;

        public bool ResetContainerOnConnected => false;

        public bool CanGoBack(string containerId)
        {
            return false;
        }

        public bool CanReuseMediaItems()
        {
            return false;
        }

        public bool KeepSelection()
        {
            return true;
        }

        protected virtual void OnSelectionReset(EventArgs e)
        {
            var handler = SelectionReset;
            handler?.Invoke(this, e);
        }

        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
        }

        public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            var items = MediaBrowserItemCollection.Create();
            // The container id is a day offset: 0 is today, 1 yesterday. A non-numeric id throws
            // FormatException.
            var offset = int.Parse(containerId);
            var today = DateTime.Now.Date;
            var startTime = today.Subtract(TimeSpan.FromDays(offset));
            if (IsVideoHistoryEnabled)
            {
                if (string.IsNullOrEmpty(Client.NestCamCookie))
                {
                    await Client.RefreshNestCamCookie(cancellationToken);
                }
                // The media source variable is the device's name plus ".Stream", or null when the
                // device is not in the client's data.
                var source = Client.Data?.Devices?.FirstOrDefault(d => d.Id == Id) is Device device ? device.Name + ".Stream" : null;
                // Offset 0 covers midnight to now; offset 2 covers midnight two days ago to
                // midnight one day ago.
                var endTime = offset == 0 ? DateTime.Now : today.Subtract(TimeSpan.FromDays(offset - 1));
                var url = $"{NexusApiHttpServer}/get_cuepoint?uuid={UUID}&start_time={UnixTimeConverter.ConvertToEpochSeconds(startTime)}&end_time={UnixTimeConverter.ConvertToEpochSeconds(endTime)}&human=false";
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    request.Headers.Add("User-Agent", "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_14_5) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/75.0.3770.100 Safari/537.36");
                    request.Headers.Add("Cookie", Client.NestCamCookie);
                    using (var response = await Client.Http.SendAsync(request, cancellationToken))
                    {
                        var json = JArray.Parse(await response.Content.ReadAsStringAsync());
                        var dec = new NumberFormatInfo { NumberDecimalSeparator = "." };
                        // The array is walked backwards, so items appear in reverse of the
                        // server's order.
                        for (var i = json.Count - 1; i >= 0; i--)
                        {
                            var cp = json[i];
                            var unixts = (double)cp["time"];
                            // The cue point time is formatted with a "." decimal separator
                            // whatever the culture, because the same string is the item id and the
                            // time parameter in the image URLs.
                            var id = unixts.ToString(dec);
                            var ts = UnixTimeConverter.ConvertToLocalTime(unixts);
                            var st = ts.ToString("t");
                            var lt = ts.ToString("T");
                            // Only cue points flagged important become items; the rest are
                            // skipped.
                            var important = (bool)cp["is_important"];
                            if (important)
                            {
                                var item = new MediaObject
                                {
                                    Id = id,
                                    MediaType = MediaType.Video,
                                    FontIcon = Data.FontSymbol.SecurityCamera_ON,
                                    Title = $"Motion detected at {st}",
                                    ResourceUri = $"{NexusApiHttpServer}/get_image?uuid={UUID}&width={SnapshotResolution}&time={id}",
                                    IconUri = $"{NexusApiHttpServer}/get_image?uuid={UUID}&width=80&time={id}",
                                    IsSelected = id == selectedEvent,
                                    SourceVariable = source
                                };
                                items.Items.Add(item);
                            }
                        }
                    }
                }
            }
            // The title is "Today" or the start day in month-and-day form, plus the event count;
            // without history the count is 0.
            items.CustomTitle = $"{(offset == 0 ? "Today" : startTime.ToString("MMM d"))} ({items.Items.Count} events)";
            return items;
        }

        public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            return Task.FromResult((IMediaObject)new MediaObject { Id = objectId });
        }

        public string GetDefaultItemClickCommand(IMediaServer server, string containerId)
        {
            return "PlayNow";
        }

        public NowPlayingInfo GetNowPlaying(NowPlayingInfo info)
        {
            return info;
        }

        public Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
        {
            // Whatever the command, the item's id and image URL become the selected event and the
            // snapshot source. The updated variables then make GetStreamProperties treat the URL
            // as an event image.
            selectedEvent = item.Id;
            SnapshotType = "event";
            SnapshotUrl = item.ResourceUri;
            UpdateVariables();
            return Task.FromResult(0);
        }
    }
}
