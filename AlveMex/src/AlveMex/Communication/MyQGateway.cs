/*
 * Connects to a garage-door and lamp cloud service through OAuth with PKCE, then keeps the
 * program's variables in step with the devices by polling and sends commands back.
 * CreateAuthorizationRequestedEventArgs builds the login URL and hands the returned code to
 * RequestTokens, which stores the tokens in the source's settings. Connect looks up the account id
 * when none is stored, and FinishedLoadingAllVariables groups variables into _devices by device
 * ID. PrepareWorker and DoWork then call UpdateDevices, while SetVariableFromView pushes door and
 * lamp commands. Every service call except the token exchange goes through SendRequest, which
 * refreshes expired tokens and retries once on 401 or 403.
 */
using AlveMex.Cryptography;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Data = AlveMex.Data;
using MyQDeviceAttribute = AlveMex.Data.MyQDeviceAttribute;

namespace AlveMex.Communication
{
    internal class MyQGateway : BaseDeviceSource
    {
        private const string ClientID = "YOUR_CLIENT_ID";
        private const string ClientSecret = "YOUR_CLIENT_SECRET";
        private const string OAuthBaseUri = "https://partner-identity.myq-cloud.com";
        /// <summary>
        /// The same redirect value goes into the authorize URL and the code exchange in
        /// RequestTokens.
        /// </summary>
        private const string RedirectURI = "com.myqops://ios";

        /// <summary>
        /// DoWork re-reads the device list once this many minutes have passed since the last read.
        /// </summary>
        private const int MaxRefreshRateInMinutes = 3;

        protected HttpClient Http { get; }

        private string Account
        {
            get { return Data.Account; }
            set { Data.Account = value; }
        }

        /// <summary>
        /// The tokens are read and written through the source's settings, and are persisted when
        /// SendTokenRequest or ResetAccessTokens calls Settings.DeviceSettings.Save.
        /// </summary>
        private string AccessToken { get { return GetSetting(nameof(AccessToken)); } set { SetSetting(nameof(AccessToken), value); } }
        private string RefreshToken { get { return GetSetting(nameof(RefreshToken)); } set { SetSetting(nameof(RefreshToken), value); } }
        /// <summary>
        /// Expiry is held as Unix seconds. A missing or unparsable value reads as 0, so the first
        /// SendRequest call refreshes the tokens before doing anything else.
        /// </summary>
        private long ExpireTime { get { string expireTime = GetSetting(nameof(ExpireTime)); if (!string.IsNullOrEmpty(expireTime) && long.TryParse(expireTime, out long d)) { return d; } return 0; } set { SetSetting(nameof(ExpireTime), value.ToString()); } }

        protected override bool CanConnect { get { return NetworkInformation.IsInternetAvailable; } }

        /// <summary>
        /// Both timestamps use local time and are reset to DateTime.MinValue in Connect.
        /// </summary>
        private DateTime GetDevicesTimestamp;
        private DateTime SetAttributeTimestamp;

        /// <summary>
        /// Keyed by the variables' DeviceID, which UpdateDevices matches against each device's
        /// serial_number.
        /// </summary>
        internal readonly Dictionary<string, MyQDeviceData> _devices;

        /// <summary>
        /// The verifier is set when the login URL is built and is read later by RequestTokens, so
        /// the exchange needs the same instance that created the URL.
        /// </summary>
        private string _codeVerifier;

        /// <summary>
        /// A random GUID is sent as the User-Agent header, and Connect replaces it with a new one
        /// on each connection.
        /// </summary>
        private string UserAgent;

        public override bool UseOAuthEditorForNewDevices { get { return true; } }

        public new Data.MyQGateway Data { get { return base.Data as Data.MyQGateway; } }

        public MyQGateway(Data.MyQGateway data) : base(data, new MyQVariableGenerator())
        {
            Http = Net.Http.HttpClientManager.Get();

            _devices = new Dictionary<string, MyQDeviceData>();
            UserAgent = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Two sources can merge only when they refer to the same account id.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return Account == ((MyQGateway)source).Account;
        }

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            // A fresh verifier is made for each authorization request. Its S256 challenge goes
            // into the URL, and the token endpoint checks it against the verifier that
            // RequestTokens sends.
            _codeVerifier = Pkce.GenerateCodeVerifier();
            var codeChallenge = Pkce.GenerateCodeChallenge(_codeVerifier);

            var args = new AuthorizationRequestedEventArgs();

