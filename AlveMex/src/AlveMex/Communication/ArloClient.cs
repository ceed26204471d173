/*
 * Connects the app to a camera cloud API over HTTPS and over a server-sent-events stream, and
 * turns cameras and base stations into device variables. Connect resets per-session state and logs
 * in when no token is stored. PrepareWorker then fetches the device list, opens the event stream
 * and resets each device, and DoWork re-subscribes the hub devices about every 30 seconds. Device
 * commands go through Notify, which posts a JSON message tagged with a fresh transaction id and
 * waits for the matching reply on the event stream, where _sseClient_MessageReceived completes it.
 * SendRequestAndReadResponse unwraps each REST reply's success/data envelope and logs in again
 * once when the session has expired.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;

namespace AlveMex.Communication
{
    /// <summary>
    /// Device source whose Devices map is keyed by the identifier stored on each ArloVariable; it
    /// is rebuilt in FinishedLoadingAllVariables and then filled with server fields by
    /// UpdateDevices.
    /// </summary>
    internal class ArloClient : BaseDeviceSource
    {
        /// <summary>
        /// Milliseconds DoWork waits at the end of each pass, so hub devices are re-subscribed
        /// about every 30 seconds.
        /// </summary>
        private const int SubscribeRate = 30000;
        /// <summary>
        /// Base for every REST path and for the event-stream subscribe URL; relative paths such as
        /// /hmsweb/users/devices are appended to it.
        /// </summary>
        private const string ApiHost = "https://arlo.netgear.com";

        /// <summary>
        /// Event stream that carries replies to Notify, device state pushes, media upload notices
        /// and logout messages; its handlers are removed in Dispose.
        /// </summary>
        private SseClient _sseClient;
        /// <summary>
        /// Pending Notify calls keyed by transaction id; the dictionary is recreated on each
        /// Connect, so waiters from an earlier session are no longer found.
        /// </summary>
        private Dictionary<string, TaskCompletionSource<JToken>> _notifyQueue;
        /// <summary>
        /// Created by Subscribe and completed either by the first event-stream message containing
        /// "connected" or by a stream error.
        /// </summary>
        private TaskCompletionSource<bool> _sseConnectedTcs;
        /// <summary>
        /// Non-null while RefreshLiveImage runs; SetVariableFromView uses it to refuse a second
        /// snapshot, and a mediaUploadNotification message completes it.
        /// </summary>
        private TaskCompletionSource<string> _snapshotRequest;
        /// <summary>
        /// False until the first DoWork pass of a session finishes; it gates both the one-time
        /// settings requests and the event-stream restart in DoWork.
        /// </summary>
        private bool _hasRunDoWork;
        /// <summary>
        /// True while Validate runs, so a credential failure during validation does not clear the
        /// entered username and password.
        /// </summary>
        private bool _ignoreCredentialReset;

        /// <summary>
        /// Typed view of the base data; it is null if the base data is not a Data.ArloClient.
        /// </summary>
        public Data.ArloClient Data
        {
            get
            {
                return base.Data as Data.ArloClient;
            }
        }

        private string Username
        {
            get { return Data.Username; }
            set { Data.Username = value; }
        }

        private string Password
        {
            get { return Data.Password; }
            set { Data.Password = value; }
        }

        /// <summary>
        /// Session token kept as a setting, so it persists across connections; Login blanks it
        /// first, and SendRequestAndReadResponse sends it as the Authorization header whenever it
        /// is non-empty.
        /// </summary>
        private string Token
        {
            get { return GetSetting("Token"); }
            set { SetSetting("Token", value); }
        }

        /// <summary>
        /// Used both for API calls and for downloading the presigned snapshot image.
        /// </summary>
        internal HttpClient Http { get; private set; }

        private Dictionary<string, ArloDevice> Devices { get; set; }

        /// <summary>
        /// Connection attempts are allowed only when NetworkInformation reports internet access;
        /// Disconnect also checks this before it tries to unsubscribe.
        /// </summary>
        protected override bool CanConnect
        {
            get
            {
                return NetworkInformation.IsInternetAvailable;
            }
        }

        /// <summary>
        /// The event stream is created once here and reused across connections: Subscribe starts it
        /// and Disconnect stops it.
        /// </summary>
        public ArloClient(Data.ArloClient data)
            : base(data, new ArloVariableGenerator())
        {
            Devices = new Dictionary<string, ArloDevice>();
            Http = HttpClientManager.Get();

            _sseClient = new SseClient(false);
            _sseClient.Error += _sseClient_Error;
            _sseClient.MessageReceived += _sseClient_MessageReceived;
        }

        /// <summary>
        /// Two sources merge when they use the same account username; the cast throws if source is
        /// a different source type.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return Username == ((ArloClient)source).Username;
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new ArloVariable(data as Data.ArloVariable);
        }

        /// <summary>
        /// Checks the credentials by logging in. The flag keeps a rejected password from wiping the
        /// entered credentials, and the finally block resets it even when Login throws.
        /// </summary>
        public async override Task Validate(CancellationToken cancellationToken)
        {
            try
            {
                _ignoreCredentialReset = true;
                await Login(cancellationToken);
            }
            finally
            {
                _ignoreCredentialReset = false;
            }
        }

        /// <summary>
        /// Resets the per-session flags and the reply table, and logs in only when no token is
        /// stored; a stale token is handled later by the retry inside SendRequestAndReadResponse.
        /// </summary>
        protected async override Task Connect(CancellationToken cancellationToken)
        {
            _subscribed = false;
            _hasRunDoWork = false;

            _notifyQueue = new Dictionary<string, TaskCompletionSource<JToken>>();

            if (string.IsNullOrEmpty(Token))
            {
                await Login(cancellationToken);
            }
        }

        /// <summary>
        /// Runs after Connect: loads the server device list into the known devices, opens the event
        /// stream, then puts each device into a non-snapshot, non-error state.
        /// </summary>
        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);

            UpdateDevices(await GetDevices(cancellationToken));

            // Any failure to open the stream is treated as needing a new token: Login runs and the
            // subscribe is tried once more, and a second failure propagates.
            try
            {
                await Subscribe(cancellationToken);
            }
            catch
            {
                await Login(cancellationToken);
                await Subscribe(cancellationToken);
            }

            // Initial states
            foreach (var device in Devices.Values)
            {
                device.TakingSnapshot = false;
                device.Error = false;
                device.UpdateVariables();
            }
        }

        public override bool UseOAuthEditorForNewDevices
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Prompt for credentials; the title includes the current username when one is set, and the
        /// submitted values go to SetUsernameAndPassword, which logs in at once.
        /// </summary>
        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new UsernameAndPasswordRequestedEventArgs()
            {
                Title = !string.IsNullOrEmpty(Username) ? "Arlo (" + Username + ")" : "Arlo",
                UsernameCodeHandler = SetUsernameAndPassword
            };
        }

        /// <summary>
        /// Builds the common envelope for device messages. The sender is the user's web client id
        /// (UserId "u1" gives from "u1_web") and the recipient is the device id. Notify and
        /// SendSettingsRequests replace the transId set here with a random id before sending.
        /// </summary>
        private JObject CreateJObjectForNotify(ArloDevice data, string action, string resource, bool publishResponse, JObject properties = null)
        {
            var json = new JObject();

            json.Add("from", string.Format("{0}_web", data.UserId));
            json.Add("to", data.DeviceId);
            json.Add("action", action);
            json.Add("resource", resource);
            json.Add("publishResponse", publishResponse);
            json.Add("transId", string.Format("web!{0}", data.XCloudId));
            if (properties != null)
            {
                json.Add("properties", properties);
            }

            return json;
        }

        /// <summary>
        /// Moves the recording identified by created date, UTC timestamp and device to the library
        /// recycle bin; RefreshLiveImage calls it once the snapshot bytes have been downloaded.
        /// </summary>
        private async Task DeleteRecording(ArloDevice device, string createdDate, long utcCreatedDate, CancellationToken cancellationToken)
        {
            var uri = "/hmsweb/users/library/recycle";
            // Doubled braces are literal braces in string.Format; for example createdDate "X",
            // utcCreatedDate 5 and deviceId "D" give
            // {"data":[{"createdDate":"X","utcCreatedDate":5,"deviceId":"D"}]}.
            var contentString = string.Format("{{\"data\":[{{\"createdDate\":\"{0}\",\"utcCreatedDate\":{1},\"deviceId\":\"{2}\"}}]}}", createdDate, utcCreatedDate, device.DeviceId);

            await SendRequestAndReadResponse(HttpMethod.Post, uri, contentString, cancellationToken);
        }

        /// <summary>
        /// Cancels any pending snapshot wait so RefreshLiveImage stops waiting, then stops the
        /// stream. It asks the server to unsubscribe only if this session subscribed, holds a token
        /// and has internet, and errors from that call are swallowed.
        /// </summary>
        protected async override Task Disconnect(CancellationToken cancellationToken)
        {
            if (_snapshotRequest != null)
            {
                try
                {
                    // SetCanceled throws if the task has already completed, for example when the
                    // upload notice arrived first; that exception is ignored.
                    _snapshotRequest.SetCanceled();
                }
                catch
                {

                }
                _snapshotRequest = null;
            }

            _sseClient.Stop();

            try
            {
                if (_subscribed && !string.IsNullOrEmpty(Token) && CanConnect)
                {
                    // Cleared before the request, so a failing unsubscribe is not attempted again
                    // on the next disconnect.
                    _subscribed = false;
                    await SendRequestAndReadResponse(HttpMethod.Get, "/hmsweb/client/unsubscribe", cancellationToken);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Subscribes one hub device to event pushes and copies the outcome onto it and onto its
        /// child devices, meaning those whose ParentId equals its DeviceId. On an offline error it
        /// marks the hub Error, so DoWork skips it until PrepareWorker clears the flag, and the
        /// exception is rethrown.
        /// </summary>
        private async Task SubscribeDevice(ArloDevice device, CancellationToken cancellationToken)
        {
            try
            {
                await Subscribe(device, cancellationToken);

                UpdateIsOnline(device, true);
                foreach (var key in Devices.Values.Where(x => x.ParentId == device.DeviceId))
                {
                    UpdateIsOnline(key, true);
                }
            }
            catch (ArloException ex)
            {
                // The offline case is recognised by the error code or by either message field;
                // other ArloException errors leave the online state unchanged.
                if (ex.Error == "2059" || ex.Message == "Device is offline." || ex.Reason == "Device is offline.")
                {
                    device.Error = true;
                    UpdateIsOnline(device, false);
                    foreach (var key in Devices.Values.Where(x => x.ParentId == device.DeviceId))
                    {
                        UpdateIsOnline(key, false);
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// One worker pass. It restarts the event stream if it dropped after the first pass,
        /// re-subscribes each hub device not marked Error, and sends the settings requests on the
        /// first pass only. It then waits SubscribeRate; failures for one device are swallowed so
        /// the remaining devices are still processed.
        /// </summary>
        protected async override Task DoWork(CancellationToken cancellationToken)
        {
            // On the first pass the stream was just opened by PrepareWorker, so the restart check
            // also requires _hasRunDoWork.
            if (!_sseClient.IsRunning && _hasRunDoWork)
            {
                await Subscribe(cancellationToken);
            }

            foreach (var device in GetDevicesThatSupportSubscribe())
            {
                if (device.Error)
                {
                    continue;
                }
                try
                {
                    await SubscribeDevice(device, cancellationToken);
                    // Settings requests go out once per session; their replies arrive as event
                    // messages and fill in the mode, siren and camera state.
                    if (!_hasRunDoWork)
                    {
                        await SendSettingsRequests(device, cancellationToken);
                    }
                }
                catch
                {

                }
            }

            _hasRunDoWork = true;

            // Cancellation during the wait throws and ends the pass early.
            await Task.Delay(SubscribeRate, cancellationToken);
        }

        /// <summary>
        /// Regroups the loaded variables into devices by Identifier: variables with the same
        /// identifier share one ArloDevice, and variables with a null identifier are left out. The
        /// earlier device objects are discarded, so server fields are missing until UpdateDevices
        /// runs again.
        /// </summary>
        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            foreach (var device in Devices.Values)
            {
                device.Variables.Clear();
            }
            Devices.Clear();

            foreach (var variable in Variables.Cast<ArloVariable>())
            {
                var id = variable.Identifier;
                if (id == null)
                {
                    continue;
                }
                ArloDevice device = null;
                if (!Devices.TryGetValue(id, out device))
                {
                    device = new ArloDevice(this, id);
                    Devices.Add(id, device);
                }

                if (device != null)
                {
                    device.Variables.Add(variable);
                }
            }
        }

        /// <summary>
        /// Selects hub-level devices: a DeviceId is required, and the device must either have no
        /// parent or be its own parent. A base station whose ParentId equals its DeviceId
        /// qualifies, while a camera whose ParentId names that base station does not.
        /// </summary>
        public IEnumerable<ArloDevice> GetDevicesThatSupportSubscribe()
        {
            return Devices.Values.Where(x => !string.IsNullOrEmpty(x.DeviceId) && (string.IsNullOrEmpty(x.ParentId) || x.DeviceId == x.ParentId));
        }

        /// <summary>
        /// Fixed User-Agent header sent with every API request.
        /// </summary>
        private string GetUserAgent()
        {
            return "Mozilla/5.0 (iPhone; CPU iPhone OS 11_1_2 like Mac OS X) AppleWebKit/604.3.5 (KHTML, like Gecko) Mobile/15B202 NETGEAR/v1 (iOS Vuezone)";
        }

        /// <summary>
        /// Returns the data array of the device list; the cast throws if the data is not an array.
        /// </summary>
        private async Task<JArray> GetDevices(CancellationToken cancellationToken)
        {
            return (JArray)await SendRequestAndReadResponse(HttpMethod.Get, "/hmsweb/users/devices", cancellationToken);
        }

        /// <summary>
        /// Searches the library entries for the current local date and returns the first item from
        /// this device whose reason is "snapshot"; it throws if none is found.
        /// </summary>
        private async Task<JToken> GetLatestSnapshot(ArloDevice device, CancellationToken cancellationToken)
        {
            var json = await GetLibrary(DateTime.Now, cancellationToken);
            foreach (var item in json)
            {
                if ((string)item["deviceId"] != device.DeviceId)
                {
                    continue;
                }
                if ((string)item["reason"] != "snapshot")
                {
                    continue;
                }
                return item;
            }
            throw new Exception("Failed to find snapshot");
        }

        /// <summary>
        /// Library entries for a single day: dateFrom and dateTo both use startDate formatted as
        /// yyyyMMdd. The result is null if the data is not an array.
        /// </summary>
        public async Task<JArray> GetLibrary(DateTime startDate, CancellationToken cancellationToken)
        {
            var uri = "/hmsweb/users/library";
            var contentString = string.Format("{{\"dateFrom\":\"{0}\",\"dateTo\":\"{1}\"}}", startDate.ToString("yyyyMMdd"), startDate.ToString("yyyyMMdd"));
            return await SendRequestAndReadResponse(HttpMethod.Post, uri, contentString, cancellationToken) as JArray;
        }

        public ArloDevice GetArloDevice(string id)
        {
            return Devices.Get(id);
        }

        /// <summary>
        /// Each ArloDevice serves as both a media renderer and a media server; the cast throws
        /// during enumeration if a device does not implement the interface.
        /// </summary>
        internal override IEnumerable<IMediaRenderer> GetMediaRenderers()
        {
            return Devices.Values.Cast<IMediaRenderer>();
        }

        internal override IEnumerable<IMediaServer> GetMediaServers()
        {
            return Devices.Values.Cast<IMediaServer>();
        }

        private Task<JToken> GetCameras(ArloDevice device, CancellationToken cancellationToken)
        {
            var json = CreateJObjectForNotify(device, "get", "cameras", false);
            return Notify(device, json, cancellationToken);
        }

        private Task<JToken> GetModes(ArloDevice device, CancellationToken cancellationToken)
        {
            var json = CreateJObjectForNotify(device, "get", "modes", false);
            return Notify(device, json, cancellationToken);
        }

        /// <summary>
        /// Detaches the handlers before disposing the stream so later events no longer reach this
        /// object; nulling the field makes a second Dispose skip the stream.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (_sseClient != null)
            {
                _sseClient.Error -= _sseClient_Error;
                _sseClient.MessageReceived -= _sseClient_MessageReceived;
                _sseClient.Dispose();
                _sseClient = null;
            }
        }

        /// <summary>
        /// Default overload, which allows one resend after a timeout.
        /// </summary>
        private Task<JToken> Notify(ArloDevice data, JObject json, CancellationToken cancellationToken)
        {
            return Notify(data, json, true, cancellationToken);
        }

        /// <summary>
        /// Sends a device command and returns the properties of the matching reply from the event
        /// stream; the HTTP response itself only confirms delivery. If no reply arrives within 5
        /// seconds the command is resent once, and a second timeout throws TimeoutException.
        /// </summary>
        private async Task<JToken> Notify(ArloDevice data, JObject json, bool tryAgainOnTimeout, CancellationToken cancellationToken)
        {
            var uri = string.Format("/hmsweb/users/devices/notify/{0}", data.DeviceId);

            var tcs = new TaskCompletionSource<JToken>();
            var transId = Guid.NewGuid().ToString("N");
            // Registered before the request is sent, because the reply can arrive on the stream
            // before SendRequestAndReadResponse returns.
            _notifyQueue.Add(transId, tcs);

            json["transId"] = transId;

            await SendRequestAndReadResponse(HttpMethod.Post, uri, json.ToString(), data, cancellationToken);

            try
            {
                return await tcs.Task.TimeoutAfter(5000, cancellationToken);
            }
            catch (TimeoutException)
            {
                if (tryAgainOnTimeout)
                {
                    // The resend reuses the same json; the recursive call overwrites its transId
                    // with a new id, and passing false prevents any further resend.
                    return await Notify(data, json, false, cancellationToken);
                }
                throw;
            }
        }

        /// <summary>
        /// Forwards the connected notification to every device after the base handling.
        /// </summary>
        protected override void OnConnected(EventArgs e)
        {
            base.OnConnected(e);

            foreach (var device in Devices.Values)
            {
                device.OnConnected(e);
            }
        }

        /// <summary>
        /// Takes a still image. It marks the device as snapshotting, starts a stream and requests a
        /// snapshot, then waits up to 18 seconds for the upload notice. It then finds the snapshot
        /// in the library, downloads its bytes, deletes the recording and stops the stream. Errors
        /// other than cancellation are shown as a toast, and afterwards the device returns to the
        /// live state and _snapshotRequest is cleared.
        /// </summary>
        internal async Task RefreshLiveImage(ArloDevice device, CancellationToken cancellationToken)
        {
            // Set before anything else, so SetVariableFromView rejects a second request and the
            // event handler can complete this wait.
            _snapshotRequest = new TaskCompletionSource<string>();

            device.TakingSnapshot = true;
            device.GoToTakeSnapshotState();
            device.UpdateVariables();

            try
            {
                await StartStream(device, cancellationToken);
                await TakeSnapshot(device, cancellationToken);
                // The wait only signals that an upload happened; the image URL is then read from
                // the library entry found next.
                await _snapshotRequest.Task.TimeoutAfter(18000, cancellationToken);

                var token = await GetLatestSnapshot(device, cancellationToken);
                var utcCreatedDate = (long)token["utcCreatedDate"];
                var createdDate = (string)token["createdDate"];
                var presignedContentUrl = (string)token["presignedContentUrl"];

                // utcCreatedDate is treated as milliseconds: dividing by 1000 gives Unix seconds
                // (1500 becomes 1.5), which is converted to local time and formatted with the long
                // time pattern "T".
                device.LiveImageTime = UnixTimeConverter.ConvertToLocalTime(utcCreatedDate / 1000d).ToString("T");

                using (var request = new HttpRequestMessage(HttpMethod.Get, presignedContentUrl))
                using (var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    device.LiveImageBytes = await response.Content.ReadAsByteArrayAsync();
                }

                // The snapshot recording is removed from the library once its bytes are held
                // locally.
                await DeleteRecording(device, createdDate, utcCreatedDate, cancellationToken);
                await StopStream(device, cancellationToken);
            }
            catch (TaskCanceledException)
            {

            }
            catch (Exception ex)
            {
                deviceService.DisplayToast(ex.Message);
            }

            // Reached after success, cancellation or a reported error, so the device leaves the
            // snapshot state.
            device.TakingSnapshot = false;
            device.GoToLiveState();
            device.UpdateVariables();
            _snapshotRequest = null;
        }

        /// <summary>
        /// Authorization is needed when either credential is empty, regardless of the token; a
        /// credential failure outside Validate blanks both values, which brings the prompt back.
        /// </summary>
        public override bool RequiresAuthorization()
        {
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// These overloads fill in no body, no device header and one re-login retry as needed.
        /// </summary>
        internal Task<JToken> SendRequestAndReadResponse(HttpMethod method, string uri, CancellationToken cancellationToken)
        {
            return SendRequestAndReadResponse(method, uri, null, null, true, cancellationToken);
        }

        internal Task<JToken> SendRequestAndReadResponse(HttpMethod method, string uri, string contentString, CancellationToken cancellationToken)
        {
            return SendRequestAndReadResponse(method, uri, contentString, null, true, cancellationToken);
        }

        internal Task<JToken> SendRequestAndReadResponse(HttpMethod method, string uri, string contentString, ArloDevice device, CancellationToken cancellationToken)
        {
            return SendRequestAndReadResponse(method, uri, contentString, device, true, cancellationToken);
        }

        /// <summary>
        /// Sends a request to ApiHost + uri and returns the data member when success is true.
        /// Otherwise a data object carrying error details raises ArloException, after two special
        /// cases: a credential failure clears the stored username and password unless Validate is
        /// running, and an expired session triggers Login and one repeat with retries disabled. A
        /// reply without a data object throws an HTTP error carrying the status code.
        /// </summary>
        internal async Task<JToken> SendRequestAndReadResponse(HttpMethod method, string uri, string contentString, ArloDevice device, bool tryAgainOnAuthenticationError, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(method, ApiHost + uri))
            {
                request.Headers.Add("User-Agent", GetUserAgent());

                if (!string.IsNullOrEmpty(Token))
                {
                    // The token is sent as the header value as-is, without a scheme prefix.
                    request.Headers.Add("Authorization", Token);
                }
                if (device != null)
                {
                    // Device-scoped calls also carry the device's XCloudId header.
                    request.Headers.Add("xcloudId", device.XCloudId);
                }

                if (contentString != null)
                {
                    request.Content = new StringContent(contentString, Encoding.UTF8, "application/json");
                }

                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var json = JObject.Parse(content);

                    // A missing success field counts as failure, the same as false.
                    var success = (bool?)json["success"];
                    var data = json["data"];

                    if (success != null && success.Value)
                    {
                        return data;
                    }

                    var dataJson = data as JObject;
                    if (dataJson != null)
                    {
                        var message = (string)data["message"];
                        var error = (string)dataJson["error"];
                        var reason = (string)dataJson["reason"];

                        // A credential failure is recognised by the error code or by either of two
                        // message texts; this branch does not log in again, and the exception
                        // below is thrown.
                        if (error == "2103" ||
                            message == "The username or password is incorrect." ||
                            reason == "The username or password is incorrect")
                        {
                            if (!_ignoreCredentialReset)
                            {
                                Username = string.Empty;
                                Password = string.Empty;
                            }
                        }
                        else if (tryAgainOnAuthenticationError)
                        {
                            // An expired session is recognised by either error code or by either
                            // message text; after one Login the request is repeated with false, so
                            // a second expiry throws instead of looping.
                            if (error == "2100" ||
                                error == "2015" ||
                                message == "Your session has expired. Please log in." ||
                                reason == "session expired")
                            {
                                await Login(cancellationToken);
                                return await SendRequestAndReadResponse(method, uri, contentString, device, false, cancellationToken);
                            }
                        }

                        // Reached for credential failures, for other errors, and for any error
                        // when retries are off; all three fields go into the exception so callers
                        // such as SubscribeDevice can match on them.
                        throw new ArloException(message, error, reason);
                    }

                    throw new Exception(string.Format("HTTP Error {0}", response.StatusCode));
                }
            }
        }

        /// <summary>
        /// The token is blanked first so the login request carries no Authorization header, and
        /// retries are off so a login failure throws instead of calling Login again. Null
        /// credentials are sent as empty strings, and the new token is persisted by saving the
        /// device settings.
        /// </summary>
        private async Task Login(CancellationToken cancellationToken)
        {
            Token = string.Empty;

            var credentials = new JObject();
            credentials.Add("email", Username ?? string.Empty);
            credentials.Add("password", Password ?? string.Empty);
            var contentString = credentials.ToString();
            var json = await SendRequestAndReadResponse(HttpMethod.Post, "/hmsweb/login/v2", contentString, null, false, cancellationToken);

            Token = (string)json["token"];

            Settings.DeviceSettings.Save();
        }

        /// <summary>
        /// Asks the hub for camera and mode state, plus siren state for base stations, in one
        /// batched post, then re-subscribes the device. Each entry gets its own random transId that
        /// is not registered in _notifyQueue, so the event handler treats the replies only as state
        /// updates.
        /// </summary>
        private async Task SendSettingsRequests(ArloDevice device, CancellationToken cancellationToken)
        {
            var uri = string.Format("/hmsweb/users/devices/notify/{0}", device.DeviceId);
            var array = new JArray();

            array.Add(CreateJObjectForNotify(device, "get", "cameras", false));
            array.Add(CreateJObjectForNotify(device, "get", "modes", false));
            if (device.DeviceType == "basestation")
            {
                array.Add(CreateJObjectForNotify(device, "get", "siren", false));
            }
            foreach (var item in array)
            {
                item["transId"] = Guid.NewGuid().ToString("N");
            }

            await SendRequestAndReadResponse(HttpMethod.Post, uri, array.ToString(), device, cancellationToken);

            await Subscribe(device, cancellationToken);
        }

        /// <summary>
        /// Sets the hub's active mode to the given value and returns the reply's properties.
        /// </summary>
        private Task<JToken> SetMode(ArloDevice camera, string mode, CancellationToken cancellationToken)
        {
            var properties = new JObject();
            properties.Add("active", mode);

            var json = CreateJObjectForNotify(camera, "set", "modes", true, properties);
            return Notify(camera, json, cancellationToken);
        }

        /// <summary>
        /// Starts or stops the siren with the given state; duration, volume and pattern are the
        /// same on every call.
        /// </summary>
        private Task<JToken> SetSirenState(ArloDevice camera, string sirenState, CancellationToken cancellationToken)
        {
            var properties = new JObject();
            properties.Add("sirenState", sirenState);
            properties.Add("duration", 300);
            properties.Add("volume", 8);
            properties.Add("pattern", "alarm");

            var json = CreateJObjectForNotify(camera, "set", "siren", true, properties);
            return Notify(camera, json, cancellationToken);
        }

        /// <summary>
        /// Privacy active means the camera is not streaming, which is why SetVariableFromView
        /// passes the inverse of is_streaming.
        /// </summary>
        private Task<JToken> SetPrivacyActive(ArloDevice camera, bool privacyActive, CancellationToken cancellationToken)
        {
            var properties = new JObject();
            properties.Add("privacyActive", privacyActive);

            var json = CreateJObjectForNotify(camera, "set", string.Format("cameras/{0}", camera.DeviceId), true, properties);
            return Notify(camera, json, cancellationToken);
        }

        /// <summary>
        /// Called from the credential prompt. The values are stored before logging in because Login
        /// reads them, and a failed login clears them only through the credential-failure branch.
        /// </summary>
        private async Task SetUsernameAndPassword(string username, string password, CancellationToken cancellationToken)
        {
            Username = username;
            Password = password;

            await Login(cancellationToken);
        }

        /// <summary>
        /// Applies a value written from the view. It finds the device for the variable's identifier
        /// and its hub (the parent, or the device itself when it has no parent), re-subscribes a
        /// hub marked Error, then dispatches on the attribute. Unknown identifiers are ignored,
        /// while a missing hub, an unsupported value or an unsupported attribute throws.
        /// </summary>
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var currentVar = (ArloVariable)variable;
            var id = currentVar.Identifier;

            if (Devices.ContainsKey(id))
            {
                var device = Devices[id];
                var parentId = !string.IsNullOrEmpty(device.ParentId) ? device.ParentId : device.DeviceId;

                if (!Devices.ContainsKey(parentId))
                {
                    throw new Exception("Base station not found");
                }

                var baseStation = Devices[parentId];
                if (baseStation.Error)
                {
                    await SubscribeDevice(baseStation, cancellationToken);
                }

                switch (currentVar.Attribute)
                {
                    case ArloAttribute.snapshot_request:
                        {
                            if (value == "true")
                            {
                                // Only one snapshot may run at a time, because _snapshotRequest is
                                // a single field shared with the event handler.
                                if (_snapshotRequest != null)
                                {
                                    throw new Exception("Please wait while we finish your previous request");
                                }
                                // RefreshLiveImage reports its own errors by toast, so the setter
                                // returns without waiting for the snapshot.
                                RefreshLiveImage(device, cancellationToken).Forget();
                            }
                            break;
                        }
                    case ArloAttribute.snapshot_type:
                        {
                            // Only "live" is accepted: the device goes live if its state allows,
                            // and otherwise it is reset.
                            if (value == "live")
                            {
                                if (device.CanGoToLiveState())
                                {
                                    device.GoToLiveState();
                                }
                                else
                                {
                                    device.GoToResetState();
                                }
                                device.UpdateVariables();
                            }
                            else
                            {
                                throw new InvalidOperationException();
                            }
                            break;
                        }
                    case ArloAttribute.mode:
                        await SetMode(device, value, cancellationToken);
                        break;
                    case ArloAttribute.siren_state:
                        await SetSirenState(device, value, cancellationToken);
                        break;
                    // is_streaming is the inverse of privacy: "true" turns privacy off and "false"
                    // turns it on, and any other text throws.
                    case ArloAttribute.is_streaming:
                        if (value == "true")
                        {
                            await SetPrivacyActive(device, false, cancellationToken);
                        }
                        else if (value == "false")
                        {
                            await SetPrivacyActive(device, true, cancellationToken);
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Starts a user stream through a direct POST to startStream rather than through Notify, so
        /// no event-stream reply is awaited.
        /// </summary>
        private async Task StartStream(ArloDevice data, CancellationToken cancellationToken)
        {
            var properties = new JObject();
            properties.Add("activityState", "startUserStream");
            properties.Add("cameraId", data.DeviceId);

            var json = CreateJObjectForNotify(data, "set", string.Format("cameras/{0}", data.DeviceId), true, properties);

            var uri = "/hmsweb/users/devices/startStream";
            var result = await SendRequestAndReadResponse(HttpMethod.Post, uri, json.ToString(), data, cancellationToken);

            var url = (string)result["url"];
        }

        /// <summary>
        /// Returns the camera to idle through Notify, so it waits for the event-stream reply and
        /// may resend once on timeout.
        /// </summary>
        private async Task StopStream(ArloDevice data, CancellationToken cancellationToken)
        {
            var properties = new JObject();
            properties.Add("activityState", "idle");
            properties.Add("cameraId", data.DeviceId);

            var json = CreateJObjectForNotify(data, "set", string.Format("cameras/{0}", data.DeviceId), true, properties);

            await Notify(data, json, cancellationToken);
        }

        /// <summary>
        /// True after the event stream has connected in this session; Connect clears it, and
        /// Disconnect reads it to decide whether to unsubscribe.
        /// </summary>
        private bool _subscribed;
        /// <summary>
        /// Opens the event stream with the token in the query string and waits until the stream
        /// reports "connected". A stream error before that makes the await throw, which
        /// PrepareWorker handles by logging in again.
        /// </summary>
        private async Task Subscribe(CancellationToken cancellationToken)
        {
            _sseConnectedTcs = new TaskCompletionSource<bool>();

            await _sseClient.Start(ApiHost + string.Format("/hmsweb/client/subscribe?token={0}", Token), cancellationToken);

            await _sseConnectedTcs.Task;
            _sseConnectedTcs = null;

            _subscribed = true;
        }

        // Subscribe to notifications from specific device
        private Task<JToken> Subscribe(ArloDevice camera, CancellationToken cancellationToken)
        {
            // Registers this web client for pushes from the device; for example UserId "u1" gives
            // resource subscriptions/u1_web with devices [DeviceId]. It is sent through Notify, so
            // it waits for the reply.
            var properties = new JObject();

            properties.Add("devices", JArray.FromObject(new string[] { camera.DeviceId }));

            var json = CreateJObjectForNotify(camera, "set", string.Format("subscriptions/{0}_web", camera.UserId), false, properties);

            return Notify(camera, json, cancellationToken);
        }

        /// <summary>
        /// Requests a snapshot from the camera, whose image later arrives as a
        /// mediaUploadNotification on the event stream; America/Chicago is used when the device
        /// reports no time zone.
        /// </summary>
        private async Task TakeSnapshot(ArloDevice device, CancellationToken cancellationToken)
        {
            string olsonTimeZone = !string.IsNullOrEmpty(device.OlsonTimeZone) ? device.OlsonTimeZone : "America/Chicago";

            var json = new JObject();
            json.Add("parentId", device.ParentId);
            json.Add("deviceId", device.DeviceId);
            json.Add("olsonTimeZone", olsonTimeZone);

            var uri = "/hmsweb/users/devices/takeSnapshot";

            await SendRequestAndReadResponse(HttpMethod.Post, uri, json.ToString(), device, cancellationToken);
        }

        /// <summary>
        /// Copies server fields onto devices already known from the loaded variables. Sirens,
        /// unprovisioned entries and ids with no matching device are skipped, so this method does
        /// not add devices.
        /// </summary>
        private void UpdateDevices(JArray jsonArray)
        {
            foreach (var json in jsonArray)
            {
                var deviceId = (string)json["deviceId"];
                var deviceType = (string)json["deviceType"];
                var state = (string)json["state"];

                if (deviceType == "siren")
                {
                    continue;
                }
                if (state != "provisioned")
                {
                    continue;
                }

                ArloDevice device;
                if (Devices.TryGetValue(deviceId, out device))
                {
                    var isOnline = (bool?)json["connectivity"]?["connected"];

                    device.DeviceType = deviceType;
                    device.UserId = (string)json["userId"];
                    device.ParentId = (string)json["parentId"];
                    device.DeviceName = (string)json["deviceName"];
                    device.XCloudId = (string)json["xCloudId"];
                    device.OlsonTimeZone = (string)json["properties"]?["olsonTimeZone"];
                    device.LastImageUrl = (string)json["presignedLastImageUrl"];
                }
            }
        }

        /// <summary>
        /// Returns early on unchanged values, so the state refresh and variable update run only on
        /// a real transition.
        /// </summary>
        private void UpdateIsOnline(ArloDevice device, bool isOnline)
        {
            if (device.IsOnline == isOnline)
            {
                return;
            }

            device.IsOnline = isOnline;
            device.RefreshCurrentState();
            device.UpdateVariables();
        }

        /// <summary>
        /// Only a pending subscribe wait is affected; errors that arrive when no wait has been
        /// created are not handled here.
        /// </summary>
        private void _sseClient_Error(object sender, Exception e)
        {
            if (_sseConnectedTcs != null)
            {
                _sseConnectedTcs.SetException(e);
            }
        }

        /// <summary>
        /// Applies whichever camera fields are present, and absent or null fields keep their
        /// previous values. Streaming is the inverse of privacyActive, and only a change to it
        /// triggers RefreshCurrentState.
        /// </summary>
        private void UpdateCameraFromJson(ArloDevice camera, JToken cameraJson)
        {
            {
                var privacyActive = (bool?)cameraJson["privacyActive"];
                if (privacyActive != null)
                {
                    var isStreaming = !privacyActive.Value;
                    if (camera.IsStreaming != isStreaming)
                    {
                        camera.IsStreaming = isStreaming;
                        camera.RefreshCurrentState();
                    }
                }
            }
            {
                var batteryLevel = (int?)cameraJson["batteryLevel"];
                if (batteryLevel != null)
                {
                    camera.BatteryLevel = batteryLevel.Value;
                }
            }
            {
                var motionDetected = (bool?)cameraJson["motionDetected"];
                if (motionDetected != null)
                {
                    camera.MotionDetected = motionDetected.Value;
                }
            }
            {
                var audioDetected = (bool?)cameraJson["audioDetected"];
                if (audioDetected != null)
                {
                    camera.AudioDetected = audioDetected.Value;
                }
            }
            camera.UpdateVariables();
        }

        /// <summary>
        /// Handles each event-stream message. A "connected" message during a subscribe wait
        /// releases Subscribe and stops there. Otherwise the message may update device state,
        /// trigger a logout, complete the snapshot wait and complete a pending Notify; these checks
        /// are independent, so one message can do several.
        /// </summary>
        private void _sseClient_MessageReceived(object sender, SseMessageEventArgs e)
        {
            // Any text containing "connected" matches while Subscribe waits, so this check comes
            // before JSON parsing.
            if (_sseConnectedTcs != null && e.Data != null && e.Data.Contains("connected"))
            {
                _sseConnectedTcs.SetResult(true);
                return;
            }

            var json = e.Data.ToJContainer();

            var resource = (string)json["resource"];
            var action = (string)json["action"];
            var from = (string)json["from"];
            var to = (string)json["to"];
            var transId = (string)json["transId"];
            var properties = json["properties"];
            var error = json["error"];

            // State updates apply only to messages that carry properties, have no error and come
            // from a known device id; the resource prefix selects the field.
            if (properties != null && error == null)
            {
                if (from != null && resource != null && Devices.ContainsKey(from))
                {
                    var device = Devices[from];

                    if (resource.StartsWith("modes"))
                    {
                        var active = (string)properties["active"];
                        if (active != null)
                        {
                            device.Mode = active;
                        }
                    }
                    else if (resource.StartsWith("siren"))
                    {
                        var sirenState = (string)properties["sirenState"];
                        if (sirenState != null)
                        {
                            device.SirenState = sirenState;
                        }
                    }
                    else if (resource.StartsWith("cameras/"))
                    {
                        UpdateCameraFromJson(device, properties);
                    }
                    else if (resource.StartsWith("cameras"))
                    {
                        if (properties is JArray)
                        {
                            foreach (var camera in (IEnumerable<JToken>)properties)
                            {
                                var serialNumber = (string)camera["serialNumber"];
                                // Serial numbers are used as device ids here, and unknown ones are
                                // skipped.
                                if (Devices.ContainsKey(serialNumber))
                                {
                                    var cameraData = Devices[serialNumber];
                                    UpdateCameraFromJson(cameraData, camera);
                                }
                            }
                        }
                    }
                    device.UpdateVariables();
                }
            }

            // A server-side logout stops the source and starts a disconnect without awaiting it,
            // then shows the reason if one is given.
            if (action == "logout")
            {
                Stop();
                Disconnect(CurrentCancellationToken).Forget();
                var reason = (string)json["reason"];
                if (reason != null)
                {
                    deviceService.DisplayToast(reason);
                }
            }

            // An upload notice completes the snapshot wait only while RefreshLiveImage is waiting,
            // and TrySetResult ignores repeated notices.
            if (resource != null && resource.StartsWith("mediaUploadNotification"))
            {
                var presignedContentUrl = (string)json["presignedContentUrl"];
                if (presignedContentUrl != null && _snapshotRequest != null)
                {
                    _snapshotRequest.TrySetResult(presignedContentUrl);
                }
            }

            // Replies to Notify are matched by transaction id. An error object fails the waiter
            // with its message, or with its code when there is no message; otherwise the waiter
            // receives the properties, which may be null.
            if (transId != null && _notifyQueue.ContainsKey(transId))
            {
                var tcs = _notifyQueue[transId];

                if (error != null)
                {
                    var errorCode = (string)error["code"];
                    var errorMessage = (string)error["message"];

                    if (errorMessage != null)
                    {
                        tcs.SetException(new Exception(errorMessage));
                    }
                    else
                    {
                        tcs.SetException(new Exception(string.Format("Arlo error {0}", errorCode)));
                    }
                }
                else
                {
                    tcs.SetResult(properties);
                }
            }
        }

        /// <summary>
        /// Builds device definitions from the live device list. Sirens and unprovisioned entries
        /// are skipped, base stations become alarm devices, and other devices become camera devices
        /// with video, event, switch, battery, motion and sound features, but only when they report
        /// a last-image URL.
        /// </summary>
        internal async override Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<Data.Device>();

            var devices = await GetDevices(cancellationToken);
            foreach (var device in devices)
            {
                var deviceType = (string)device["deviceType"];
                var state = (string)device["state"];
                if (deviceType == "siren")
                {
                    continue;
                }
                if (state != "provisioned")
                {
                    continue;
                }
                string deviceId = (string)device["deviceId"];
                var deviceName = (string)device["deviceName"];
                if (deviceType == "basestation")
                {
                    list.Add(new AutoGen.Objects.DeviceBuilder(deviceId) { Name = deviceName, IsAlarm = true }.Build());
                }
                else
                {
                    var lastImageUrl = (string)device["presignedLastImageUrl"];
                    if (!string.IsNullOrEmpty(lastImageUrl))
                    {
                        list.Add(new AutoGen.Objects.DeviceBuilder(deviceId)
                        {
                            Name = deviceName,
                            IsVideoStream = true,
                            IsEvents = true,
                            IsSwitch = true,
                            TODO_IsHomeMode = true,
                            IsBattery = true,
                            IsMotionSensor = true,
                            IsSoundSensor = true
                        }.Build());
                    }
                }
                
            }

            return list;
        }
    }
}
