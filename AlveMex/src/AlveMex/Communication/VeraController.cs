/*
 * Connects to a home-automation controller over HTTP, polls its state, and turns view changes into
 * action requests. Connect chooses between a local http address and a cloud server that
 * SyncWithDiscoveryService copies into settings; either path ends by setting BaseUrl, which every
 * later request starts from. FinishedLoadingAllVariables must run first to group the loaded
 * variables into the _devices map, because DoWork hands each polled device JSON only to devices
 * already in that map. SetVariableFromView sends actions and moves ActionTimestamp, which holds
 * back and discards polls for a short window. All traffic goes through SendRequest, which adds
 * credentials according to the access mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Net;
using System.Net.Http;
using System.Diagnostics;
using System.Runtime.ExceptionServices;

using Xamarin.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.AutoGen.Objects;
using AlveMex.AutoGen;
using AlveMex.Net.Http;

namespace AlveMex.Communication
{
    /// <summary>
    /// Wraps the stored controller record; _devices and BaseUrl are the two pieces of state that
    /// connecting, polling and actions all depend on.
    /// </summary>
    class VeraController : BaseDeviceSource
    {
        /// <summary>
        /// Time the mode value was last applied. It starts at DateTime.MinValue, so the first poll
        /// that lacks a mode fetches it with a separate request.
        /// </summary>
        private DateTime _modeTimestamp;
        /// <summary>
        /// Keyed by the DeviceID string of the variables and rebuilt in
        /// FinishedLoadingAllVariables; key "-1" holds the controller's own variables such as mode.
        /// </summary>
        private readonly Dictionary<string, VeraDevice> _devices;
        /// <summary>
        /// True only while Validate runs, so an authorization failure there keeps the username and
        /// password just entered; it is reset in a finally block.
        /// </summary>
        private bool _ignoreCredentialReset;

        public string SerialNumber => Data.SerialNumber;
        public string UserName => Data.UserName;
        public string Password => Data.Password;
        public VeraVersion Version => Data.Version;
                        
        /// <summary>
        /// Taken from HttpClientManager.Get in the constructor; SendRequest sends every request
        /// through it.
        /// </summary>
        internal HttpClient Client { get; }

        /// <summary>
        /// Set by ConnectLocally, ConnectRemotelyToUI5 or ConnectRemotelyToUI7; every request URL
        /// is BaseUrl followed by a data_request path.
        /// </summary>
        public string BaseUrl { get; private set; }
        /// <summary>
        /// 1 asks for a full sdata snapshot. Connect resets it to 1, and each poll replaces it with
        /// the server's dataversion so later polls are incremental.
        /// </summary>
        private int DataVersion { get; set; }
        /// <summary>
        /// Server loadtime from the last poll, sent back on incremental requests together with
        /// DataVersion.
        /// </summary>
        private int LoadTime { get; set; }
        /// <summary>
        /// Time of the last device action. DoWork waits until two seconds after it before polling
        /// and drops responses that arrive within two seconds; thermostat actions set it five
        /// seconds ahead, so the hold lasts about seven seconds.
        /// </summary>
        private DateTime ActionTimestamp { get; set; }
        /// <summary>
        /// Only ConnectLocally builds an http URL; both remote paths build https URLs, so this
        /// tells which path won.
        /// </summary>
        public bool UsingLocalConnection => BaseUrl != null && BaseUrl.StartsWith("http://");
        private bool LocalConnectOnly => !Data.EnableCloudAccess;

        /// <summary>
        /// Hides the base Data with the typed record; the as-cast yields null if the base data is
        /// some other type.
        /// </summary>
        public new AlveMex.Data.VeraController Data => base.Data as AlveMex.Data.VeraController;

        /// <summary>
        /// Backed by Data.Host, so addresses learned from discovery or from the UI7 InternalIP
        /// reply are kept in the stored record.
        /// </summary>
        internal string IPAddress
        {
            get { return Data.Host; }
            set { Data.Host = value; }
        }

        /// <summary>
        /// Stored under a named setting; filled by SyncWithDiscoveryService and cleared on an
        /// authorization failure, which makes the next Connect run discovery again.
        /// </summary>
        internal string DeviceServer
        {
            get { return GetSetting("DeviceServer"); }
            set { SetSetting("DeviceServer", value); }
        }

        /// <summary>
        /// Stored and cleared together with DeviceServer in SyncWithDiscoveryService.
        /// </summary>
        internal string EventServer
        {
            get { return GetSetting("EventServer"); }
            set { SetSetting("EventServer", value); }
        }

        internal string PKAccount
        {
            get { return GetSetting("PKAccount"); }
            set { SetSetting("PKAccount", value); }
        }

        /// <summary>
        /// With MMSAuthSig, sent as request headers in cloud mode for VeraVersion.UI7.
        /// </summary>
        internal string MMSAuth
        {
            get { return GetSetting("MMSAuth"); }
            set { SetSetting("MMSAuth", value); }
        }

        internal string MMSAuthSig
        {
            get { return GetSetting("MMSAuthSig"); }
            set { SetSetting("MMSAuthSig", value); }
        }

        /// <summary>
        /// Only general network availability is checked here; whether the controller itself answers
        /// is found out in Connect.
        /// </summary>
        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;
        protected override bool OverwriteAttributesOnSync => false;

        public string TemperatureFormat { get; private set; }

        /// <summary>
        /// Normalizes how the host is stored. A non-empty HostName means local-only access: cloud
        /// access is disabled, the name moves into Host and HostName is cleared, so this runs only
        /// once. With neither set, cloud access is enabled and Host is seeded from the "IPAddress"
        /// setting.
        /// </summary>
        public VeraController(AlveMex.Data.VeraController data) : base(data, new VeraControllerVariableGenerator())
        {
            _devices = new Dictionary<string, VeraDevice>();

            Client = HttpClientManager.Get();

            if (!string.IsNullOrEmpty(Data.HostName))
            {
                Data.EnableCloudAccess = false;
                Data.Host = Data.HostName;
                Data.HostName = null;
            }
            else if (string.IsNullOrEmpty(Data.Host))
            {
                Data.EnableCloudAccess = true;
                Data.Host = GetSetting("IPAddress");
            }
        }

        /// <summary>
        /// Matches sources by serial number; the cast throws InvalidCastException when the other
        /// source is not a VeraController.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return this.SerialNumber == ((VeraController)source).SerialNumber;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new VeraControllerVariable(data as AlveMex.Data.VeraControllerVariable);
        }

        /// <summary>
        /// Returns null both for an unknown id and for a device that is not a VeraCamera.
        /// </summary>
        public VeraCamera GetCamera(string cameraId)
        {
            VeraDevice device;
            _devices.TryGetValue(cameraId, out device);
            return device as VeraCamera;
        }

        /// <summary>
        /// In cloud mode, checks that credentials are present, then forces a discovery refresh and
        /// a remote connection to prove them; any failure surfaces as the thrown exception.
        /// Local-only mode defers to the base validation.
        /// </summary>
        public override async Task Validate(CancellationToken cancellationToken)
        {
            if (!LocalConnectOnly)
            {
                if (string.IsNullOrEmpty(UserName))
                {
                    throw new Exception("Username cannot be empty");
                }

                if (string.IsNullOrEmpty(Password))
                {
                    throw new Exception("Password cannot be empty");
                }

                try
                {
                    _ignoreCredentialReset = true;
                    await SyncWithDiscoveryService(true, cancellationToken);
                    await ConnectRemotely(DeviceServer, cancellationToken);
                }
                finally
                {
                    _ignoreCredentialReset = false;
                }                
            }
            else
            {
                await base.Validate(cancellationToken);
            }
        }

        /// <summary>
        /// Only cloud mode needs credentials; local-only mode never asks, even though
        /// SetDefaultHttpRequestHeaders sends them as Basic auth when present.
        /// </summary>
        public override bool RequiresAuthorization()
        {
            if (!LocalConnectOnly)
            {
                if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the source name as the prompt title, or "Vera" when the name is empty.
        /// </summary>
        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new UsernameAndPasswordRequestedEventArgs
            {
                Title = !string.IsNullOrEmpty(Name) ? Name : "Vera",
                UsernameCodeHandler = SetUsernameAndPassword
            };
        }

        /// <summary>
        /// Runs the same forced discovery and remote connection as Validate, but without
        /// _ignoreCredentialReset, so an authorization failure here clears the credentials just
        /// stored.
        /// </summary>
        private async Task SetUsernameAndPassword(string username, string password, CancellationToken cancellationToken)
        {
            Data.UserName = username;
            Data.Password = password;

            await SyncWithDiscoveryService(true, cancellationToken);
            await ConnectRemotely(DeviceServer, cancellationToken);
        }

        /// <summary>
        /// Finds this controller in the discovery service's list, refreshing the list when the
        /// serial is missing or forceUpdate is true, then copies its address, servers and identity
        /// into settings. With no refresh needed, the cached entry is used directly.
        /// </summary>
        private async Task SyncWithDiscoveryService(bool forceUpdate, CancellationToken cancellationToken)
        {
            var discoveryService = DiscoveryServices.Get(typeof(AlveMex.Data.VeraController)) as VeraDiscoveryService;
            VeraControllerInfo controller = null;

            if (!discoveryService.AvailableControllers.TryGetValue(SerialNumber, out controller) || forceUpdate)
            {
                // Go update the discovery service and see if we can find our controller or a matching IP
                try
                {
                    await discoveryService.UpdateAvailableControllers(cancellationToken);
                }
                catch (VeraLocatorException vle)
                {
                    if (vle.Username == UserName)
                    {
                        if (vle.InnerException is VeraAuthorizationException)
                        {
                            if (!_ignoreCredentialReset)
                            {
                                Data.UserName = null;
                                Data.Password = null;                                
                            }

                            DeviceServer = null;
                            EventServer = null;
                            PKAccount = null;
                            MMSAuth = null;
                            MMSAuthSig = null;
                        }

                        throw vle.InnerException;
                    }
                }

                // With a known serial the match is by serial; otherwise the first controller whose
                // address equals IPAddress is taken and its serial is stored, so later lookups go
                // by serial.
                if(!string.IsNullOrEmpty(SerialNumber))
                {
                    if (!discoveryService.AvailableControllers.TryGetValue(SerialNumber, out controller))
                    {
                        controller = null;
                    }
                }
                else
                {
                    var items = discoveryService.AvailableControllers.Where(x => x.Value.IpAddress == IPAddress).ToArray();

                    if (items != null && items.Length > 0)
                    {
                        controller = items[0].Value;
                        Data.SerialNumber = controller.SerialNumber;
                    }
                }

                if (controller == null)
                {
                    throw new Exception("Failed to find vera");
                }
            }

            // An empty address from discovery keeps the current one; the other fields are
            // overwritten as given, so a null Identity leaves MMSAuth and MMSAuthSig null.
            if (!string.IsNullOrEmpty(controller.IpAddress))
            {
                IPAddress = controller.IpAddress;
            }
            DeviceServer = controller.DeviceServer;
            EventServer = controller.EventServer;
            PKAccount = controller.PkAccount;
            MMSAuth = controller.Identity?.MMSAuth;
            MMSAuthSig = controller.Identity?.MMSAuthSig;
        }

        /// <summary>
        /// Resets polling to a full snapshot, then connects. Local-only mode uses IPAddress alone.
        /// Cloud mode makes sure a device server is known, tries the local address first when
        /// reachable, and falls back to the remote server. On failure with internet available it
        /// forces discovery and calls Connect again only if the device server changed; with the
        /// same server the catch ends without another attempt and without rethrowing.
        /// </summary>
        protected override async Task Connect(CancellationToken cancellationToken)
        {
            DataVersion = 1;
            LoadTime = 0;

            if (LocalConnectOnly)
            {
                await ConnectLocally(IPAddress, cancellationToken);
            }
            else
            {
                if (string.IsNullOrEmpty(DeviceServer))
                {
                    await SyncWithDiscoveryService(false, cancellationToken);
                }

                // Captured before any attempt so the catch can tell whether the forced discovery
                // produced a different server.
                string serverToConnect = DeviceServer;
                bool syncAndConnect = false;

                try
                {
                    // ConnectLocally probes with a 2000 ms timeout, so an unreachable local
                    // address fails fast before the cloud attempt.
                    if (!string.IsNullOrEmpty(IPAddress) && NetworkInformation.IsAccessible(IPAddress))
                    {
                        // Try the local IP first
                        try
                        {
                            await ConnectLocally(IPAddress, cancellationToken);
                        }
                        catch (Exception ex)
                        {
                            // Finally the cloud connection address
                            if (!cancellationToken.IsCancellationRequested && NetworkInformation.IsInternetAvailable)
                            {
                                await ConnectRemotely(serverToConnect, cancellationToken);
                            }
                            else
                            {
                                // Rethrows with the original stack trace; since this is inside the
                                // outer try, the outer catch still gets the exception and applies
                                // its own retry check.
                                ExceptionDispatchInfo.Capture(ex).Throw();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Check if we're not on local network and try the cloud immediately
                        if (NetworkInformation.IsInternetAvailable)
                        {
                            // Used when no local address is known or
                            // NetworkInformation.IsAccessible rejects it.
                            await ConnectRemotely(serverToConnect, cancellationToken);
                        }
                        else
                        {
                            throw new Exception("Vera network unavailable");
                        }
                    }
                }
                catch(Exception cdEx)
                {
                    // Check for cancellation or if the connection is possible before retrying
                    if (!cancellationToken.IsCancellationRequested && 
                        NetworkInformation.IsInternetAvailable)
                    {
                        // The forced refresh may replace DeviceServer and IPAddress; the recursive
                        // Connect then tries the new values from a fresh DataVersion.
                        await SyncWithDiscoveryService(true, cancellationToken);
                        if (serverToConnect != DeviceServer)
                        {
                            // New device server, we're going to try once more
                            await Connect(cancellationToken);
                        }
                    }
                    else
                    {
                        ExceptionDispatchInfo.Capture(cdEx).Throw();
                    }
                }
            }
        }

        /// <summary>
        /// Empty until FinishedLoadingAllVariables has created the camera devices.
        /// </summary>
        internal override IEnumerable<IMediaServer> GetMediaServers()
        {
            return _devices.Values.OfType<VeraCamera>();
        }

        private async Task ConnectLocally(string ipAddress, CancellationToken cancellationToken)
        {
            // BaseUrl is set before the probe and stays set if the probe fails; a later remote
            // attempt overwrites it.
            BaseUrl = $"http://{ipAddress}:3480";
            await Alive(cancellationToken, TimeSpan.FromMilliseconds(2000));
        }

        private async Task ConnectRemotely(string server, CancellationToken cancellationToken)
        {
            // Version values other than UI5 and UI7 throw NotImplementedException, which Connect's
            // catch treats like any other connection failure.
            switch (Version)
            {
                case VeraVersion.UI5:
                    await ConnectRemotelyToUI5(server, cancellationToken);
                    break;
                case VeraVersion.UI7:
                    await ConnectRemotelyToUI7(server, cancellationToken);                    
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        private async Task ConnectRemotelyToUI5(string server, CancellationToken cancellationToken)
        {
            // Credentials are escaped as path segments with Uri.EscapeDataString, so for example a
            // password "a/b" is sent as "a%2Fb" and cannot split the path.
            BaseUrl = $"https://{server}/{Uri.EscapeDataString(UserName)}/{Uri.EscapeDataString(Password)}/{SerialNumber}";
            await Alive(cancellationToken);
        }

        /// <summary>
        /// Asks the device server for device details, sending MMSAuth headers because cloud mode is
        /// on. A new InternalIP is stored and tried locally; success returns with an http BaseUrl.
        /// Otherwise BaseUrl becomes a relay URL built from Server_Relay, which is not probed here,
        /// so the first poll is its first use.
        /// </summary>
        private async Task ConnectRemotelyToUI7(string server, CancellationToken cancellationToken)
        {
            var requestUrl = $"https://{server}/device/device/device/{SerialNumber}";
            var json = await SendRequest(HttpMethod.Get, requestUrl, cancellationToken);
            var response = JObject.Parse(json);
            var internalIp = (string)response["InternalIP"];

            // No local attempt when InternalIP equals the current address, since Connect has
            // already tried that address.
            if (!string.IsNullOrEmpty(internalIp) && IPAddress != internalIp)
            {
                // Update the current local IP and see if we can connect locally
                IPAddress = internalIp;

                if (NetworkInformation.IsAccessible(IPAddress))
                {
                    try
                    {
                        await ConnectLocally(IPAddress, cancellationToken);
                        return;
                    }
                    catch {}
                }
            }

            BaseUrl = $"https://{(string)response["Server_Relay"]}/relay/relay/relay/device/{SerialNumber}/port_3480";
        }

        protected override void OnConnected(EventArgs e)
        {
            base.OnConnected(e);

            // Cameras get the connected event after the base handlers have run.
            foreach (var device in _devices.Values.OfType<VeraCamera>())
            {
                device.OnConnected(e);
            }
        }

        /// <summary>
        /// Rebuilds the device map from the loaded variables. Old device variable lists are cleared
        /// first so no device keeps stale variables. Only device-category variables are grouped, by
        /// DeviceID; each must be a VeraControllerVariable or the loop cast throws.
        /// </summary>
        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            foreach(var device in _devices.Values)
            {
                device.Variables.Clear();
            }
            _devices.Clear();

            foreach(VeraControllerVariable variable in Variables)
            {
                if (variable.Category == VeraCategory.device)
                {
                    var id = variable.DeviceID;
                    VeraDevice device = null;
                    if(!_devices.TryGetValue(id, out device))
                    {
                        // The device type comes from the first variable seen for that id: a
                        // Camera1 command service makes it a VeraCamera.
                        if (variable.CommandService == "urn:micasaverde-com:serviceId:Camera1")
                        {
                            device = new VeraCamera(this, id);
                        }
                        else
                        {
                            device = new VeraDevice(this, id);
                        }

                        _devices.Add(id, device);
                    }

                    // Any Color1 variable marks the device as RGB, whichever variable created it.
                    if(variable.CommandService == "urn:micasaverde-com:serviceId:Color1")
                    {
                        device.IsRgbDevice = true;
                    }

                    device.Variables.Add(variable);                    
                }
            }
        }

        /// <summary>
        /// One poll cycle. Example: after a first reply with dataversion 123 and loadtime 456, the
        /// next request ends
        /// "&amp;loadtime=456&amp;dataversion=123&amp;timeout=60&amp;minimumdelay=2000". Device
        /// JSON is then routed to the matching VeraDevice objects and the mode variable updated.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            string request;

            if (DataVersion == 1)
            {
                request = BaseUrl + "/data_request?id=sdata";
            }
            else
            {
                request = $"{BaseUrl}/data_request?id=sdata&loadtime={LoadTime}&dataversion={DataVersion}&timeout=60&minimumdelay=2000";
            }

            // Wait until two seconds have passed from the last action
            while(DateTime.Now.Subtract(ActionTimestamp).TotalSeconds < 2)
            {
                await Task.Delay(250, cancellationToken);
            }

            string jsonString = await SendRequest(HttpMethod.Get, request, cancellationToken);

            // If an action happened within the last two seconds then we don't want to apply these updates
            if (DateTime.Now.Subtract(ActionTimestamp).TotalSeconds < 2)
            {
                return;
            }

            var json = JObject.Parse(jsonString);

            if (DataVersion == 1)
            {
                // Only the full snapshot is read for the temperature format.
                TemperatureFormat = (string)json["temperature"];
            }

            // Explicit int casts from JToken throw if either key is missing or null.
            DataVersion = (int)json["dataversion"];
            LoadTime = (int)json["loadtime"];

            // Parse list of updated variables as JSON array
            var deviceJsonArray = json["devices"] as JArray;
            if (deviceJsonArray != null)
            {
                foreach (JObject deviceJson in deviceJsonArray)
                {
                    var id = (string)deviceJson["id"];
                    var parent = (string)deviceJson["parent"];

                    VeraDevice device;
                    if (id != null && _devices.TryGetValue(id, out device))
                    {
                        device.LoadJson(deviceJson);
                    }
                    if (parent != null && _devices.TryGetValue(parent, out device))
                    {
                        device.LoadChildJson(deviceJson);
                    }
                }
            }

            string mode = (string)json["mode"];

            // When the poll carries no mode, a separate variableget request is made at most every
            // six seconds, and its raw response body is used as the mode value.
            if (mode == null && DateTime.Now.Subtract(_modeTimestamp).TotalSeconds > 6)
            {
                string modeRequest = BaseUrl + "/data_request?id=variableget&Variable=Mode";
                mode = await SendRequest(HttpMethod.Get, modeRequest, cancellationToken);
            }

            if (mode != null)
            {
                // Updated whenever a mode value exists, even if no "-1" device is loaded.
                _modeTimestamp = DateTime.Now;

                VeraDevice device;
                if (_devices.TryGetValue("-1", out device))
                {
                    foreach (VeraControllerVariable variable in device.Variables)
                    {
                        if (variable.Attribute == "mode")
                        {
                            variable.SetVariable(mode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Succeeds when the controller answers with a success status; the body is discarded. A
        /// null timeout leaves the client's own timeout in place.
        /// </summary>
        private async Task Alive(CancellationToken cancellationToken, TimeSpan? timeout = null)
        {
            string request = BaseUrl + "/data_request?id=alive";

            await SendRequest(HttpMethod.Get, request, cancellationToken, timeout);
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);

            // Clears pending-change state so the worker starts without devices waiting on an
            // earlier action.
            foreach(VeraDevice device in _devices.Values)
            {
                device.IsChangePending = false;
                device.ChangeTimeStamp = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Turns a value from the view into an HTTP action: device variables become action or
        /// house-mode requests, scene variables run the scene, and other categories throw
        /// NotImplementedException.
        /// </summary>
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            VeraControllerVariable veraVariable = (VeraControllerVariable)variable;

            switch (veraVariable.Category)
            {
                case VeraCategory.device:
                    {                        
                        // The value is rewritten below for the request, but the variable is later
                        // set to what the view supplied.
                        string originalValue = value;

                        // For device "-1" only the mode attribute sends anything, appending the
                        // raw value to SetHouseMode; other attributes return without a request.
                        if (veraVariable.DeviceID == "-1")
                        {
                            // Device -1 is the controller
                            if (veraVariable.Attribute == "mode")
                            {
                                string actionRequest = "/data_request?id=lu_action&serviceId=urn:micasaverde-com:serviceId:HomeAutomationGateway1&action=SetHouseMode&Mode=" + value;
                                await SendRequest(HttpMethod.Get, BaseUrl + actionRequest, cancellationToken);
                                veraVariable.SetVariable(originalValue);
                            }

                            return;
                        }

                        VeraDevice device;
                        if (!_devices.TryGetValue(veraVariable.DeviceID, out device))
                        {
                            throw new Exception("Device not found");
                        }

                        // A null value leaves the action name as the URL's end. A comma is swapped
                        // only when IsNumeric is true, so "21,5" is sent as "21.5".
                        if(value == null)
                        {
                            value = string.Empty;
                        }
                        else if (value.Contains(",") && StringExtensions1.IsNumeric(value) == true)
                        {
                            // fix for decimal delimiter
                            value = value.Replace(",", ".");                            
                        }

                        if (veraVariable.CommandService == "urn:micasaverde-com:serviceId:Color1")
                        {
                            int r, g, b;

                            switch (veraVariable.CommandAction)
                            {
                                case "SetColorRGB&newColorRGBTarget=":
                                    // The hex value becomes an URL-encoded "r,g,b" triple;
                                    // WebUtility.UrlEncode turns each comma into %2C, e.g.
                                    // "255%2C128%2C0".
                                    ColorConverter.HexToRgb(value, out r, out g, out b);
                                    value = WebUtility.UrlEncode($"{r},{g},{b}");
                                    break;
                                case "SetColor&newColorTarget=":
                                {
                                    int temperature = 0;

                                    // An unparsable value gives 0 and matches neither range, so it
                                    // is sent unchanged, as is any value outside 2000–9000.
                                    int.TryParse(value, out temperature);

                                    if (temperature >= 2000 && temperature <= 5500)
                                    {
                                        // 5500 falls in this first range, so it gets the "W"
                                        // prefix; the "D" branch handles values above it.
                                        value = "W" + (int)MathHelper.RescaleValue(temperature, 2000, 5500, 0, 255);
                                    }
                                    else if(temperature >= 5500 && temperature <= 9000)
                                    {
                                        value = "D" + (int)MathHelper.RescaleValue(temperature, 5500, 9000, 0, 255);
                                    }
                                    break;
                                }
                            }
                        }

                        string serviceToUse = veraVariable.CommandService;
                        
                        // For devices flagged IsHeater the heat-setpoint service is replaced with
                        // the general setpoint service.
                        if (veraVariable.CommandService == "urn:upnp-org:serviceId:TemperatureSetpoint1_Heat" && device.IsHeater)
                        {
                            serviceToUse = "urn:upnp-org:serviceId:TemperatureSetpoint1";
                        }

                        // CommandAction ends with the argument name and "=", e.g.
                        // "SetColor&newColorTarget=", so the value is appended directly after it.
                        var actionRequestUrl = $"/data_request?id=action&output_format=json&DeviceNum={veraVariable.DeviceID}&serviceId={serviceToUse}&action={veraVariable.CommandAction}{value}";
                        
                        // Set before sending, so polls already running are discarded; thermostats
                        // get five extra seconds.
                        ActionTimestamp = device.IsThermostat ? DateTime.Now.AddSeconds(5) : DateTime.Now;
                        var responseJson = await SendRequest(HttpMethod.Get, BaseUrl + actionRequestUrl, cancellationToken);

                        // Errors can come back in the body with a success status; ActionTimestamp
                        // has already moved by this point.
                        if (responseJson.StartsWith("ERROR"))
                        {
                            throw new Exception(responseJson);
                        }

                        // Optimistic update for attributes outside the listed ones and outside
                        // WindowCovering1: the device is marked pending and the variable set
                        // locally before the next poll confirms it.
                        if (!string.IsNullOrEmpty(veraVariable.Attribute) && 
                            veraVariable.Attribute != "locked" &&
                            veraVariable.Attribute != "color" &&
                            veraVariable.Attribute != "detailedarmmode" &&
                            veraVariable.CommandService != "urn:upnp-org:serviceId:WindowCovering1")
                        {
                            // We know something changed
                            device.IsChangePending = true;
                            device.ChangeTimeStamp = DateTime.Now;

                            // Yet at the same time we're not sure what the state will end up being
                            if (veraVariable.Name.EndsWith(".Door_Input"))
                            {
                                // The converted value is checked here; Door_Input values other
                                // than "0" and "1" leave the variable unchanged.
                                if(value == "0")
                                {
                                    // Open and Close in progress
                                    veraVariable.SetVariable("52");
                                }
                                else if(value == "1")
                                {
                                    // Stopping
                                    veraVariable.SetVariable("53");
                                }
                            }
                            else
                            {
                                veraVariable.SetVariable(originalValue);
                            }
                        }
                    }
                    break;

                case VeraCategory.scene:
                    {
                        // Scenes run by SceneID with no optimistic update and no ActionTimestamp,
                        // so polling is not held back.
                        string request = "/data_request?id=action&serviceId=urn:micasaverde-com:serviceId:HomeAutomationGateway1&action=RunScene&SceneNum=" + veraVariable.SceneID;
                        
                        await SendRequest(HttpMethod.Get, BaseUrl + request, cancellationToken);
                    }
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        public Task<string> SendRequest(HttpMethod method, string uri, CancellationToken cancellationToken, TimeSpan? timeout = null)
        {
            return SendRequest(method, uri, null, cancellationToken, timeout);
        }

        /// <summary>
        /// Builds the request with an optional per-request timeout, the access headers and an
        /// optional UTF-8 JSON body. A non-success status throws HttpRequestException from
        /// EnsureSuccessStatusCode; otherwise the body is returned as a string. Request and
        /// response are disposed on every path.
        /// </summary>
        public async Task<string> SendRequest(HttpMethod method, string uri, string content, CancellationToken cancellationToken, TimeSpan? timeout = null)
        {
            using (var request = new HttpRequestMessage(method, uri))
            {
                if(timeout != null)
                {
                    request.SetTimeout(timeout.Value);
                }

                SetDefaultHttpRequestHeaders(request.Headers);

                if (content != null)
                {
                    request.Content = new StringContent(content, System.Text.Encoding.UTF8, "application/json");
                }
                
                using (var response = await Client.SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        /// <summary>
        /// Headers follow the access mode, not the URL, so MMSAuth headers are sent in cloud mode
        /// even after a local connection.
        /// </summary>
        public void SetDefaultHttpRequestHeaders(System.Net.Http.Headers.HttpRequestHeaders headers)
        {
            if (Data.EnableCloudAccess)
            {
                if (Version == VeraVersion.UI7)
                {
                    headers.Add("MMSAuth", MMSAuth);
                    headers.Add("MMSAuthSig", MMSAuthSig);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
                {
                    // Basic auth of the UTF-8 "user:pass" text in Base64; for "u" and "p" the
                    // header is "Basic dTpw". Cloud mode with UI5 sends no header because the
                    // credentials are in the URL.
                    headers.TryAddWithoutValidation("Authorization", "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(UserName + ":" + Password)));
                }
            }
        }

        /// <summary>
        /// Reads a full sdata snapshot and builds device descriptions: a Mode entry for device
        /// "-1", one entry per device with flags from its category, subcategory and JSON keys, and
        /// one entry per scene.
        /// </summary>
        internal override async Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData1, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            List<AlveMex.Data.Device> autoGenGroups = new List<AlveMex.Data.Device>();

            var json = await SendRequest(HttpMethod.Get, BaseUrl + "/data_request?id=sdata", cancellationToken);
            JObject response = JObject.Parse(json);

            var controller = new DeviceBuilder("-1")
            {
                Name = "Mode",
                IsLocationMode = true,
            };

            autoGenGroups.Add(controller.Build());

            foreach (JObject device in response["devices"])
            {
                string id = (string)device["id"];
                // A missing category or subcategory becomes 0, which matches no case below.
                int category = (int?)device["category"] ?? 0;
                int subcategory = (int?)device["subcategory"] ?? 0;
                string name = (string)device["name"];
                string parent = (string)device["parent"];
                var autoGen = new DeviceBuilder(id)
                {
                    Name = name
                };

                switch(category)
                {
                    case 2: // Switch Generic On/Off
                        {
                            bool isRgbChild = false;

                            // Sometimes Vera lets us down...
                            if (parent != "0" && parent != "1")
                            {
                                if (name.EndsWith("Red") ||
                                    name.EndsWith("Green") ||
                                    name.EndsWith("Blue") ||
                                    name.EndsWith("White") ||
                                    name.EndsWith("Brightness"))
                                {
                                    isRgbChild = true;
                                }
                            }

                            if (!isRgbChild)
                            {
                                autoGen.IsSwitch = true;
                                autoGen.IsSwitchLevel = true;

                                switch (subcategory)
                                {
                                    case 1:
                                        autoGen.SwitchType = SwitchType.Light;
                                        break;
                                    case 2:
                                        autoGen.SwitchType = SwitchType.Dimmer;
                                        break;
                                    case 3:
                                        autoGen.SwitchType = SwitchType.Dimmer;
                                        break;
                                    case 4:
                                        autoGen.SwitchType = SwitchType.Light;
                                        autoGen.IsColorControl = true;
                                        autoGen.IsColorTemperature = true;
                                        break;
                                }

                                // Any LampHexValue key adds colour control regardless of
                                // subcategory.
                                if (device["LampHexValue"] != null)
                                {
                                    autoGen.IsColorControl = true;
                                    autoGen.IsColorTemperature = true;
                                }
                            }
                        }
                        break;

                    case 3: // Switch (i.e. Power Switch)
                        switch (subcategory)
                        {
                            case 7:
                                autoGen.IsValve = true;
                                break;
                            default:
                                autoGen.IsSwitch = true;
                                break;
                        }
                        break;

                    case 4: // Sensor
                        switch (subcategory)
                        {
                            case 1:
                                autoGen.IsContactSensor = true;
                                break;
                            case 2:
                                autoGen.IsWaterSensor = true;
                                break;
                            case 3:
                                autoGen.IsMotionSensor = true;
                                break;
                            case 4:
                                autoGen.IsSmokeDetector = true;
                                break;
                            case 5:
                                autoGen.IsCarbonMonoxideDetector = true;
                                break;
                            case 7:
                                autoGen.IsTemperatureAlarm = true;
                                break;
                            case 8:
                                autoGen.IsBinarySensor = true;
                                break;
                            default:
                                autoGen.IsBinarySensor = true;
                                break;
                        }
                        break;

                    case 5: // Thermostat
                        // Each thermostat flag is set only when its key is present; subcategory 2
                        // uses status for the switch flag instead of a cooling setpoint.
                        autoGen.IsTemperatureMeasurement = device["temperature"] != null;
                        autoGen.IsThermostatMode = device["mode"] != null;
                        autoGen.IsThermostatHeatingSetpoint = device["heat"] != null;
                        autoGen.IsThermostatFanMode = device["fanmode"] != null;
                        autoGen.IsThermostatOperatingState = device["hvacstate"] != null;
                        if (subcategory == 2)
                        {
                            autoGen.IsSwitch = device["status"] != null;
                        }
                        else
                        {
                            autoGen.IsThermostatCoolingSetpoint = device["cool"] != null;
                        }
                        break;

                    case 6: // Camera
                        autoGen.IsEvents = true;
                        autoGen.IsVideoStream = true;
                        break;

                    case 7: // Lock
                        autoGen.IsLock = true;
                        break;

                    case 8: // Window Cover
                        autoGen.IsWindowShade = true;
                        autoGen.IsSwitch = true;
                        autoGen.IsSwitchLevel = true;
                        break;

                    case 16: // Humidity Sensor
                        autoGen.IsRelativeHumidityMeasurement = true;
                        break;

                    case 17: // Temp Sensor
                        autoGen.IsTemperatureMeasurement = true;
                        break;

                    case 18: // Light Sensor
                        autoGen.IsIlluminanceMeasurement = true;
                        break;

                    case 21:
                        autoGen.IsEnergyMeter = device["kwh"] != null;
                        break;

                    case 23: // Security System
                        autoGen.IsSecuritySystem = true;
                        break;

                    case 24: // Switch
                        autoGen.IsSwitch = true;
                        break;

                    case 32: // Doorbell
                        autoGen.IsDoorControl = true;
                        break;

                    // These categories set nothing here, but the device can still gain flags from
                    // the key scan below.
                    case 9:  // Interface?
                        break;
                    case 10: // Doorlock?
                        break;
                    case 11: // MsoScene?
                        break;
                    case 12: // Serial Port?
                        break;
                    case 13: // IP Camera
                        break;
                    case 14: // Alarm Panel
                        break;
                    case 15: // Alarm Zone
                        break;
                    case 19: // UV Sensor
                        break;
                    case 20: // Weather
                        break;
                    case 22: // Siren
                        break;
                }

                // Set from key presence for every category, overwriting nothing set above.
                autoGen.IsBattery = device["batterylevel"] != null;
                autoGen.IsPowerMeter = device["watts"] != null;

                // Look for any extra variables that aren't captured by the category
                foreach (JProperty jProperty in device.Properties())
                {
                    var key = jProperty.Name;

                    if (key.StartsWith("variable"))
                    {
                        int variableId = 0;
                        if(!key.StartsWith("variablename") && int.TryParse(key.Replace("variable", ""), out variableId))
                        {
                            autoGen.CustomAttributes.Add(key);
                        }
                    }
                    else if (key == "text2")
                    {
                        if ((string)jProperty.Value == "SWITCH")
                        {
                            autoGen.IsSwitch = true;
                        }
                    }
                    else if(key == "light")
                    {
                        autoGen.IsIlluminanceMeasurement = true;
                    }
                    else if (key.StartsWith("status") && key != "status")
                    {
                        int variableId = 0;
                        if (int.TryParse(key.Replace("status", ""), out variableId))
                        {
                            autoGen.CustomAttributes.Add(key);
                        }
                    }
                }
                
                var device1 = autoGen.Build();
                // Devices with neither capabilities nor attributes are dropped; the Mode entry and
                // scenes are always added.
                if (!string.IsNullOrEmpty(device1.Capabilities) || !string.IsNullOrEmpty(device1.Attributes))
                {
                    autoGenGroups.Add(device1);
                }
            }

            // Each scene becomes one entry keyed by its id.
            foreach (var scene in response["scenes"])
            {
                var autoGen = new SceneBuilder((string)scene["id"])
                {
                    Name = (string)scene["name"]
                };
                autoGenGroups.Add(autoGen.Build());
            }

            return autoGenGroups;
        }
    }
}
