/*
 * Represents one camera reached through a shared client. It plays three roles: a media server that
 * lists the camera's recorded events by day, a renderer that tracks which image or video is
 * selected, and a camera connection that serves live or recorded image streams. The client fills
 * the plain properties (online and streaming flags, cached live image bytes and time, last image
 * URL). The GoTo… and RefreshCurrentState methods rewrite the snapshot fields from them, and
 * UpdateVariables then publishes those fields as strings to the attached variables. Picking an
 * item in the browser runs InvokeMediaBrowserCommand, which switches to event state and publishes
 * at once.
 */
using AlveMex.Data;
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    class ArloDevice : IMediaServer, IMediaRenderer, ICameraConnection
    {
        /// <summary>
        /// Marker URL: GetStream answers it from the cached live image or the last image URL
        /// instead of sending it over HTTP.
        /// </summary>
        const string LiveUrl = "ARLO_LIVE_URL";

        ArloClient _client;

        public string DeviceId { get; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string ParentId { get; set; }
        public string UserId { get; set; }

        /// <summary>
        /// Every result uses the Mjpeg codec. The source "Stream" gets snapshot-style properties
        /// aimed at the live marker, and any other source is used directly as the URL.
        /// </summary>
        public StreamProperties GetStreamProperties(string source)
        {
            StreamProperties properties = new StreamProperties() { Codec = StreamDecoder.Mjpeg };
            if (source == "Stream")
            {
                properties.IsSnapshot = true;
                properties.ShowPoster = true;
                properties.Url = LiveUrl;
                properties.ShowTimestamp = true;
            }
            else
            {
                properties.Url = source;
            }
            return properties;
        }

        public async Task TakeSnapshot(CancellationToken cancellationToken)
        {
            await _client.RefreshLiveImage(this, cancellationToken);
        }

        public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            return GetStream(LiveUrl, cancellationToken);
        }

        /// <summary>
        /// If the client is not connected, this waits up to 10000 ms for it before doing anything.
        /// HTTP fetches use ResponseHeadersRead, so the body is streamed rather than buffered. Only
        /// the request message is disposed here, and the body stream is handed to the CameraStream.
        /// </summary>
        public async Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            if (!_client.IsConnected)
            {
                await _client.WaitForConnectTask().TimeoutAfter(10000, cancellationToken);
            }
                
            if (url == LiveUrl)
            {
                if (LiveImageBytes != null)
                {
                    return new CameraStream(new MemoryStream(LiveImageBytes), null, null)
                    {
                        Timestamp = LiveImageTime
                    };
                }
                // With no cached live bytes, this falls back to the last image URL, fetched
                // through this same method.
                return await GetStream(LastImageUrl, cancellationToken);
            }

            Stream rawStream;
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                var response = await _client.Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                rawStream = await response.Content.ReadAsStreamAsync();
            }
            return new CameraStream(rawStream, null, null);
        }

        /// <summary>
        /// Live state requires the camera to be both online and streaming.
        /// </summary>
        public bool CanGoToLiveState()
        {
            if (IsOnline && IsStreaming)
                return true;

            return false;
        }

        public string LiveImageTime { get; set; }
        public string LastImageUrl { get; set; }
        public byte[] LiveImageBytes { get; set; }
        public bool TakingSnapshot { get; set; }

        public string XCloudId { get; set; }
        public string OlsonTimeZone { get; set; }

        /// <summary>
        /// For example, client name "home" and device id "A1" give "home.A1".
        /// </summary>
        public string Name { get { return _client.Name + "." + DeviceId; } }

        public bool Error { get; set; }
        public int? BatteryLevel { get; set; }
        public bool? MotionDetected { get; set; }
        public bool? AudioDetected { get; set; }
        public bool IsOnline { get; set; }
        public bool IsStreaming { get; set; }
        public string Mode { get; set; }
        public string SirenState { get; set; }
        public string SnapshotId { get; private set; }
        public string SnapshotTime { get; private set; }
        public string SnapshotType { get; private set; }
        public string SnapshotUrl { get; set; }
        public string VideoUrl { get; private set; }

        public List<ArloVariable> Variables { get; }
        /// <summary>
        /// Starts online, streaming and in "live" snapshot type, with empty strings rather than
        /// null so UpdateVariables publishes empty values for the snapshot and video fields.
        /// </summary>
        public ArloDevice(ArloClient client, string deviceId)
        {
            _client = client;
            DeviceId = deviceId;

            Variables = new List<ArloVariable>();

            IsStreaming = true;
            IsOnline = true;
            SnapshotId = "";
            SnapshotTime = "";
            SnapshotType = "live";
            SnapshotUrl = "";
            VideoUrl = "";
        }

        /// <summary>
        /// Booleans are lowercased, so true is published as "true". Unset nullable values publish
        /// null. A variable whose attribute is not listed below keeps its current value.
        /// </summary>
        public void UpdateVariables()
        {
            foreach (var v in Variables)
            {
                switch (v.Attribute)
                {
                    case ArloAttribute.battery_level:
                        v.SetVariable(BatteryLevel?.ToString());
                        break;
                    case ArloAttribute.audio_detected:
                        v.SetVariable(AudioDetected?.ToString().ToLower());
                        break;
                    case ArloAttribute.motion_detected:
                        v.SetVariable(MotionDetected?.ToString().ToLower());
                        break;
                    case ArloAttribute.is_online:
                        v.SetVariable(IsOnline.ToString().ToLower());
                        break;
                    case ArloAttribute.is_streaming:
                        v.SetVariable(IsStreaming.ToString().ToLower());
                        break;
                    case ArloAttribute.mode:
                        v.SetVariable(Mode);
                        break;
                    case ArloAttribute.siren_state:
                        v.SetVariable(SirenState);
                        break;
                    case ArloAttribute.snapshot_request:
                        v.SetVariable(TakingSnapshot.ToString().ToLower());
                        break;
                    case ArloAttribute.snapshot_time:
                        v.SetVariable(SnapshotTime);
                        break;
                    case ArloAttribute.snapshot_type:
                        v.SetVariable(SnapshotType);
                        break;
                    case ArloAttribute.snapshot_url:
                        v.SetVariable(SnapshotUrl);
                        break;
                    case ArloAttribute.video_url:
                        v.SetVariable(VideoUrl);
                        break;
                }
            }
        }

        /// <summary>
        /// An image item fills SnapshotUrl and clears VideoUrl, and a video item does the reverse.
        /// Any other media type leaves both URLs as they were. SnapshotTime is not changed, and
        /// unlike the other state methods no SelectionReset is raised.
        /// </summary>
        public void GoToEventState(IMediaObject item)
        {
            SnapshotId = item.Id;
            SnapshotType = "event";
            if (item.MediaType == MediaType.Image)
            {
                SnapshotUrl = item.ResourceUri;
                VideoUrl = "";
            }
            else if (item.MediaType == MediaType.Video)
            {
                SnapshotUrl = "";
                VideoUrl = item.ResourceUri;
            }
        }

        /// <summary>
        /// Copies the cached live time and last image URL into the snapshot fields, then tells
        /// listeners the selection was reset.
        /// </summary>
        public void GoToLiveState()
        {
            SnapshotId = "";
            SnapshotTime = LiveImageTime;
            SnapshotType = "live";
            SnapshotUrl = LastImageUrl;
            VideoUrl = "";

            OnSelectionReset(EventArgs.Empty);
        }

        public void GoToResetState()
        {
            SnapshotId = "";
            SnapshotTime = "";
            SnapshotType = "";
            SnapshotUrl = "";
            VideoUrl = "";

            OnSelectionReset(EventArgs.Empty);
        }

        /// <summary>
        /// Keeps type "live" but with empty time and URL, to be filled later by GoToLiveState or
        /// RefreshCurrentState.
        /// </summary>
        public void GoToTakeSnapshotState()
        {
            SnapshotId = "";
            SnapshotTime = "";
            SnapshotType = "live";
            SnapshotUrl = "";
            VideoUrl = "";

            OnSelectionReset(EventArgs.Empty);
        }

        /// <summary>
        /// An event selection is left untouched. Otherwise the live fields are re-derived, or
        /// cleared when the camera is offline or not streaming. SnapshotId and VideoUrl are not
        /// changed and no event is raised.
        /// </summary>
        public void RefreshCurrentState()
        {
            if (SnapshotType != "event")
            {
                if(CanGoToLiveState())
                {
                    SnapshotTime = LiveImageTime;
                    SnapshotType = "live";
                    SnapshotUrl = LastImageUrl;
                }
                else
                {
                    SnapshotTime = "";
                    SnapshotType = "";
                    SnapshotUrl = "";
                }
            }
        }

        #region Object browser
        public event EventHandler Connected;
        public event EventHandler SelectionReset;
        public event EventHandler<ServerChangedEventArgs> ServerChanged;

        public bool IsEventBrowser => true;
        public bool ResetContainerOnConnected => false;
        public string BaseUrl => null;
        public bool IsConnected => _client.IsConnected;

        /// <summary>
        /// The container id is a count of days back from today's local date, parsed with int.Parse.
        /// For example, "2" on the 10th gives a start date of the 8th. The library is fetched from
        /// that date, and only entries whose deviceId matches this device become items.
        /// </summary>
        public async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            var lite = MediaBrowserItemCollection.Create();

            // A non-numeric container id makes int.Parse throw before any request is made.
            int day = int.Parse(containerId);
            var today = DateTime.Now.Date;
            var startDate = today.Subtract(TimeSpan.FromDays(day));
            var library = await _client.GetLibrary(startDate, cancellationToken);
            foreach (JToken jitem in library)
            {
                if ((string)jitem["deviceId"] == DeviceId)
                {
                    // utcCreatedDate is in milliseconds and is divided by 1000.0 to give the
                    // seconds the converter takes. For example, 1500 becomes 1.5.
                    long timestamp = (long)jitem["utcCreatedDate"];
                    var time = UnixTimeConverter.ConvertToLocalTime(timestamp / 1000.0);
                    var shortTime = time.ToString("t");
                    var longTime = time.ToString("T");
                    var contentType = (string)jitem["contentType"];
                    var reason = (string)jitem["reason"];

                    string title = "";
                    if (reason == "motionRecord")
                    {
                        title = $"Motion detected at {shortTime}";
                    }
                    else
                    {
                        // Any reason other than motionRecord is shown through
                        // AddSpacesBeforeCapitalLetters, followed by the short time.
                        title = $"{reason.AddSpacesBeforeCapitalLetters()} triggered at {shortTime}";
                    }

                    // The millisecond timestamp string serves as the item id, and it is compared
                    // with SnapshotId to re-mark the currently selected event.
                    lite.Items.Add(new MediaObject()
                    {
                        Id = timestamp.ToString(),
                        FontIcon = FontSymbol.Camera,
                        Title = title,
                        MediaType = contentType.Contains("video") ? MediaType.Video : MediaType.Image,
                        ResourceUri = (string)jitem["presignedContentUrl"],
                        IconUri = (string)jitem["presignedThumbnailUrl"],
                        IsSelected = timestamp.ToString() == SnapshotId
                    });
                }
            }

            // Day 0 is titled "Today", and earlier days use an abbreviated month and day. A result
            // reads like "Today (3 events)".
            string day2 = "";
            if (day == 0)
                day2 = "Today";
            else
                day2 = startDate.ToString("MMM d");

            lite.CustomTitle = $"{day2} ({lite.Items.Count} events)";
            return lite;
        }

        /// <summary>
        /// Returns an object carrying only the id. No lookup is made.
        /// </summary>
        public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            return Task.FromResult<IMediaObject>(new MediaObject()
            {
                Id = objectId
            });
        }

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

        public virtual void OnConnected(EventArgs e)
        {
            Connected?.Invoke(this, e);
        }

        protected virtual void OnSelectionReset(EventArgs e)
        {
            SelectionReset?.Invoke(this, e);
        }

        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
        }

        public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
        #endregion

        #region Media server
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

        /// <summary>
        /// Choosing the item that is already selected does nothing. Otherwise the device moves to
        /// event state and publishes the new values straight away.
        /// </summary>
        public Task InvokeMediaBrowserCommand(string command, IMediaServer server, IMediaObject container, IMediaObject item, int track)
        {
            if(item.Id != SnapshotId)
            {
                GoToEventState(item);
                UpdateVariables();
            }
            return Task.FromResult(0);
        }
        #endregion
    }

    /// <summary>
    /// Wraps the Arlo data record. Identifier and Attribute are read from Data, which views the
    /// base data as that record type.
    /// </summary>
    class ArloVariable : BaseDeviceVariable
    {
        public string Identifier => Data.Identifier;
        public ArloAttribute Attribute => Data.Attribute;
        public new AlveMex.Data.ArloVariable Data { get { return base.Data as AlveMex.Data.ArloVariable; } }
        public ArloVariable(AlveMex.Data.ArloVariable data) : base(data)
        {
        }
    }
}
