using AlveMex.Data;
using AlveMex.Forms.Core;
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Camera backed by the controller reached through the Router. It serves live snapshots by device
/// number and lists one day of motion events per folder item. The constructor's name argument
/// doubles as the device number.
/// </summary>
internal sealed class CameraMediaServer : Backyard, IImageSource, IActionContext, IMediaServer
{
    private Router _priv;
    private string _id;

    public CameraMediaServer(Router priv, string name) : base(priv, name)
    {
        _priv = priv;
        SetDeviceNum(name);
    }

    public string GetDeviceNum()
    {
        return _id;
    }

    private void SetDeviceNum(string value)
    {
        _id = value;
    }

    public string Id
    {
        // Combines the router Id with the device number, so two cameras on one router differ only
        // by that suffix.
        get { return _priv.Id + ".Camera" + GetDeviceNum(); }
    }

    public Message CreateRequest(string mediaType)
    {
        // Remote sessions ask for a 500 bitrate instead of 4000 to suit the lower bandwidth of a
        // remote link.
        int bitRate = _priv.IsRemote() ? 500 : 4000;
        Message message = new Message();
        message.SetKind(MessageKind.Default);
        message.SetBitrate(bitRate);
        message.SetMediaType(mediaType);

        return message;
    }

    public Task InitializeAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(0);
    }

    public async Task<CameraFrame> GetCameraImageAsync(string itemId, CancellationToken cancellationToken)
    {
        // Device_Num is the name given to the constructor, sent as-is in the query string.
        var parameters = string.Format("{0}/data_request?id=cam_image&Device_Num={1}",
            _priv.GetBaseUrl(),
            GetDeviceNum());

        using (var req = new HttpRequestMessage(HttpMethod.Get, parameters))
        {
            _priv.AddHeaders(req.Headers);

            // ResponseHeadersRead returns once headers arrive, so the image body is streamed, not
            // buffered.
            var response = await _priv.GetHttpClient().SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            response.EnsureSuccessStatusCode();

            // The response is not disposed because its content stream goes to CameraFrame and must
            // stay readable after this method returns.
            var stream = await response.Content.ReadAsStreamAsync();

            return new CameraFrame(stream, null, null);
        }
    }

    public string GetLabel()
    {
        return null;
    }

    public bool IsConnected
    {
        get { return _priv.IsConnected; }
    }

    public bool CanBrowse
    {
        get { return true; }
    }

    public bool CanCopy
    {
        get { return false; }
    }

    public event EventHandler Changed;

    public event EventHandler Updated;

    public event EventHandler<ChangeEventArgs> ItemChanged;

    public bool CanOpen(string absolutePath)
    {
        return false;
    }

    public bool CanPlay()
    {
        return false;
    }

    public bool IsAvailable()
    {
        return true;
    }

    public void OnChanged(EventArgs e)
    {
        var handler = Changed;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    public void Refresh(MediaBrowserItemCollection e)
    {
    }

    public Task BrowseItemsAsync(MediaBrowserItemCollection items, int skip, int take, CancellationToken cancellationToken)
    {
        return Task.FromResult(0);
    }

    /// <summary>
    /// itemId is how many days back to list: 0 is today, 1 is yesterday. int.Parse throws on text
    /// that is not an integer.
    /// </summary>
    public async Task<MediaBrowserItemCollection> GetMotionEventsAsync(string itemId, CancellationToken cancellationToken)
    {
        var folderItems = MediaBrowserItemCollection.Create();

        // Without an event server the collection is returned empty and without a custom title.
        if (!string.IsNullOrEmpty(_priv.GetEventServer()))
        {
            int day = int.Parse(itemId);

            var now = DateTime.Now.Date;
            // Example with today at midnight on the 10th and day 2: start is the 8th 00:00 and end
            // is the 9th 00:00. For day 0, start is today's midnight and end is the current time.
            var start = now.Subtract(TimeSpan.FromDays(day));
            var end = day == 0 ? DateTime.Now : now.Subtract(TimeSpan.FromDays(day - 1));

            // Before takes the end and After the start. The server returns at most 50 records,
            // newest first, so a busier day is cut short.
            var url = string.Format("https://{0}/event/event/events?Gateway={1}&PK_Account={2}&Count=50&Start=0&Sort=Desc&DeviceID={3}&EventType=1,2&Before={4}&After={5}",
                _priv.GetEventServer(),
                _priv.GetGatewayId(),
                _priv.GetAccountId(),
                GetDeviceNum(),
                UnixTime.ToUnixTime(end),
                UnixTime.ToUnixTime(start));

            var json = await _priv.SendAsync(HttpMethod.Get, url, cancellationToken);

            var jobj = JObject.Parse(json);

            var items = jobj["Records"] as JArray;

            // A fixed "." separator keeps the id independent of the current culture. A timestamp
            // of 1700000000.5 always gives "1700000000.5".
            var nfi = new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." };

            // Records arrive newest first. Walking backwards adds them oldest first.
            for (var i = items.Count - 1; i >= 0; i--)
            {
                var item = items[i];

                var ts = (double)item["Timestamp"];
                var id = ts.ToString(nfi);

                var time = UnixTime.FromUnixTime(ts);
                // "t" is the culture's short time pattern, so the title follows the device locale.
                var sTime = time.ToString("t");

                var folderItem = new MediaObject
                {
                    Id = id,
                    MediaType = MediaType.Container,
                    FontIcon = AlveMex.Data.FontSymbol.CameraMonitor,
                    Title = string.Format("Motion detected at {0}", sTime),
                    ResourceUri = string.Format("https://{0}/storage/storage/store/{1}/archive?Key={2}",
                        (string)item["Server_Storage"],
                        (string)item["PK_Store"],
                        (string)item["Key"]),
                    IconUri = string.Format("https://{0}/storage/storage/store/{1}/thumbnail?Key={2}",
                        (string)item["Server_Storage"],
                        (string)item["PK_Store"],
                        (string)item["Key"])
                };

                folderItems.Items.Add(folderItem);
            }

            string format;
            if (day == 0)
            {
                format = "Today";
            }
            else
            {
                // Past days show as month and day, for example "Mar 5".
                format = start.ToString("MMM d");
            }

            // The count is the number of records actually returned, so it tops out at 50.
            folderItems.CustomTitle = string.Format("{0} ({1} events)", format, folderItems.Items.Count);
        }

        return folderItems;
    }

    public Task<IMediaObject> GetMediaObjectAsync(string itemId, CancellationToken cancellationToken)
    {
        return Task.FromResult<IMediaObject>(new MediaObject
        {
            Id = itemId
        });
    }

    public string GetPlayActionName(IActionContext player, string method)
    {
        return "PlayNow";
    }

    public ItemSelection ResolveItem(ItemSelection player)
    {
        return player;
    }

    public Task PlayAsync(string id, IActionContext player, IMediaObject track, IMediaObject queue, int volume)
    {
        return Task.FromResult(0);
    }
}