            args.DeviceDescription = "myQ";
            // The code returned at the redirect is exchanged for tokens by RequestTokens.
            args.OAuthCodeHandler = RequestTokens;
            args.Title = Name;
            args.OAuthUri = OAuthBaseUri + "/connect/authorize" +
                "?client_id=" + Uri.EscapeDataString(ClientID) +
                "&code_challenge=" + codeChallenge +
                "&code_challenge_method=S256" +
                "&redirect_uri=" + Uri.EscapeDataString(RedirectURI) +
                "&response_type=code" +
                "&scope=" + Uri.EscapeDataString("MyQ_Residential offline_access");
            args.RedirectUri = RedirectURI;
            args.DeleteCookies = true;
            return args;
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new MyQVariable(data as Data.MyQVariable);
        }

        public override bool RequiresAuthorization()
        {
            // This is true on first use, and also after ResetAccessTokens has cleared the tokens
            // following a 4xx response.
            if (string.IsNullOrEmpty(AccessToken) || string.IsNullOrEmpty(RefreshToken))
            {
                return true;
            }

            return false;
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            UserAgent = Guid.NewGuid().ToString();
            // DateTime.MinValue makes the 10-second guard in DoWork pass and the refresh interval
            // count as elapsed.
            GetDevicesTimestamp = DateTime.MinValue;
            SetAttributeTimestamp = DateTime.MinValue;

            // The account id is fetched once and then kept in the data object, so later
            // connections skip the lookup.
            if (String.IsNullOrEmpty(Account))
            {
                await FetchAccount(cancellationToken);
            }
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            // The device objects are emptied and the map is rebuilt from scratch, so variables
            // removed since the last load drop out.
            foreach (MyQDeviceData device in _devices.Values)
            {
                device.Variables.Clear();
            }

            _devices.Clear();
            
            foreach (MyQVariable variable in Variables)
            {
                string deviceID = variable.DeviceID;

                if (deviceID != null)
                {
                    MyQDeviceData device = null;
                    
                    if (!_devices.TryGetValue(deviceID, out device))
                    {
                        // The device type comes from the first variable seen for that ID. For
                        // example, a light_state variable creates a light, and a door_state or
                        // none variable creates a garage.
                        MyQDeviceType deviceType = variable.Attribute switch
                        {
                            MyQDeviceAttribute.none => MyQDeviceType.garage,
                            MyQDeviceAttribute.door_state => MyQDeviceType.garage,
                            MyQDeviceAttribute.light_state => MyQDeviceType.light,
                            _ => MyQDeviceType.none,
                        };

                        device = new MyQDeviceData(deviceType, deviceID);
                        _devices.Add(deviceID, device);
                    }

                    device?.Variables.Add(variable);
                }
            }
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await UpdateDevices(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            DateTime now = DateTime.Now;

            // For 10 seconds after a command, polling is skipped, so the "opening", "closing" or
            // lamp state just written locally stays in place.
            if (now.Subtract(SetAttributeTimestamp).TotalSeconds < 10)
            {
                return;
            }

            // A door that is moving forces a poll on every cycle. For example, with the last read
            // 1 minute ago and a door in "closing", the list is fetched anyway. With every door
            // idle, the list is fetched only once 3 minutes have passed.
            if (_devices.Values.Where(x => x.DeviceType == MyQDeviceType.garage && (x.State == "opening" || x.State == "closing")).Any() ||
                now.Subtract(GetDevicesTimestamp).TotalMinutes >= MaxRefreshRateInMinutes)
            {
                await UpdateDevices(cancellationToken);
            }
        }

        private async Task<JArray> GetDevicesJson(CancellationToken cancellationToken)
        {
            // This depends on Account having been filled by Connect. The device list sits under
            // "items".
            JToken json = await SendRequest(HttpMethod.Get, "https://devices.myq-cloud.com/api/v5.2/Accounts/" + Account + "/Devices", null, true, cancellationToken);
            return (JArray)json["items"];
        }

        private async Task FetchAccount(CancellationToken cancellationToken)
        {
            JToken json = await SendRequest(HttpMethod.Get, "https://accounts.myq-cloud.com/api/v6.0/accounts", null, true, cancellationToken);

            JArray accountsArray = json["accounts"] as JArray;
            if (accountsArray == null || accountsArray.Count < 1)
            {
                throw new Exception("No accounts found");
            }

            // Only the first account returned is used.
            JToken account = accountsArray[0];
            Account = (string)account["id"];
        }

        private async Task RefreshTokens(CancellationToken cancellationToken)
        {
            // This is a refresh_token grant. SendTokenRequest overwrites both tokens and the
            // expiry from the response.
            var parameters = new Dictionary<string, string>
            {
                { "client_id", ClientID },
                { "client_secret", ClientSecret },
                { "grant_type", "refresh_token" },
                { "refresh_token", RefreshToken }
            };

            await SendTokenRequest(parameters, cancellationToken);
        }

        private async Task RequestTokens(string code, CancellationToken cancellationToken)
        {
            // This exchanges the authorization code together with the PKCE verifier held since
            // CreateAuthorizationRequestedEventArgs.
            var parameters = new Dictionary<string, string>
            {
                { "client_id", ClientID },
                { "client_secret", ClientSecret },
                { "code", code },
                { "code_verifier", _codeVerifier },
                { "grant_type", "authorization_code" },
                { "redirect_uri", RedirectURI },
                { "scope", "MyQ_Residential offline_access" }
            };

            await SendTokenRequest(parameters, cancellationToken);
        }

        private void ResetAccessTokens()
        {
            // With both tokens empty, RequiresAuthorization returns true, and the user has to log
            // in again.
            AccessToken = string.Empty;
            RefreshToken = string.Empty;
            Settings.DeviceSettings.Save();
        }

        private async Task<JToken> SendRequest(HttpMethod method, string uri, JObject content, bool tryAgain, CancellationToken cancellationToken)
        {
            // For example, with ExpireTime 4600 and the current time 4600 or later, the tokens are
            // refreshed before the request is built.
            if (ExpireTime <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                await RefreshTokens(cancellationToken);
            }

            using (var request = new HttpRequestMessage(method, uri))
            {
                request.Headers.Add("User-Agent", UserAgent);
                request.Headers.Add("Authorization", "Bearer " + AccessToken);
                request.Headers.Add("Accept", "application/json");
                if (content != null)
                {
                    request.Content = new StringContent(content.ToString(), Encoding.UTF8, "application/json");
                }
                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        // A success status with an empty or non-JSON body returns null rather than
                        // throwing.
                        if (!string.IsNullOrEmpty(responseString) && JTokenExtensions.TryParse(responseString, out JToken json))
                        {
                            return json;
                        }

                        return null;
                    }

                    // On 401 or 403, the tokens are refreshed and the request is sent once more
                    // with tryAgain false, so the retry cannot loop.
                    if (tryAgain)
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                        {
                            await RefreshTokens(cancellationToken);
                            return await SendRequest(method, uri, content, false, cancellationToken);
                        }
                    }

                    // This runs for 4xx responses that were not retried, including a failed retry.
                    // Clearing the tokens sends the user back through authorization.
                    if (response.IsClientError())
                    {
                        ResetAccessTokens();
                    }

                    string responseError = null;

                    // The error text is taken from "message", or from "description" when "message"
                    // is absent.
                    if (!string.IsNullOrEmpty(responseString) && JTokenExtensions.TryParse(responseString, out JToken parsedResponse))
                    {
                        responseError = (string)parsedResponse["message"];
                        if (responseError == null)
                        {
                            responseError = (string)parsedResponse["description"];
                        }
                    }

                    if (responseError != null)
                    {
                        throw new Exception(responseError);
                    }

                    // With no readable error text, the status code itself raises the exception.
                    response.EnsureSuccessStatusCode();
                    throw new Exception("Invalid response data");
                }
            }
        }

        private async Task SendTokenRequest(Dictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, OAuthBaseUri + "/connect/token"))
            {
                request.Content = new FormUrlEncodedContent(parameters);
                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    // The tokens are reset before EnsureSuccessStatusCode throws, so a rejected
                    // refresh token or code leaves the source needing authorization.
                    if (response.IsClientError())
                    {
                        ResetAccessTokens();
                    }

                    string content = await response.Content.ReadAsStringAsync();

                    response.EnsureSuccessStatusCode();

                    var json = JObject.Parse(content);

                    AccessToken = (string)json["access_token"];
                    RefreshToken = (string)json["refresh_token"];
                    // expires_in is a number of seconds from now. For example, issued at 1000 with
                    // expires_in 3600, ExpireTime becomes 4600.
                    ExpireTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (int)json["expires_in"];

                    Settings.DeviceSettings.Save();
                }
            }
        }

        private async Task SetDoorState(MyQDeviceData device, string value, CancellationToken cancellationToken)
        {
            string newCommand;

            // A non-empty value is sent as the command as given. An empty value toggles the door
            // based on its last known state.
            if (!string.IsNullOrEmpty(value))
            {
                newCommand = value;
            }
            else
            {
                string currentState = device.State;

                // For example, "closed" or "closing" gives "open", and "open" or "opening" gives
                // "close". Any other state also gives "close".
                if (currentState.StartsWith("clos"))
                {
                    newCommand = "open";
                }
                else if (currentState.StartsWith("open"))
                {
                    newCommand = "close";
                }
                else
                {
                    newCommand = "close";
                }
            }

            if (newCommand != null)
            {
                string uri = "https://account-devices-gdo.myq-cloud.com/api/v5.2/Accounts/" + Account + "/door_openers/" + device.ID + "/" + newCommand;
                // tryAgain is false here, so a 401 or 403 on a command is not retried.
                await SendRequest(HttpMethod.Put, uri, null, false, cancellationToken);

                SetAttributeTimestamp = DateTime.Now;
                
                // The state is set locally to "opening" or "closing". That makes DoWork poll on
                // every cycle once the 10-second guard has passed, until the service reports a
                // settled state.
                if (newCommand == "open") { device.State = "opening"; }
                else if (newCommand == "close") { device.State = "closing"; }
            }
        }

        private async Task SetLightState(MyQDeviceData device, string value, CancellationToken cancellationToken)
        {
            // The value is placed directly into the URL path as the lamp command, and is then
            // stored as the device state.
            string uri = "https://account-devices-lamp.myq-cloud.com/api/v5.2/Accounts/" + Account + "/lamps/" + device.ID + "/" + value;
            await SendRequest(HttpMethod.Put, uri, null, false, cancellationToken);

            SetAttributeTimestamp = DateTime.Now;
            device.State = value;
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            MyQVariable myqVariable = (MyQVariable)variable;
            // The device comes from the map built in FinishedLoadingAllVariables.
            MyQDeviceData device = _devices[myqVariable.DeviceID];

            switch (myqVariable.Attribute)
            {
                case MyQDeviceAttribute.none:
                case MyQDeviceAttribute.door_state:
                    // The view's "closed" is turned into the "close" command used in the
                    // door_openers URL.
                    if (value == "closed")
                    {
                        value = "close";
                    }
                    await SetDoorState(device, value, cancellationToken);
                    device.UpdateVariables();
                    break;

                case MyQDeviceAttribute.light_state:
                    await SetLightState(device, value, cancellationToken);
                    device.UpdateVariables();
                    break;

                default:
                    // Only the door and lamp attributes accept writes.
                    throw new Exception(string.Format("The variable '{0}' is read-only", myqVariable.Attribute.ToString()));
            }
        }

        private async Task UpdateDevices(CancellationToken cancellationToken)
        {
            JArray devices = await GetDevicesJson(cancellationToken);
            // The timestamp is set once the list arrives, so the 3-minute interval in DoWork
            // counts from this read.
            GetDevicesTimestamp = DateTime.Now;

            foreach (JToken node in devices)
            {
                string serialNumber = (string)node["serial_number"];
                MyQDeviceData device;

                // Devices the service reports that have no variables here are skipped. A matched
                // device of another family keeps its state but still has its variables updated.
                if (serialNumber != null && _devices.TryGetValue(serialNumber, out device))
                {
                    switch ((string)node["device_family"])
                    {
                        case "lamp":
                            device.State = (string)node["state"]?["lamp_state"];
                            break;

                        case "garagedoor":
                            device.State = (string)node["state"]?["door_state"];
                            break;
                    }

                    device.UpdateVariables();
                }
            }
        }

        internal override async Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var autoGenObjects = new List<Data.Device>();

            JArray devices = await GetDevicesJson(cancellationToken);
            foreach (JToken node in devices)
            {
                // The serial number becomes the device ID, matching the key that UpdateDevices
                // looks up.
                var builder = new AutoGen.Objects.DeviceBuilder((string)node["serial_number"]);
                builder.Name = (string)node["name"];

                // Only lamps (as switches) and garage doors (as door controls) produce devices.
                // Other families are left out.
                switch ((string)node["device_family"])
                {
                    case "lamp":
                        builder.IsSwitch = true;
                        autoGenObjects.Add(builder.Build());
                        break;

                    case "garagedoor":
                        builder.IsDoorControl = true;
                        autoGenObjects.Add(builder.Build());
                        break;
                }
            }

            return autoGenObjects;
        }
    }
}
