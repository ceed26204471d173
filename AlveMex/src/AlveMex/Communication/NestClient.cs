using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Talks to the Nest web service with the account's access token (signed in with NestAuth:
    /// e-mail and password, then the verification code when the account asks for one): the
    /// session gives the user id and the transport URL; app_launch returns the account's objects (structure., device.,
    /// shared., kryptonite. sensors, quartz. cameras), each loaded into its NestDevice; PutData
    /// merges a change into one object. Cameras are read with the camera cookie.
    /// </summary>
    internal class NestClient : BaseDeviceSource
    {
        const string HomeUrl = "https://home.nest.com/";
        const string CameraLoginUrl = "https://webapi.camera.home.nest.com/api/v1/login.login_nest";

        static readonly string[] Buckets = { "structure", "device", "shared", "kryptonite", "quartz" };

        /// <summary>
        /// Devices by object key ("device.X", "structure.X", "kryptonite.X", "quartz.X").
        /// </summary>
        readonly Dictionary<string, NestDevice> _devices = new Dictionary<string, NestDevice>();

        string _userId;
        string _transportUrl;
        string _twoFactorToken;

        public HttpClient Http { get; }

        public string NestCamCookie { get; private set; }

        public new AlveMex.Data.NestClient Data => base.Data as AlveMex.Data.NestClient;

        public NestClient(AlveMex.Data.NestClient data) : base(data, new NestClientVariableGenerator())
        {
            Http = HttpClientManager.Get(false, true, false, null, true, noReUsePool: true);
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(Data.AccessToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            var auth = new AlveMex.Data.NestAuth { Email = Data.Email };
            return new EditDeviceRequestedEventArgs
            {
                Source = this,
                Title = Name,
                Editor = new AuthenticationEditor("Nest", auth, cancellationToken => SignIn(auth, cancellationToken))
            };
        }

        /// <summary>
        /// Posts the e-mail and password to the session; an account with two-step verification
        /// answers with a token for the code sent to the phone, which the next save sends with
        /// the entered code. The answer's access token is kept with the source.
        /// </summary>
        async Task SignIn(AlveMex.Data.NestAuth auth, CancellationToken cancellationToken)
        {
            bool verify = !string.IsNullOrEmpty(auth.VerificationCode) && _twoFactorToken != null;
            var body = verify
                ? new JObject { ["pin"] = auth.VerificationCode.Trim(), ["2fa_token"] = _twoFactorToken }
                : new JObject { ["email"] = auth.Email, ["password"] = auth.Password };
            using (var content = new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json"))
            using (var response = await Http.PostAsync(HomeUrl + (verify ? "api/0.1/2fa/verify_pin" : "session"), content, cancellationToken))
            {
                string text = await response.Content.ReadAsStringAsync();
                var json = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                if ((bool?)json["2fa_enabled"] == true)
                {
                    _twoFactorToken = (string)json["2fa_token"];
                    throw new Exception($"Enter the verification code sent to {(string)json["truncated_phone_number"]}, then save again.");
                }
                if (!response.IsSuccessStatusCode || json["access_token"] == null)
                    throw new Exception((string)json["message"] ?? response.ReasonPhrase);

                _twoFactorToken = null;
                Data.Email = auth.Email;
                Data.AccessToken = (string)json["access_token"];
            }
        }

        public override bool CanMerge(BaseDeviceSource source)
        {
            return Data.Email == ((NestClient)source).Data.Email;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new NestClientVariable(data as AlveMex.Data.NestClientVariable);
        }

        internal override IEnumerable<IMediaServer> GetMediaServers() => _devices.Values.OfType<NestCam>();

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers() => _devices.Values.OfType<NestCam>();

        public NestDevice GetDevice(string objectKey)
        {
            return objectKey != null && _devices.TryGetValue(objectKey, out var device) ? device : null;
        }

        /// <summary>
        /// The service keeps temperatures in Celsius; a Fahrenheit display scale converts them.
        /// </summary>
        public double? ScaleTemperature(double? celsius, string scale)
        {
            if (celsius == null)
                return null;
            return scale == "F" ? TemperatureConverter.ToFahrenheit(celsius.Value) : Math.Round(celsius.Value * 2, MidpointRounding.AwayFromZero) / 2.0;
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, HomeUrl + "session"))
            {
                request.Headers.Add("Authorization", "Basic " + Data.AccessToken);
                var session = JObject.Parse(await Send(request, cancellationToken));
                _userId = (string)session["userid"];
                _transportUrl = ((string)session["urls"]?["transport_url"])?.TrimEnd('/');
            }

            _devices.Clear();
            foreach (NestClientVariable variable in Variables.OfType<NestClientVariable>())
            {
                string key = variable.GetActualID();
                if (key == null || _devices.ContainsKey(key))
                    continue;
                if (key.StartsWith("device."))
                    _devices[key] = new NestThermostat(this, key);
                else if (key.StartsWith("structure."))
                    _devices[key] = new NestStructure(this, key);
                else if (key.StartsWith("kryptonite."))
                    _devices[key] = new NestSensor(this, key);
                else if (key.StartsWith("quartz."))
                    _devices[key] = new NestCam(this, key, variable.GetCameraName());
            }
            foreach (NestClientVariable variable in Variables.OfType<NestClientVariable>())
                GetDevice(variable.GetActualID())?.Variables.Add(variable);

            await LoadObjects(cancellationToken);
        }

        protected override void OnConnected(EventArgs e)
        {
            base.OnConnected(e);
            foreach (var device in _devices.Values)
                device.OnConnected(e);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await LoadObjects(cancellationToken);
            await Task.Delay(5000, cancellationToken);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var nestVariable = (NestClientVariable)variable;
            var device = GetDevice(nestVariable.GetActualID()) ?? throw new Exception($"Nest has no device {nestVariable.Id}.");
            await device.SetAttribute(nestVariable.Attribute, value, cancellationToken);
            device.UpdateVariables();
        }

        /// <summary>
        /// Merges the given fields into one object of the account.
        /// </summary>
        public async Task PutData(string objectKey, JObject data, CancellationToken cancellationToken)
        {
            var body = new JObject
            {
                ["objects"] = new JArray(new JObject { ["object_key"] = objectKey, ["op"] = "MERGE", ["value"] = data })
            };
            using (var request = new HttpRequestMessage(HttpMethod.Post, _transportUrl + "/v5/put"))
            {
                request.Headers.Add("Authorization", "Basic " + Data.AccessToken);
                request.Content = new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");
                await Send(request, cancellationToken);
            }
        }

        /// <summary>
        /// Signs in to the camera service with the access token; the answer's cookie authorises
        /// the camera image requests.
        /// </summary>
        public async Task RefreshNestCamCookie(CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, CameraLoginUrl))
            {
                request.Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["access_token"] = Data.AccessToken ?? string.Empty });
                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    if (response.Headers.TryGetValues("Set-Cookie", out var cookies))
                        NestCamCookie = string.Join("; ", cookies.Select(x => x.Split(';')[0]));
                }
            }
        }

        async Task LoadObjects(CancellationToken cancellationToken)
        {
            foreach (var bucket in await AppLaunch(cancellationToken))
                GetDevice(bucket.Key.StartsWith("shared.") ? "device." + bucket.Key.Substring(7) : bucket.Key)?.LoadObjectData(bucket.Key, bucket.Value);
            foreach (var device in _devices.Values)
                device.UpdateVariables();
        }

        /// <summary>
        /// The account's objects by object key.
        /// </summary>
        async Task<Dictionary<string, JObject>> AppLaunch(CancellationToken cancellationToken)
        {
            var body = new JObject { ["known_bucket_types"] = new JArray(Buckets), ["known_bucket_versions"] = new JArray() };
            using (var request = new HttpRequestMessage(HttpMethod.Post, $"{HomeUrl}api/0.1/user/{_userId}/app_launch"))
            {
                request.Headers.Add("Authorization", "Basic " + Data.AccessToken);
                request.Content = new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");
                var json = JObject.Parse(await Send(request, cancellationToken));
                var buckets = new Dictionary<string, JObject>();
                foreach (JObject bucket in (json["updated_buckets"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                {
                    string key = (string)bucket["object_key"];
                    if (key != null && bucket["value"] is JObject value)
                        buckets[key] = value;
                }
                return buckets;
            }
        }

        /// <summary>
        /// Thermostats (device., named by their shared. object), temperature sensors (kryptonite.)
        /// and cameras (quartz.) become device objects with the object key as id.
        /// </summary>
        internal override async Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var buckets = await AppLaunch(cancellationToken);
            var list = new List<Device>();
            foreach (var bucket in buckets)
            {
                if (bucket.Key.StartsWith("device."))
                {
                    buckets.TryGetValue("shared." + bucket.Key.Substring(7), out var shared);
                    list.Add(new DeviceBuilder(bucket.Key) { Name = (string)shared?["name"] ?? "Nest Thermostat", SwitchType = SwitchType.Thermostat, IsTemperatureMeasurement = true, IsRelativeHumidityMeasurement = true, IsThermostatMode = true, IsThermostatHeatingSetpoint = true, IsThermostatCoolingSetpoint = true, IsThermostatOperatingState = true }.Build());
                }
                else if (bucket.Key.StartsWith("kryptonite."))
                    list.Add(new DeviceBuilder(bucket.Key) { Name = (string)bucket.Value["description"] ?? "Nest Temperature Sensor", IsTemperatureMeasurement = true, IsBattery = true }.Build());
                else if (bucket.Key.StartsWith("quartz."))
                    list.Add(new DeviceBuilder(bucket.Key) { Name = (string)bucket.Value["name"] ?? "Nest Cam", IsSwitch = true, IsVideoStream = true, SwitchType = SwitchType.Switch }.Build());
            }
            return list;
        }

        async Task<string> Send(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            using (var response = await Http.SendAsync(request, cancellationToken))
            {
                string text = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                return text;
            }
        }
    }
}
