using AlveMex.Data;
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication;

/// <summary>
/// Camera backed by the controller. It serves live snapshots by device number and lists one day of
/// motion events per folder item. The constructor's name argument doubles as the device number.
/// </summary>
internal sealed class VeraCamera : VeraDevice, ICameraConnection, IMediaServer
{
    private VeraController _priv;
    private string _id;

    public VeraCamera(VeraController priv, string name) : base(priv, name)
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

    public string Name
    {
        // Combines the controller's name with the device number, so two cameras on one controller
        // differ only by that suffix.
        get { return _priv.Name + ".Camera" + GetDeviceNum(); }
    }

    /// <summary>
    /// The controller answers one JPEG snapshot per request.
    /// </summary>
    public StreamProperties GetStreamProperties(string url)
    {
        return new StreamProperties
        {
            Codec = StreamDecoder.Mjpeg,
            IsSnapshot = true,
            Url = url
        };
    }

    public Task TakeSnapshot(CancellationToken cancellationToken)
    {
        return Task.FromResult(0);
    }

    public async Task<CameraStream> GetStream(string itemId, CancellationToken cancellationToken)
    {
        // Device_Num is the name given to the constructor, sent as-is in the query string.
        var parameters = string.Format("{0}/data_request?id=cam_image&Device_Num={1}",
            _priv.BaseUrl,
            GetDeviceNum());

        using (var req = new HttpRequestMessage(HttpMethod.Get, parameters))
        {
            _priv.SetDefaultHttpRequestHeaders(req.Headers);

            // ResponseHeadersRead returns once headers arrive, so the image body is streamed, not
            // buffered.
            var response = await _priv.Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            response.EnsureSuccessStatusCode();

            // The response is not disposed because its content stream goes to CameraStream and must
            // stay readable after this method returns.
            var stream = await response.Content.ReadAsStreamAsync();

            return new CameraStream(stream, null, null);
        }
    }

    public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public bool IsConnected
    {
        get { return _priv.IsConnected; }
    }

    public bool IsEventBrowser
    {
        get { return true; }
    }

    public bool ResetContainerOnConnected
    {
        get { return false; }
    }

    public event EventHandler Connected;

    public event EventHandler SelectionReset;

    public event EventHandler<ServerChangedEventArgs> ServerChanged;

    public bool CanGoBack(string containerId)
    {
        return false;
    }

    public bool CanReuseMediaItems()
    {
        return false;
    }

    public void OnConnected(EventArgs e)
    {
        var handler = Connected;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    public void UpdateMediaItems(MediaBrowserItemCollection e)
    {
    }

    public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection items, int skip, int take, CancellationToken cancellationToken)
    {
        return Task.FromResult(0);
    }

    /// <summary>
    /// itemId is how many days back to list: 0 is today, 1 is yesterday. int.Parse throws on text
    /// that is not an integer.
    /// </summary>
    public async Task<MediaBrowserItemCollection> CreateMediaItems(string itemId, CancellationToken cancellationToken)
    {
        var folderItems = MediaBrowserItemCollection.Create();

        // Without an event server the collection is returned empty and without a custom title.
        if (!string.IsNullOrEmpty(_priv.EventServer))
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
                _priv.EventServer,
                _priv.SerialNumber,
                _priv.PKAccount,
                GetDeviceNum(),
                UnixTime.ToUnixTime(end),
                UnixTime.ToUnixTime(start));

            var json = await _priv.SendRequest(HttpMethod.Get, url, cancellationToken);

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
                    FontIcon = FontSymbol.CameraMonitor,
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

    public Task<IMediaObject> GetMediaObject(string itemId, CancellationToken cancellationToken)
    {
        return Task.FromResult<IMediaObject>(new MediaObject
        {
            Id = itemId
        });
    }
}
