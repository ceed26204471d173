/*
 * Represents a camera that takes its state from pushed JSON messages and fetches still images and
 * motion-event lists over HTTP, using the owner session's cookie and HttpClient. OnMessage records
 * the API base URL and the enrolled, online and streaming flags, and every request URL is built
 * from that base URL and the device uuid. Image fetches from all instances share one static
 * semaphore, and live images are also spaced at least two seconds apart. Selecting an event item
 * switches the mode to "event" and the stream kind to that item's image URL, while ExecuteAsync
 * with "live" switches back; both paths push the new values to the child controls through
 * OnLoaded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

using AlveMex.Data;
using AlveMex.Upnp;
using System.IO;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading;
using System.Net;
using System.Globalization;

sealed class NexusCameraSource : DeviceNode, IActionContext, IMediaServer, IImageSource
{
    // used to serialize get_image requests
    private static readonly SemaphoreSlim GetImageSemaphore = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Despite its name, this holds the time the last image request started; live requests wait
    /// until two seconds after it.
    /// </summary>
    private static DateTime GetImageSlowDownUntil = DateTime.MinValue;

    private bool _isEnrolled;
    private bool _isOnline;
    private bool _isStreaming;

    private readonly string _nestUuid;
    private string _baseUri;
    private readonly string _deviceUuid;
    private string _liveMode;
    /// <summary>
    /// Starts as "Stream", the value CreateStreamRequest treats as the live feed.
    /// </summary>
    private string _streamKind = "Stream";
    private string _selectedItemId;

    public event EventHandler StateChanged;
    public event EventHandler<ChangeEventArgs> Changed;

    public bool IsEnrolled { get => _isEnrolled; set => _isEnrolled = value; }
    public bool IsOnline { get => _isOnline; set => _isOnline = value; }
    public bool IsStreaming { get => _isStreaming; set => _isStreaming = value; }
    public string NestUuid => _nestUuid;

    public NexusCameraSource(NexusSession owner, string uuid, string nestUuid)
        : base(owner, uuid)
    {
        // Keeps only what follows the first seven characters of the uuid; a uuid shorter than
        // seven characters makes Substring throw.
        _deviceUuid = uuid.Substring(7);
        _nestUuid = nestUuid;
    }

    /// <summary>
    /// Connection state comes from the owning session, not from this camera.
    /// </summary>
    public bool IsConnected => Owner.IsConnected;

    public string GetNexusApiUrl()
    {
        return _baseUri;
    }

    public void SetNexusApiUrl(string value)
    {
        _baseUri = value;
    }

    public string GetDeviceUuid()
    {
        return _deviceUuid;
    }

    public string GetLiveMode()
    {
        return _liveMode;
    }

    private void SetLiveMode(string value)
    {
        _liveMode = value;
    }

    public string GetStreamKind()
    {
        return _streamKind;
    }

    private void SetStreamKind(string value)
    {
        _streamKind = value;
    }

    #region Method

    /// <summary>
    /// Signs in first if there is no cookie. On 401 or 403 it signs in again, and on 500 it only
    /// waits. Either way it retries once after two seconds, and the retry passes retryOnError as
    /// false, so there is never more than one extra attempt.
    /// </summary>
    public async Task<Stream> OpenStreamAsync(string url, CancellationToken cancellationToken, bool retryOnError)
    {
        if (string.IsNullOrEmpty(Owner.Cookie))
            await Owner.SignInAsync(cancellationToken);

        using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url)) {
            request.Headers.Add("User-Agent", "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_14_5) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/75.0.3770.100 Safari/537.36");
            request.Headers.Add("Cookie", Owner.Cookie);

            HttpResponseMessage response = await Owner.HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            if (!response.IsSuccessStatusCode) {
                //
                // HTML status is unreliable: If nestHomeUrl has not been accessed recently
                // sometimes the error is 401 (Unauthorised) and sometimes the error is
                // 500 (InternalServerError). However a subsequent attempt to access will 
                // succeed, once the cookie is validated.
                //

                bool retry = false;

                switch (response.StatusCode) {
                    case HttpStatusCode.Unauthorized:
                    case HttpStatusCode.Forbidden:
                        retry = true;
                        await Owner.SignInAsync(cancellationToken);
                        break;
                    case HttpStatusCode.InternalServerError:
                        retry = true;
                        break;
                }

                if (retry && retryOnError) {
                    response.Dispose();
                    await Task.Delay(2000, cancellationToken);
                    return await OpenStreamAsync(url, cancellationToken, false);
                }
            }

            // Any other failing status, or a second failure on the retry, throws an
            // HttpRequestException here.
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStreamAsync();
        }
    }

    public Task<CameraFrame> GetImageAsync(CancellationToken cancellationToken)
    {
        return GetImageAsync(GetLiveImageUrl(), cancellationToken);
    }

    public async Task<CameraFrame> GetImageAsync(string url, CancellationToken cancellationToken)
    {
        // Avoid clients opening multiple connections for a single image capture
        // Add a quiet period after a request for an image

        await GetImageSemaphore.WaitAsync();

        try {
            // A request counts as live only if its URL exactly equals the current live URL; event
            // image URLs carry a time parameter, so they never match.
            bool IsLive = url == GetLiveImageUrl();

            if (IsLive) {
                if (!IsStreaming)
                    throw new Exception("Camera is off");

                // Example: if the last request started 0.5 s ago, Delay is 1.5 s and the call
                // waits; if it started 3 s ago, Delay is negative and there is no wait.
                TimeSpan Delay = TimeSpan.FromSeconds(2) - DateTime.Now.Subtract(GetImageSlowDownUntil);

                if (Delay.TotalMilliseconds > 0) {
                    await Task.Delay(Delay, cancellationToken);
                }
            }

            // The stamp is set before the download, so the two-second spacing counts from the
            // start of the previous request, not its end.
            GetImageSlowDownUntil = DateTime.Now;

            Stream stream = await OpenStreamAsync(url, cancellationToken, true);

            // Live frames are labelled with the local time in the long time pattern; event images
            // get no label.
            string imageText = IsLive ? DateTime.Now.ToString("T") : string.Empty;

            CameraFrame image = new CameraFrame(stream, null, null);
            image.SetText(imageText);

            return image;
        }
        finally {
            GetImageSemaphore.Release();
        }
    }

    /// <summary>
    /// "Stream" yields a skippable live request with a maximum duration of 6000. Any other value is
    /// used as the URL itself, which is how an event's image URL stored by SelectItemAsync becomes
    /// the request.
    /// </summary>
    public Message CreateStreamRequest(string StreamType)
    {
        Message message = new Message();
        message.SetKind(MessageKind.Default);
        if (StreamType == "Stream") {
            message.SetMaxDuration(6000);
            message.SetSkippable(true);
            message.SetUrl(GetLiveImageUrl());
        }
        else {
            message.SetUrl(StreamType);
        }
        return message;
    }

    private string GetLiveImageUrl()
    {
        // The live image width is fixed at 640.
        return string.Format("{0}/get_image?uuid={1}&width={2}", GetNexusApiUrl(), GetDeviceUuid(), 640);
    }

    public Task RefreshAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(0);
    }

    #endregion

    #region Override

    /// <summary>
    /// The topic is ignored and every call overwrites the base URL and all three flags. Any
    /// enrolment value other than "none" counts as enrolled. Three streaming states count as
    /// online, but only "streaming-enabled" counts as streaming.
    /// </summary>
    public override void OnMessage(string topic, JObject data)
    {
        SetNexusApiUrl((string)data["nexus_api_http_server_url"]);

        string enrolled = (string)data["cvr_enrolled"];
        string streamingState = (string)data["streaming_state"];

        IsEnrolled = (enrolled != "none");
        IsOnline = (streamingState == "online-disabled" || streamingState == "online-enabled" || streamingState == "streaming-enabled");
        IsStreaming = (streamingState == "streaming-enabled");
    }

    /// <summary>
    /// Only the Mode key is accepted and any other key throws. A Mode value other than "live" is
    /// ignored without error.
    /// </summary>
    public override Task ExecuteAsync(PropertyKey key, string value, CancellationToken cancellationToken)
    {
        if (key == PropertyKey.Mode) {
            if (value == "live") {
                SetLiveMode("live");
                SetStreamKind("Stream");
                OnLoaded();
            }
        }
        else {
            throw new InvalidOperationException();
        }
        return Task.FromResult(0);
    }

    public override void OnLoaded()
    {
        // Copies the current state into child controls by key. Output is always "Stream", and
        // Streaming becomes "true" or "false".
        foreach (ControlItem item in GetChildren()) {
            switch (item.GetKey()) {
                case PropertyKey.Output:
                    item.SetValue("Stream");
                    break;
                case PropertyKey.Streaming:
                    item.SetValue(IsStreaming.ToString().ToLower());
                    break;
                case PropertyKey.Mode:
                    item.SetValue(GetLiveMode());
                    break;
                case PropertyKey.Source:
                    item.SetValue(GetStreamKind());
                    break;
            }
        }
    }

    #endregion

    #region IActionContext

    public string GetCaption()
    {
        return null;
    }

    public bool CanPlay => true;

    public bool CanSeek => false;

    public bool CanOpen(string value)
    {
        return false;
    }

    public bool HasPendingWork()
    {
        return false;
    }

    public bool SupportsSnapshot()
    {
        return true;
    }

    protected void OnStateChanged(EventArgs e)
    {
        StateChanged?.Invoke(this, e);
    }

    public void ApplyItems(MediaBrowserItemCollection items)
    {
    }

    public Task BrowseAsync(MediaBrowserItemCollection items, int start, int count, CancellationToken cancellationToken)
    {
        return Task.FromResult(0);
    }

    public async Task<MediaBrowserItemCollection> GetItemsAsync(string input, CancellationToken cancellationToken)
    {
        MediaBrowserItemCollection items = MediaBrowserItemCollection.Create();
        // The input is a number of days back, and int.Parse throws if it is not an integer. With
        // 0, the range runs from today's midnight to now. With 2, it runs from midnight two days
        // ago to midnight one day ago.
        int days = int.Parse(input);
        DateTime baseTime = DateTime.Now.Date;
        DateTime startTime = baseTime.Subtract(TimeSpan.FromDays(days));

        // An unenrolled camera makes no request and returns an empty list titled with 0 events.
        if (IsEnrolled) {
            if (string.IsNullOrEmpty(Owner.Cookie))
                await Owner.SignInAsync(cancellationToken);

            // The source variable comes from the Nest client's device whose id is this camera's
            // uuid, and is null when no such device is known.
            Device device = Owner.NestClient?.Devices?.FirstOrDefault(d => d.Id == GetName());
            // The ".Stream" suffix is appended to the matched device's name; with no match,
            // SourceVariable stays null.
            string DeviceName = device != null ? device.Name + ".Stream" : null;

            DateTime endTime = days == 0 ? DateTime.Now : baseTime.Subtract(TimeSpan.FromDays(days - 1));

            using (HttpRequestMessage request = new HttpRequestMessage(
                HttpMethod.Get,
                    string.Format("{0}/get_cuepoint?uuid={1}&start_time={2}&end_time={3}&human=false", GetNexusApiUrl(), GetDeviceUuid(), UnixTime.ToUnixTime(startTime), UnixTime.ToUnixTime(endTime))
                    )) {
                request.Headers.Add("User-Agent", "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_14_5) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/75.0.3770.100 Safari/537.36");
                request.Headers.Add("Cookie", Owner.Cookie);

                using (HttpResponseMessage response = await Owner.HttpClient.SendAsync(request, cancellationToken)) {
                    string content = await response.Content.ReadAsStringAsync();

                    JArray cuePoints = JArray.Parse(content);

                    // A "." separator keeps the id the same under any culture, and the same id is
                    // sent back as the time parameter of the image URLs.
                    NumberFormatInfo numberFormat = new NumberFormatInfo() { NumberDecimalSeparator = "." };

                    // Walks the array from last to first, so items appear in the reverse of the
                    // server's order.
                    for (int index = cuePoints.Count - 1; index >= 0; --index) {
                        JToken cuePoint = cuePoints[index];
                        double eventTime = (double)cuePoint["time"];
                        string id = eventTime.ToString(numberFormat);

                        DateTime date = UnixTime.FromUnixTime(eventTime);
                        string time = date.ToString("t");

                        // Cue points not flagged important are skipped and never counted in the
                        // title.
                        if (!(bool)cuePoint["is_important"])
                            continue;

                        // The resource image is 640 wide and the icon 80 wide, both keyed by the
                        // event time. The item last picked in SelectItemAsync is marked selected.
                        items.Items.Add(new MediaObject() {
                            Id = id,
                            MediaType = MediaType.Image,
                            FontIcon = FontSymbol.Camera,

                            Title = string.Format("Motion detected at {0}", time),
                            ResourceUri = string.Format("{0}/get_image?uuid={1}&width={2}&time={3}", GetNexusApiUrl(), GetDeviceUuid(), 640, id),
                            IconUri = string.Format("{0}/get_image?uuid={1}&width={2}&time={3}", GetNexusApiUrl(), GetDeviceUuid(), 80, id),
                            IsSelected = (id == _selectedItemId),
                            SourceVariable = DeviceName
                        });
                    }
                }
            }
        }

        // The title is either "Today" or a month-and-day label for the start date, followed by the
        // count of important events added.
        string dayText = days == 0 ? "Today" : startTime.ToString("MMM d");
        items.CustomTitle = string.Format("{0} ({1} events)", dayText, items.Items.Count);
        return items;
    }

    public Task<IMediaObject> GetItemAsync(string id, CancellationToken cancellationToken)
    {
        // Returns a bare object carrying only the id, with no lookup or request.
        return Task.FromResult<IMediaObject>(new MediaObject() { Id = id });
    }

    #endregion

    #region IMediaServer

    /// <summary>
    /// Returns "PlayNow" whatever the context or value.
    /// </summary>
    public string GetActionName(IActionContext context, string value)
    {
        return "PlayNow";
    }

    public ItemSelection ResolveItem(ItemSelection selection)
    {
        return selection;
    }

    public Task SelectItemAsync(string source, IActionContext destination, IMediaObject parent, IMediaObject item, int index)
    {
        // The stored id lets the next GetItemsAsync mark this item as selected. The stream kind
        // becomes the item's image URL, which CreateStreamRequest then uses directly as the
        // request URL.
        _selectedItemId = item.Id;
        SetLiveMode("event");
        SetStreamKind(item.ResourceUri);
        OnLoaded();
        return Task.FromResult(0);
    }

    #endregion
}
