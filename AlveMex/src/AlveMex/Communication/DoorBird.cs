/*
 * Talks to a doorbell device over its HTTP API under /bha-api, acting as device source, media
 * server and media renderer in one object. Connect builds the Basic authorization header that
 * later requests send, then opens a long-lived monitor stream whose doorbell and motion messages
 * update camera variables; if that fails and a MAC is known, it looks the device up over mDNS and
 * retries at the new IP. GetAutoGenObjects reads info.cgi to store the MAC and declare camera,
 * relay and light devices. Browsing lists doorbell or motion history images, caching the first
 * history response for GetStream and recording per-index timestamps that UpdateMediaItems turns
 * into titles.
 */
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using AlveMex.Upnp;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Zeroconf;

namespace AlveMex.Communication
{
    /// <summary>
    /// GetMediaServers and GetMediaRenderers both yield this same instance, so browsing, streaming
    /// and device control share the fields below.
    /// </summary>
    internal class DoorBird : BaseDeviceSource, ICameraConnection, IMediaServer, IMediaRenderer
    {
        private const string DoorbirdMdnsHostName = "_axis-video._tcp.local.";
        /// <summary>
        /// "g" is the .NET general short pattern: the culture's short date plus short time, used
        /// for history item titles.
        /// </summary>
        private const string EventDateTimeFormat = "g"; // 4/8/2022 10:06 AM
        private const string Protocol = "http";

        private string ApiBaseUrl => $"{Protocol}://{Host}:{Port}/bha-api";
        private string ImageUrl => ApiBaseUrl + "/image.cgi";

        /// <summary>
        /// Http serves short requests; HttpMonitor is kept apart for the long-lived monitor stream
        /// and is obtained with noReUsePool set, plus the Android flag from the constructor.
        /// </summary>
        private HttpClient Http;
        private HttpClient HttpMonitor;
        /// <summary>
        /// _historyLock guards every swap of _topHistoryResponse; the semaphore lets at most two
        /// SendHttpHistory calls run at once.
        /// </summary>
        private readonly object _historyLock = new object();
        private readonly SemaphoreSlim _historySemaphore = new SemaphoreSlim(2, 2);
        private readonly StreamMonitor _monitor;
        /// <summary>
        /// Map a history index to its unix-seconds timestamp. CreateMediaItems resets them to index
        /// 1 only, SendHttpHistory adds each index it fetches, and UpdateMediaItems reads them to
        /// title items.
        /// </summary>
        private readonly Dictionary<int, long> _doorbellHistory;
        private readonly Dictionary<int, long> _motionHistory;

        private string _authorizationHeader;
        /// <summary>
        /// Number of the history container opened last: even means doorbell, odd means motion. It
        /// starts at 0, which counts as even for UpdateDoorbell.
        /// </summary>
        private int _currentContainer;
        /// <summary>
        /// Last monitor values; Connect resets them to null so the first message after a connect
        /// only records a value and never raises an event.
        /// </summary>
        private string _doorbell;
        private string _motionSensor;
        /// <summary>
        /// False when the monitor request answered 204 No Content, which also turns off the health
        /// check in DoWork.
        /// </summary>
        private bool _monitorEnabled;
        private Stream _monitorStream;
        /// <summary>
        /// First history response from CreateMediaItems, keyed by its URL, waiting to be handed
        /// once to SendHttpHistory.
        /// </summary>
        private KeyValuePair<string, HttpResponseMessage> _topHistoryResponse;

        public new Data.DoorBird Data => base.Data as Data.DoorBird;
        private string Username => Data.Username;
        private string Password => Data.Password;
        private string Host => Data.Host;
        private int Port => Data.Port;

        /// <summary>
        /// Reachability of the configured host decides whether a connect is attempted.
        /// </summary>
        protected override bool CanConnect => NetworkInformation.IsAccessible(this.Host, false);

