using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Talks to the Nest web service with the account's access token: the session gives the user
    /// id and the transport URL; app_launch returns the account's objects (structure., device.,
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

        public HttpClient Http { get; }

        public string NestCamCookie { get; private set; }

        public new AlveMex.Data.NestClient Data => base.Data as AlveMex.Data.NestClient;

        public NestClient(AlveMex.Data.NestClient data) : base(data, new NestClientVariableGenerator())
        {
            Http = HttpClientManager.Get(false, true, false, null, true, noReUsePool: true);
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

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
            foreach (var device in _devices.Values)
                device.OnConnected(EventArgs.Empty);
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
            GetDevice(objectKey.StartsWith("shared.") ? "device." + objectKey.Substring(7) : objectKey)?.LoadObjectData(objectKey, data);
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
            var body = new JObject { ["known_bucket_types"] = new JArray(Buckets), ["known_bucket_versions"] = new JArray() };
            using (var request = new HttpRequestMessage(HttpMethod.Post, $"{HomeUrl}api/0.1/user/{_userId}/app_launch"))
            {
                request.Headers.Add("Authorization", "Basic " + Data.AccessToken);
                request.Content = new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");
                var json = JObject.Parse(await Send(request, cancellationToken));
                foreach (JObject bucket in (json["updated_buckets"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                {
                    string key = (string)bucket["object_key"];
                    if (key != null && bucket["value"] is JObject value)
                        GetDevice(key.StartsWith("shared.") ? "device." + key.Substring(7) : key)?.LoadObjectData(key, value);
                }
            }
            foreach (var device in _devices.Values)
                device.UpdateVariables();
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
