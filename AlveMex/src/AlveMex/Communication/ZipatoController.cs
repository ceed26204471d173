using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// A variable bound to one attribute (by name) of a controller endpoint, or to a scene.
    /// </summary>
    internal class ZipatoVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.ZipatoVariable Data => base.Data as AlveMex.Data.ZipatoVariable;
        public string Identifier => Data.Identifier;
        public ZipatoCategory Category => Data.Category;
        public string Attribute => Data.Attribute;

        public ZipatoVariable(AlveMex.Data.ZipatoVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            return Category != ZipatoCategory.scene;
        }
    }

    /// <summary>
    /// Talks to a Zipato controller through its web API, in the cloud or, with a host name, on the
    /// box itself. A session starts with user/init (a nonce), then user/login with
    /// SHA1(nonce + SHA1(password)); box/select picks the controller by serial number. Attribute
    /// values are polled and set by attribute uuid.
    /// </summary>
    internal class ZipatoClient : BaseDeviceSource
    {
        const string CloudV2 = "https://my.zipato.com/zipato-web/v2/";
        const string CloudV3 = "https://my3.zipato.com/zipato-web/v2/";

        readonly HttpClient _http;

        /// <summary>
        /// Attribute uuid by endpoint uuid and attribute name.
        /// </summary>
        readonly Dictionary<string, string> _attributes = new Dictionary<string, string>();

        /// <summary>
        /// Endpoint name by endpoint uuid.
        /// </summary>
        readonly Dictionary<string, string> _endpoints = new Dictionary<string, string>();

        public new AlveMex.Data.ZipatoClient Data => base.Data as AlveMex.Data.ZipatoClient;

        /// <summary>
        /// Set while the client only lists the account's boxes for a new source.
        /// </summary>
        public bool Discovery { get; set; }

        string BaseUrl => !string.IsNullOrEmpty(Data.HostName)
            ? $"http://{Data.HostName}:8080/zipato-web/v2/"
            : (Data.Version == ZipatoVersion.V3 ? CloudV3 : CloudV2);

        public ZipatoClient(AlveMex.Data.ZipatoClient data) : base(data, new ZipatoVariableGenerator())
        {
            // The session lives in a cookie, so the client is not shared with other sources.
            _http = HttpClientManager.Get(false, true, false, null, true, noReUsePool: true);
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source)
        {
            return Data.SerialNumber == ((ZipatoClient)source).Data.SerialNumber;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new ZipatoVariable(data as AlveMex.Data.ZipatoVariable);
        }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(Data.Username) || string.IsNullOrEmpty(Data.Password);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new UsernameAndPasswordRequestedEventArgs
            {
                Title = !string.IsNullOrEmpty(Data.Username) ? "Zipato (" + Data.Username + ")" : "Zipato",
                UsernameCodeHandler = SetUsernameAndPassword
            };
        }

        async Task SetUsernameAndPassword(string username, string password, CancellationToken cancellationToken)
        {
            Data.Username = username;
            Data.Password = password;
            await Login(cancellationToken);
            if (!Discovery)
                deviceService.OnDeviceSettingsChanged(EventArgs.Empty);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            await Login(cancellationToken);
            await DelayFix(cancellationToken);
            await Send(HttpMethod.Get, "box/select?serial=" + Uri.EscapeDataString(Data.SerialNumber ?? string.Empty), null, cancellationToken);
            await LoadAttributes(cancellationToken);
        }

        protected override async Task Disconnect(CancellationToken cancellationToken)
        {
            try
            {
                await Logout(cancellationToken);
            }
            catch
            {
            }
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            var values = await Send(HttpMethod.Get, "attributes/values?update=false", null, cancellationToken) as JArray;
            if (values != null)
            {
                var byUuid = values.OfType<JObject>().Where(x => x["uuid"] != null).ToDictionary(x => (string)x["uuid"], x => x["value"]?["value"]);
                foreach (ZipatoVariable variable in Variables.OfType<ZipatoVariable>().Where(x => x.Category != ZipatoCategory.scene))
                {
                    if (_attributes.TryGetValue(Key(variable.Identifier, variable.Attribute), out var uuid) && byUuid.TryGetValue(uuid, out var value) && value != null)
                        variable.SetVariable(value.Type == JTokenType.Boolean ? value.ToString().ToLower() : (string)value);
                }
            }
            await Task.Delay(2000, cancellationToken);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var zipatoVariable = (ZipatoVariable)variable;
            if (zipatoVariable.Category == ZipatoCategory.scene)
            {
                await Send(HttpMethod.Get, $"scenes/{zipatoVariable.Identifier}/run", null, cancellationToken);
                return;
            }

            if (!_attributes.TryGetValue(Key(zipatoVariable.Identifier, zipatoVariable.Attribute), out var uuid))
                throw new Exception($"The controller has no {zipatoVariable.Attribute} for {zipatoVariable.Identifier}.");

            await Send(HttpMethod.Put, $"attributes/{uuid}/value", new JObject { ["value"] = value }.ToString(Newtonsoft.Json.Formatting.None), cancellationToken);
            zipatoVariable.SetVariable(value);
        }

        /// <summary>
        /// Starts a session: the server gives a nonce that salts the password hash.
        /// </summary>
        public async Task Login(CancellationToken cancellationToken)
        {
            var init = await Send(HttpMethod.Get, "user/init", null, cancellationToken) as JObject;
            string nonce = (string)init?["nonce"];
            if (string.IsNullOrEmpty(nonce))
                throw new Exception("The Zipato server did not start a session.");

            string token = Sha1(nonce + Sha1(Data.Password ?? string.Empty));
            var login = await Send(HttpMethod.Get, $"user/login?username={Uri.EscapeDataString(Data.Username ?? string.Empty)}&token={token}", null, cancellationToken) as JObject;
            if ((bool?)login?["success"] != true)
                throw new Exception((string)login?["error"] ?? "Invalid user name or password.");
        }

        public async Task Logout(CancellationToken cancellationToken)
        {
            await Send(HttpMethod.Get, "user/logout", null, cancellationToken);
        }

        /// <summary>
        /// The server rejects calls that follow a login too closely, so a pause is made between
        /// them.
        /// </summary>
        public Task DelayFix(CancellationToken cancellationToken)
        {
            return Task.Delay(1000, cancellationToken);
        }

        /// <summary>
        /// The controllers of the signed-in account, each as a new source with this account.
        /// </summary>
        public async Task<IEnumerable<AlveMex.Data.BaseDeviceSource>> GetBoxList(CancellationToken cancellationToken)
        {
            var boxes = await Send(HttpMethod.Get, "box/list", null, cancellationToken) as JArray;
            var sources = new List<AlveMex.Data.BaseDeviceSource>();
            foreach (JObject box in boxes?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string serial = (string)box["serial"];
                if (string.IsNullOrEmpty(serial))
                    continue;
                sources.Add(new AlveMex.Data.ZipatoClient
                {
                    DisplayName = (string)box["name"] ?? "Zipato (" + serial + ")",
                    SerialNumber = serial,
                    Username = Data.Username,
                    Password = Data.Password,
                    Version = Data.Version
                });
            }
            return sources;
        }

        async Task LoadAttributes(CancellationToken cancellationToken)
        {
            _attributes.Clear();
            _endpoints.Clear();
            var attributes = await Send(HttpMethod.Get, "attributes/full?endpoint=true&definition=true", null, cancellationToken) as JArray;
            foreach (JObject attribute in attributes?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string uuid = (string)attribute["uuid"];
                string endpoint = (string)attribute["endpoint"]?["uuid"];
                string name = (string)attribute["definition"]?["name"] ?? (string)attribute["name"];
                if (uuid != null && endpoint != null && name != null)
                {
                    _attributes[Key(endpoint, name)] = uuid;
                    _endpoints[endpoint] = (string)attribute["endpoint"]["name"] ?? endpoint;
                }
            }
        }

        /// <summary>
        /// One device per endpoint, its capabilities from the attribute names the generator reads.
        /// </summary>
        internal override Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var devices = new List<AlveMex.Data.Device>();
            foreach (var endpoint in _endpoints)
            {
                bool Has(string name) => _attributes.ContainsKey(Key(endpoint.Key, name));
                devices.Add(new DeviceBuilder(endpoint.Key)
                {
                    Name = endpoint.Value,
                    IsSwitch = Has("STATE") || Has("LEVEL"),
                    IsSwitchLevel = Has("LEVEL") || Has("POSITION"),
                    IsWindowShade = Has("POSITION"),
                    IsColorControl = Has("RGB"),
                    IsColorTemperature = Has("TEMPERATURE"),
                    IsRelativeHumidityMeasurement = Has("HUMIDITY"),
                    IsIlluminanceMeasurement = Has("LUMINANCE"),
                    IsTemperatureMeasurement = Has(ZipatoTemperatureAttributes.TemperatureC) || Has(ZipatoTemperatureAttributes.ActualTemp),
                    IsThermostatCoolingSetpoint = Has(ZipatoTemperatureAttributes.CoolingTarget),
                    IsThermostatHeatingSetpoint = Has(ZipatoTemperatureAttributes.HeatingTarget),
                    IsThermostatMode = Has("DISABLED"),
                    IsSecuritySystem = Has("MODE")
                }.Build());
            }
            return Task.FromResult<IEnumerable<AlveMex.Data.Device>>(devices);
        }

        static string Key(string endpoint, string attribute) => endpoint + "/" + attribute;

        async Task<JToken> Send(HttpMethod method, string path, string content, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(method, BaseUrl + path))
            {
                if (content != null)
                    request.Content = new StringContent(content, Encoding.UTF8, "application/json");

                using (var response = await _http.SendAsync(request, cancellationToken))
                {
                    string text = await response.Content.ReadAsStringAsync();
                    response.EnsureSuccessStatusCode();
                    return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
                }
            }
        }

        static string Sha1(string text)
        {
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
    }
}