        public DoorBird(Data.DoorBird data)
            : base(data, new DoorbirdVariableGenerator())
        {
            this._monitor = new StreamMonitor(OnMessageReceived);
            this._doorbellHistory = new Dictionary<int, long>();
            this._motionHistory = new Dictionary<int, long>();

            var useAndroidWorkaround = DeviceService.Current.Platform == MobileOS.Android;

            HttpMonitor = HttpClientManager.Get(useAndroidWorkaround, true, false, noReUsePool: true);
            Http = HttpClientManager.Get();
        }

        /// <summary>
        /// The cast throws InvalidCastException for a source of another type; two sources merge
        /// only when both host and port match.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            var casted = (DoorBird)source;

            return this.Host == casted.Host &&
                this.Port == casted.Port;
        }

        /// <summary>
        /// Must run before any other request, because it sets the authorization header that
        /// SendHttp and SendMonitorHttp attach.
        /// </summary>
        protected override async Task Connect(CancellationToken cancellationToken)
        {
            this._doorbell = null;
            this._motionSensor = null;

            // Base64 of the UTF-8 bytes of "user:pass"; rebuilt on each connect, so edited
            // credentials take effect on reconnect.
            this._authorizationHeader = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"{this.Username}:{this.Password}"));

            try
            {
                await MonitorEvents(cancellationToken);
            }
            catch
            {
                // A cancelled connect is rethrown as is and skips rediscovery.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }

                if (!string.IsNullOrEmpty(Data.Mac) && !Data.Editing)
                {
                    // Only allow auto detection/update if Mac has been provided AND we are not editing the doorbird source (editor will do the discovery)

                    if (!IPAddress.TryParse(this.Host, out _))
                    {
                        throw; // Not an IP
                    }

                    // Resolve maps IP to upper-case MAC, and Data.Mac is stored upper-case by
                    // GetAutoGenObjects, so an exact comparison finds the device's current
                    // address.
                    var resolved = await Resolve(cancellationToken);

                    string discoveredHost = resolved.Where(x => x.Value == Data.Mac)
                        .Select(y => y.Key).FirstOrDefault();

                    // Only a different address is tried. If the device isn't found, or still sits
                    // at the same IP, the original failure is rethrown; a failure of the second
                    // MonitorEvents call propagates from inside the catch.
                    if (!string.IsNullOrEmpty(discoveredHost) && this.Host != discoveredHost)
                    {
                        // We found the doorbird, with another IP - lets try that

                        Data.Host = discoveredHost;

                        await MonitorEvents(cancellationToken);
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }

            // Reached only once a monitor attempt has succeeded; it sets the camera Stream
            // variable to the still-image URL.
            UpdateCameraVariables("Stream", this.ImageUrl);
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new DoorbirdVariable(data as Data.DoorbirdVariable);
        }

        /// <summary>
        /// The monitor is stopped before its stream is disposed, and the cached history response is
        /// disposed and cleared so it is not reused after a reconnect.
        /// </summary>
        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            this._monitor.Stop();

            if (this._monitorStream != null)
            {
                this._monitorStream.Dispose();
                this._monitorStream = null;
            }

            this.UpdateTopHistoryResponse(null, null, true);

            return base.Disconnect(cancellationToken);
        }

        /// <summary>
        /// Health check every 20 seconds: when the monitor was enabled but has stopped, the
        /// exception reports the failure to the caller; with the monitor disabled the method only
        /// waits.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            if (this._monitorEnabled && !this._monitor.IsRunning)
            {
                throw new Exception("Doorbird Monitor Error");
            }

            await Task.Delay(20000, cancellationToken);
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            // Reapplies the image URL once all variables exist, since UpdateCameraVariables only
            // reaches variables that are already loaded.
            UpdateCameraVariables("Stream", ImageUrl);
        }

        internal override async Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            List<Data.Device> autoGenGroups = new List<Data.Device>();

            var info = await GetInfo(cancellationToken);
            // Reads the first element of BHA.VERSION from the info.cgi JSON; every field below
            // comes from that element.
            var doorbirdVersion = info["BHA"]["VERSION"].First;

            // Save the actual Mac Addr. for when the Host changes in the future
            string deviceMac = (string)doorbirdVersion["PRIMARY_MAC_ADDR"];

            // Falls back to the Wi-Fi MAC when the primary one is missing or empty; if both are
            // missing, Data.Mac ends up null and Connect skips rediscovery.
            if (string.IsNullOrEmpty(deviceMac))
            {
                deviceMac = (string)doorbirdVersion["WIFI_MAC_ADDR"];
            }

            this.Data.Mac = deviceMac?.ToUpper();

            string deviceType = (string)doorbirdVersion["DEVICE-TYPE"];
            string displayName = !string.IsNullOrEmpty(deviceType) ? deviceType : "Doorbird";

            DeviceBuilder mergedVideostreamBuilder = new DeviceBuilder("camera:1")
            {
                Name = displayName,
                IsVideoStream = true,
                IsMotionSensor = true,
                IsButton = true,
                IsEvents = true
            };

            autoGenGroups.Add(mergedVideostreamBuilder.Build());

            // Only a JSON array yields relays: RELAYS ["1","2"] adds relay:1 and relay:2, named
            // "<type> Relay 1" and "<type> Relay 2". Camera and light are added in every case.
            if (doorbirdVersion["RELAYS"] is JArray relays)
            {
                foreach (var r in relays)
                {
                    string id = (string)r;

                    DeviceBuilder controlBuilder = new DeviceBuilder($"relay:{id}")
                    {
                        Name = $"{displayName} Relay {id}",
                        IsSwitch = true,
                        CustomTileIcon = "Unlock"
                    };

                    autoGenGroups.Add(controlBuilder.Build());
                }
            }

            DeviceBuilder lightBuilder = new DeviceBuilder($"light:1")
            {
                Name = $"{displayName} Light",
                IsSwitch = true,
                CustomTileIcon = "Sun"
            };

            autoGenGroups.Add(lightBuilder.Build());

            return autoGenGroups;
        }

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers()
        {
            yield return this;
        }

        internal override IEnumerable<IMediaServer> GetMediaServers()
        {
            yield return this;
        }

        internal override void OnNewSourceEditorAppearing()
        {
            base.OnNewSourceEditorAppearing();

            // Fire and forget
            Task.Run(() => FindNewDoorbird());
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);

            // Switches act as momentary buttons, so each one starts as Off when the worker is
            // prepared.
            foreach (DoorbirdVariable var in this.Variables)
            {
                if (var.Attribute == "Switch")
                {
                    var.SetVariable("Off");
                }
            }
        }

        /// <summary>
        /// Only Attribute "Switch" with value "On" is accepted. The Id picks the endpoint:
        /// "relay:2" sends open-door.cgi?r2, "light:1" sends light-on.cgi, and any other Id throws.
        /// The variable is then pulsed On for five seconds.
        /// </summary>
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var doorbirdVariable = (DoorbirdVariable)variable;

            if (doorbirdVariable.Attribute == "Switch")
            {
                if (value != "On") { throw new NotSupportedException(); }

                var deviceId = doorbirdVariable.Id.Split(':');

                if (deviceId.Length == 2 && deviceId[0] == "relay")
                {
                    using var response = await SendHttp($"{ApiBaseUrl}/open-door.cgi?r{deviceId[1]}", cancellationToken);
                    // Ignore response
                }
                else if (deviceId.Length == 2 && deviceId[0] == "light" && deviceId[1] == "1")
                {
                    using var response = await SendHttp($"{ApiBaseUrl}/light-on.cgi", cancellationToken);
                    // Ignore response
                }
                else
                {
                    throw new Exception("Invalid device Id");
                }

                TurnRelayVariableOn(doorbirdVariable);
            }
            else
            {
                throw new NotSupportedException();
            }
            
        }

        /// <summary>
        /// Async void, so UpdateDoorbell and UpdateMotionSensor do not wait. The container is
        /// captured first and the event fires after five seconds only if no other container was
        /// opened meanwhile; cancellation and errors are swallowed.
        /// </summary>
        private async void DelayedRaiseServerChangedEvent()
        {
            // Delay raising the event
            int originalValue = this._currentContainer;

            try
            {
                await Task.Delay(5000, CurrentCancellationToken); // Delay for a bit

                if (originalValue == this._currentContainer)
                {
                    // Og container the same - Notify server
                    this.ServerChanged?.Invoke(this, new ServerChangedEventArgs(ServerAction.OpenContainer, _currentContainer.ToString()));
                }
            }
            catch { }
        }

        private async Task FindNewDoorbird()
        {
            var resolved = await Resolve(CurrentCancellationToken);

            // Hosts already used by any DoorBird source are skipped, so the first address not yet
            // configured is taken; with none left, Data is left unchanged.
            var existingDoorbirds = AlveMex.Data.Devices.Current.Sources.OfType<Data.DoorBird>().Select(x => x.Host).Distinct().ToArray();

            var newDoorbirds = resolved.Where(x => !existingDoorbirds.Contains(x.Key));

            if (newDoorbirds.Any())
            {
                var first = newDoorbirds.First();

                this.Data.Host = first.Key;
                this.Data.Mac = first.Value;
            }
        }

        private async Task<JObject> GetInfo(CancellationToken cancellationToken)
        {
            using var response = await SendHttp(ApiBaseUrl + "/info.cgi", cancellationToken);

            // The response is disposed when the method returns, after its body has been read into
            // the parsed object.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// A 204 answer means the monitor is not available: the response is disposed and
        /// _monitorEnabled stays false. Otherwise the open body stream is handed to StreamMonitor,
        /// which calls OnMessageReceived for each message until Disconnect stops it.
        /// </summary>
        private async Task MonitorEvents(CancellationToken cancellationToken)
        {
            // Streaming, no content buffering -> Be aware of the HttpCompletionOption.ResponseHeadersRead
            var result = await SendMonitorHttp($"{ApiBaseUrl}/monitor.cgi?ring=doorbell,motionsensor", cancellationToken);

            this._monitorEnabled = result.StatusCode != HttpStatusCode.NoContent;

            if (this._monitorEnabled)
            {
                this._monitorStream = await result.Content.ReadAsStreamAsync();
                this._monitor.Start(this._monitorStream);
            }
            else
            {
                result.Dispose();
            }
        }

        /// <summary>
        /// Messages have the form "type:value", so "doorbell:H" calls UpdateDoorbell("H"). Other
        /// shapes and unknown types are ignored.
        /// </summary>
        private void OnMessageReceived(string message)
        {
            var values = message.Split(':');

            if (values.Length == 2)
            {
                switch (values[0])
                {
                    case "doorbell":
                        UpdateDoorbell(values[1]);
                        break;
                    case "motionsensor":
                        UpdateMotionSensor(values[1]);
                        break;
                }
            }
        }

        private static async Task<Dictionary<string, string>> Resolve(CancellationToken cancellationToken)
        {
            // A two-second query first, and a four-second one only if nothing answered.
            var response = await ZeroconfResolver.Resolve(DoorbirdMdnsHostName, TimeSpan.FromSeconds(2), cancellationToken);

            if (!response.Any())
            {
                // If not found after x seconds, try another 4
                response = await ZeroconfResolver.Resolve(DoorbirdMdnsHostName, TimeSpan.FromSeconds(4), cancellationToken);
            }

            Dictionary<string, string> discovered = new Dictionary<string, string>();

            // The MAC is upper-cased before the prefix test, and a later matching property
            // overwrites an earlier one. Hosts with no match are dropped, and a repeated IP keeps
            // the last MAC.
            foreach (var host in response)
            {
                string mac = null;

                // if Found tag, accept only records with mac starting 1CCAE3
                if (host.Services.TryGetValue("_axis-video._tcp.local.", out var value))
                {
                    foreach (var p in value.Properties)
                    {
                        if (p.TryGetValue("macaddress", out string v))
                        {
                            v = v.ToUpper();

                            if (v.StartsWith("1CCAE3"))
                            {
                                mac = v;
                            }
                        }
                    }
                }

                if (mac != null)
                {
                    discovered[host.IPAddress] = mac;
                }
            }

            return discovered;
        }

        /// <summary>
        /// Completes once headers arrive, so the body can be read as an endless stream. Non-2xx
        /// codes throw, while 204 passes through for MonitorEvents to test; the caller owns and
        /// disposes the response.
        /// </summary>
        private async Task<HttpResponseMessage> SendMonitorHttp(string url, CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);

            request.Headers.ConnectionClose = true; // per doorbird doc.

            request.Headers.TryAddWithoutValidation("Authorization", this._authorizationHeader);

            var response = await HttpMonitor.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            response.EnsureSuccessStatusCode();

            return response;
        }

        /// <summary>
        /// Same request shape as SendMonitorHttp on the shared client, and the caller disposes the
        /// returned response. Headers-read completion lets GetStream read image bodies as streams.
        /// </summary>
        private async Task<HttpResponseMessage> SendHttp(string url, CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);

            request.Headers.ConnectionClose = true; // per doorbird doc.

            request.Headers.TryAddWithoutValidation("Authorization", this._authorizationHeader);

            var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            response.EnsureSuccessStatusCode();

            return response;
        }

        /// <summary>
        /// A request for the URL cached by CreateMediaItems, which is index 1, takes over that
        /// response instead of fetching again. Other URLs are fetched, their X-Timestamp is stored
        /// under the query's index, and listeners get a Reconfigure event for "*".
        /// </summary>
        private async Task<HttpResponseMessage> SendHttpHistory(string url, CancellationToken cancellationToken)
        {
            await this._historySemaphore.WaitAsync();

            try
            {
                try
                {
                    var pair = this._topHistoryResponse;

                    if (url == pair.Key)
                    {
                        var response = pair.Value;

                        // The cache is cleared without disposal because the response now belongs
                        // to the caller; a second request for the same URL fetches anew.
                        UpdateTopHistoryResponse(null, null, false);

                        response.EnsureSuccessStatusCode();

                        return response;
                    }
                }
                catch { }

                var newResponse = await SendHttp(url, cancellationToken);

                // Unix seconds, the same unit UpdateMediaItems converts with FromUnixTimeSeconds;
                // a missing header or an unparsable number throws.
                long timestamp = long.Parse(newResponse.Headers.GetValues("X-Timestamp").First());

                // For ".../history.cgi?event=motionsensor&index=3" this stores the timestamp in
                // _motionHistory[3]; an unknown event type stores nothing.
                var queryParams = System.Net.HttpUtility.ParseQueryString(System.Net.HttpUtility.GetQueryString(url));

                string eventType = queryParams["event"];
                int index = int.Parse(queryParams["index"]);

                if (eventType == "doorbell")
                {
                    this._doorbellHistory[index] = timestamp;
                }
                else if (eventType == "motionsensor")
                {
                    this._motionHistory[index] = timestamp;
                }

                ServerChanged?.Invoke(this, new ServerChangedEventArgs(ServerAction.Reconfigure, "*"));

                return newResponse;
            }
            finally
            {
                this._historySemaphore.Release();
            }
        }

        /// <summary>
        /// Async void, so SetVariableFromView returns at once. The finally block puts the variable
        /// back to Off even when the wait is cancelled.
        /// </summary>
        private async void TurnRelayVariableOn(DoorbirdVariable variable)
        {
            try
            {
                variable.SetVariable("On");

                await Task.Delay(5000, CurrentCancellationToken);
            }
            catch
            {
            }
            finally
            {
                variable.SetVariable("Off");
            }
        }

        private void UpdateCameraVariables(string attribute, string value)
        {
            foreach (DoorbirdVariable var in this.Variables)
            {
                // Only variables of the "camera:1" device are touched; the camera, motion and
                // button states all live there under different attributes.
                if (var.Id == "camera:1" && var.Attribute == attribute)
                {
                    var.SetVariable(value);
                }
            }
        }

        /// <summary>
        /// An event needs a change to "H" from an earlier non-null value, an even (doorbell)
        /// container and a subscriber. A first "H" after connect is only stored, and a repeated "H"
        /// does nothing.
        /// </summary>
        private void UpdateDoorbell(string value)
        {
            bool raiseEvent = this._doorbell != null && this._doorbell != value && value == "H" &&
                this._currentContainer % 2 == 0 &&
                this.ServerChanged != null;

            if (this._doorbell != value)
            {
                this._doorbell = value;
                UpdateCameraVariables("Button", this._doorbell);
            }

            if (raiseEvent)
            {
                this.DelayedRaiseServerChangedEvent();
            }
        }

        private void UpdateMotionSensor(string value)
        {
            // Mirror of UpdateDoorbell for odd (motion) containers, writing to the Motion
            // attribute.
            bool raiseEvent = this._motionSensor != null && this._motionSensor != value && value == "H" &&
                this._currentContainer % 2 != 0 &&
                this.ServerChanged != null;

            if (this._motionSensor != value)
            {
                this._motionSensor = value;
                UpdateCameraVariables("Motion", this._motionSensor);
            }

            if (raiseEvent)
            {
                this.DelayedRaiseServerChangedEvent();
            }
        }

        /// <summary>
        /// All swaps happen under _historyLock. With destroyCurrent the old response is disposed
        /// first; with it false the old response is only dropped, because SendHttpHistory has
        /// passed it on to a caller.
        /// </summary>
        private void UpdateTopHistoryResponse(string url, HttpResponseMessage response, bool destroyCurrent)
        {
            lock (_historyLock)
            {
                if (destroyCurrent)
                {
                    try
                    {
                        var currentResponse = this._topHistoryResponse.Value;

                        if (currentResponse != null)
                        {
                            currentResponse.Dispose();
                        }
                    }
                    catch { }
                }

                this._topHistoryResponse = new KeyValuePair<string, HttpResponseMessage>(url, response);
            }
        }

        public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public async Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            HttpResponseMessage response;

            // History URLs go through the semaphore and cached path so their timestamps get
            // recorded; all other URLs are plain requests.
            if (url.Contains("history.cgi"))
            {
                response = await this.SendHttpHistory(url, cancellationToken);
            }
            else
            {
                response = await this.SendHttp(url, cancellationToken);
            }

            // Media type and multipart boundary come from the response content type and travel
            // with the body stream into CameraStream.
            response.Content.Headers.TryGetMediaType(out string mediaType, out string boundary);

            return new CameraStream(await response.Content.ReadAsStreamAsync(), boundary, mediaType);
        }

        public StreamProperties GetStreamProperties(string source)
        {
            // -1 for history images and 250 for the live image URL.
            int rate = source.Contains("history.cgi") ? -1 : 250;

            return new StreamProperties
            {
                Codec = StreamDecoder.Mjpeg, // forced
                RefreshRate = rate,
                Url = source
            };
        }

        public Task TakeSnapshot(CancellationToken cancellationToken)
        {
            return Task.FromResult(0); // No capture function
        }

        // Browser

        public event EventHandler SelectionReset;
        public event EventHandler<ServerChangedEventArgs> ServerChanged;

        public bool IsEventBrowser => true;
        public bool ResetContainerOnConnected => false;

        public bool CanGoBack(string containerId)
        {
            return false;
        }

        public bool CanReuseMediaItems()
        {
            return true;
        }

        public async Task<MediaBrowserItemCollection> CreateMediaItems(string containerId, CancellationToken cancellationToken)
        {
            // Parity picks the feed, so container 4 lists doorbell events and container 3 motion
            // events.
            int container = int.Parse(containerId); // 1,3,5.. = motion events / 2,4,6,.. = doorbell events

            bool useDoorbellEvents = container % 2 == 0;

            string eventType = useDoorbellEvents ? "doorbell" : "motionsensor";

            string historyUrl = $"{ApiBaseUrl}/history.cgi?event={eventType}&index=1";

            var response = await SendHttp(historyUrl, cancellationToken);

            // 204 passes SendHttp's success check, so it is tested here.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                throw new Exception("No permission");
            }

            // X-Count gives how many items to list; 3 yields history URLs with index 1 to 3.
            int count = int.Parse(response.Headers.GetValues("X-Count").First());

            if (count == 0)
            {
                throw new Exception("No events");
            }

            // Cached to be reused in next http request for the first item (performance)
            long topTimestamp = long.Parse(response.Headers.GetValues("X-Timestamp").First());

            // The map for this event type is reset so no timestamp from an earlier listing is used
            // to title these items.
            if (useDoorbellEvents)
            {
                this._doorbellHistory.Clear();
                this._doorbellHistory[1] = topTimestamp;
            }
            else
            {
                this._motionHistory.Clear();
                this._motionHistory[1] = topTimestamp;
            }

            // Any earlier cached response is disposed, and this one waits for SendHttpHistory to
            // reuse it when item 1 loads.
            UpdateTopHistoryResponse(historyUrl, response, true);

            // Items will use batch load (first item will reuse loaded response)

            string variableId = Variables
                .OfType<DoorbirdVariable>()
                .Where(x => x.Attribute == "Stream")
                .FirstOrDefault()?.Name;

            var collection = MediaBrowserItemCollection.Create();

            collection.CustomTitle = useDoorbellEvents ? "Doorbell events" : "Motion events";

            for (int i = 1; i <= count; i++)
            {
                // Each item gets its own id, built from the top timestamp plus its index.
                long itemTimestamp = topTimestamp + i;

                collection.Items.Add(
                    new MediaObject
                    {
                        Id = $"{eventType}:{itemTimestamp}",
                        MediaType = MediaType.Image,
                        FontIcon = FontSymbol.Camera,
                        Title = i == 1 ? DateTimeOffset.FromUnixTimeSeconds(topTimestamp).LocalDateTime.ToString(EventDateTimeFormat) : null,
                        ResourceUri = $"{ApiBaseUrl}/history.cgi?event={eventType}&index={i}",
                        IconUri = $"{ApiBaseUrl}/history.cgi?event={eventType}&index={i}",
                        IsSelected = false,
                        SourceVariable = variableId
                    });
            }

            // Set only after the listing succeeds, so a failed call keeps the earlier container
            // for event detection.
            this._currentContainer = container; // Also used for setting ServerAction event for detecting new events

            return collection;
        }

        public Task<IMediaObject> GetMediaObject(string objectId, CancellationToken cancellationToken)
        {
            // Only the id is carried; history items are loaded through their ResourceUri in
            // GetStream.
            return Task.FromResult<IMediaObject>(new MediaObject { Id = objectId });
        }

        /// <summary>
        /// Titles only items that have none and whose index already has a timestamp. For motion
        /// index 2, the title appears once SendHttpHistory has stored _motionHistory[2]; until then
        /// it stays empty.
        /// </summary>
        public void UpdateMediaItems(MediaBrowserItemCollection items)
        {
            // Must be non-blocking!
            foreach (var item in items.Items)
            {
                if (string.IsNullOrEmpty(item.Title))
                {
                    var queryParams = System.Net.HttpUtility.ParseQueryString(System.Net.HttpUtility.GetQueryString(item.ResourceUri));

                    if (queryParams != null &&
                        queryParams.TryGetValue("event", out string eventType) &&
                        queryParams.TryGetValue("index", out string indexString) &&
                        int.TryParse(indexString, out int index))
                    {
                        Dictionary<int, long> eventHistory = null;

                        if (eventType == "doorbell")
                        {
                            eventHistory = this._doorbellHistory;
                        }
                        else if (eventType == "motionsensor")
                        {
                            eventHistory = this._motionHistory;
                        }

                        if (eventHistory != null && eventHistory.TryGetValue(index, out long t))
                        {
                            item.Title = DateTimeOffset.FromUnixTimeSeconds(t).LocalDateTime.ToString(EventDateTimeFormat);
                        }
                    }
                }
            }
        }

        public Task UpdateMediaItemsOnScroll(MediaBrowserItemCollection lite, int startIndex, int itemCount, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public string GetDefaultItemClickCommand(IMediaServer server, string containerId)
        {
            // A click on a history item plays it right away.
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
            return Task.FromResult(0);
        }
    }
}
