using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Http;
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// A security camera of the account. Its live stream (HLS) and snapshots are served under the
    /// camera's VPN address; its events (from /api/gethomedata) are browsed as one list, and
    /// choosing an event shows its recording in the VideoStream variable.
    /// </summary>
    internal class NetatmoCameraDevice : INetatmoDevice, ICameraConnection, IMediaServer, IMediaRenderer
    {
        readonly NetatmoClient _owner;
        NetatmoCameraData _data;
        string _selectedEvent;

        public string Id { get; }
        public IEnumerable<NetatmoVariable> Variables { get; }
        public string Name => _data?.Name ?? Id;

        public NetatmoCameraDevice(NetatmoClient owner, string id, NetatmoVariable[] variables)
        {
            _owner = owner;
            Id = id;
            Variables = variables;
        }

        string LiveUrl => string.IsNullOrEmpty(_data?.VpnUrl) || _data.Status != "on" ? null : _data.VpnUrl + "/live/index.m3u8";

        public void Update(NetatmoCameraData data)
        {
            _data = data;
            UpdateVariables();
        }

        public void UpdateVariables()
        {
            foreach (var variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case NetatmoAttributes.VideoStream:
                        string url = _selectedEvent ?? LiveUrl;
                        if (url != null)
                            variable.SetVariable(url);
                        else
                            variable.ResetVariable();
                        break;
                    case NetatmoAttributes.Events:
                        variable.SetVariable("EventBrowser");
                        break;
                }
            }
        }

        public void Disconnect()
        {
            _selectedEvent = null;
        }

        #region Camera
        public bool IsConnected => _owner.IsConnected;

        public event EventHandler Connected;

        public async Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(_data?.VpnUrl))
                throw new Exception("The camera is not available.");
            return await GetStream(_data.VpnUrl + "/live/snapshot_720.jpg", cancellationToken);
        }

        public async Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            var response = await HttpClientManager.Get().GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();
            return new CameraStream(await response.Content.ReadAsStreamAsync(), null, response.Content.Headers.ContentType?.MediaType);
        }

        public StreamProperties GetStreamProperties(string url)
        {
            return string.IsNullOrEmpty(url) ? null : new StreamProperties { Codec = StreamDecoder.Hls, Url = url, ShowPoster = true };
        }

        public Task TakeSnapshot(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
        #endregion

        #region Object browser
        public event EventHandler<ServerChangedEventArgs> ServerChanged;
        public event EventHandler SelectionReset;

        public bool IsEventBrowser => true;
        public bool ResetContainerOnConnected => false;

        /// <summary>
        /// The events the home reported for this camera, newest first.
        /// </summary>
        public Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            var items = MediaBrowserItemCollection.Create();
            var events = (_data?.Home?.Json?["events"] as JArray)?.OfType<JObject>()
                .Where(x => (string)x["camera_id"] == Id)
                .OrderByDescending(x => (long?)x["time"] ?? 0L) ?? Enumerable.Empty<JObject>();

            foreach (var e in events)
            {
                string videoId = (string)e["video_id"];
                string recording = videoId != null && !string.IsNullOrEmpty(_data.VpnUrl) ? _data.VpnUrl + "/vod/" + videoId + "/index.m3u8" : null;
                var time = UnixTimeConverter.ConvertToLocalTime((double?)e["time"] ?? 0d);
                items.Items.Add(new MediaObject
                {
                    Id = (string)e["id"],
                    Title = ((string)e["message"] ?? (string)e["type"] ?? "Event") + " " + time.ToString("t"),
                    FontIcon = FontSymbol.Camera,
                    MediaType = videoId != null ? MediaType.Video : MediaType.Image,
                    ResourceUri = recording,
                    IconUri = (string)e["snapshot"]?["url"],
                    IsSelected = _selectedEvent != null && recording == _selectedEvent
                });
            }
            items.CustomTitle = $"{Name} ({items.Items.Count} events)";
            return Task.FromResult(items);
        }

        public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            return Task.FromResult<IMediaObject>(new MediaObject { Id = objectId });
        }

        public bool CanGoBack(string containerId) => false;

        public bool CanReuseMediaItems() => false;

        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
        }

        public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
        #endregion

        #region Media renderer
        public string GetDefaultItemClickCommand(IMediaServer server, string containerId) => "PlayNow";

        /// <summary>
        /// Shows the chosen event's recording; choosing the shown event again returns to live.
        /// </summary>
        public Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
        {
            _selectedEvent = item?.ResourceUri == _selectedEvent ? null : item?.ResourceUri;
            UpdateVariables();
            return Task.FromResult(0);
        }

        public Task<MediaBrowserItemCollection> GetSources(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public NowPlayingInfo GetNowPlaying(NowPlayingInfo info) => info;
        #endregion
    }
}
