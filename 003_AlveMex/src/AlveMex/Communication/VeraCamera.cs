using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// A camera device of the controller: its image comes from the controller (cam_image), and its
    /// motion events, recorded by the cloud event server, are browsed one day per container ("0"
    /// is today).
    /// </summary>
    internal class VeraCamera : VeraDevice, IMediaServer, ICameraConnection
    {
        public VeraCamera(VeraController owner, string id) : base(owner, id)
        {
        }

        public string Name => Owner.Name + ".Camera" + Id;

        #region Camera
        public bool IsConnected => Owner.IsConnected;

        public event EventHandler Connected;

        public virtual void OnConnected(EventArgs e)
        {
            Connected?.Invoke(this, e);
        }

        public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task TakeSnapshot(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public StreamProperties GetStreamProperties(string url)
        {
            return new StreamProperties
            {
                Codec = StreamDecoder.Mjpeg,
                IsSnapshot = true,
                Url = url
            };
        }

        public async Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, $"{Owner.BaseUrl}/data_request?id=cam_image&Device_Num={Id}");
            Owner.SetDefaultHttpRequestHeaders(request.Headers);

            var response = await Owner.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();

            return new CameraStream(await response.Content.ReadAsStreamAsync(), null, response.Content.Headers.ContentType?.MediaType);
        }
        #endregion

        #region Object browser
        public event EventHandler<ServerChangedEventArgs> ServerChanged;
        public event EventHandler SelectionReset;

        public bool IsEventBrowser => true;
        public bool ResetContainerOnConnected => false;

        public async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            var folderItems = MediaBrowserItemCollection.Create();

            if (!string.IsNullOrEmpty(Owner.EventServer))
            {
                int day = int.Parse(containerId);

                var now = DateTime.Now.Date;
                var start = now.Subtract(TimeSpan.FromDays(day));
                var end = day == 0 ? DateTime.Now : now.Subtract(TimeSpan.FromDays(day - 1));

                var url = string.Format("https://{0}/event/event/events?Gateway={1}&PK_Account={2}&Count=50&Start=0&Sort=Desc&DeviceID={3}&EventType=1,2&Before={4}&After={5}",
                    Owner.EventServer,
                    Owner.SerialNumber,
                    Owner.PKAccount,
                    Id,
                    (long)UnixTimeConverter.ConvertToEpochSeconds(end),
                    (long)UnixTimeConverter.ConvertToEpochSeconds(start));

                var jobj = JObject.Parse(await Owner.SendRequest(System.Net.Http.HttpMethod.Get, url, cancellationToken));

                var items = jobj["Records"] as JArray;

                var nfi = new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." };

                for (var i = items.Count - 1; i >= 0; i--)
                {
                    var item = items[i];

                    var ts = (double)item["Timestamp"];

                    folderItems.Items.Add(new MediaObject
                    {
                        Id = ts.ToString(nfi),
                        MediaType = MediaType.Image,
                        FontIcon = FontSymbol.CameraMonitor,
                        Title = string.Format("Motion detected at {0}", UnixTimeConverter.ConvertToLocalTime(ts).ToString("t")),
                        ResourceUri = string.Format("https://{0}/storage/storage/store/{1}/archive?Key={2}",
                            (string)item["Server_Storage"],
                            (string)item["PK_Store"],
                            (string)item["Key"]),
                        IconUri = string.Format("https://{0}/storage/storage/store/{1}/thumbnail?Key={2}",
                            (string)item["Server_Storage"],
                            (string)item["PK_Store"],
                            (string)item["Key"])
                    });
                }

                string title = day == 0 ? "Today" : start.ToString("MMM d");
                folderItems.CustomTitle = string.Format("{0} ({1} events)", title, folderItems.Items.Count);
            }

            return folderItems;
        }

        public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            return Task.FromResult<IMediaObject>(new MediaObject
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

        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
        }

        public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
        #endregion
    }
}
