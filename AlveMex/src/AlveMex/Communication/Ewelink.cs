using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// eWeLink switches and plugs. The account signs in to the cloud with Username and Password
    /// (the cloud names the account's region), which lists the devices with their state and key
    /// and takes their changes. Each variable names its device by id, key and model (uiid); a
    /// device with local access is driven on the local network through its zeroconf API (port
    /// 8081, host eWeLink_&lt;id&gt;.local), the data AES-encrypted with the device key
    /// (EwelinkCrypto).
    /// </summary>
    class Ewelink : BaseDeviceSource
    {
        const int LocalPort = 8081;
        const string AppID = "YOUR_APP_ID";
        const string AppSecret = "YOUR_APP_SECRET";

        readonly HttpClient _http;
        readonly Dictionary<string, EwelinkDevice> _devices = new Dictionary<string, EwelinkDevice>();
        int _sequence;
        string _accessToken;

        string Region { get { return GetSetting(nameof(Region)) ?? "us"; } set { SetSetting(nameof(Region), value); } }

        string ApiUrl => Region == "cn" ? "https://cn-apia.coolkit.cn" : $"https://{Region}-apia.coolkit.cc";

        public new AlveMex.Data.Ewelink Data => base.Data as AlveMex.Data.Ewelink;

        public Ewelink(AlveMex.Data.Ewelink data) : base(data, new EwelinkVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source) => false;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new EwelinkVariable(data as AlveMex.Data.EwelinkVariable);
        }

        static EwelinkDevice CreateDevice(string id, string key, EwelinkUiid uiid)
        {
            switch (uiid)
            {
                case EwelinkUiid.Socket:
                case EwelinkUiid.Switch:
                case EwelinkUiid.SwitchChange:
                    return new SwitchDevice(id, key, uiid);
                case EwelinkUiid.Socket2:
                case EwelinkUiid.Switch2:
                    return new SwitchOutlet(id, key, uiid, 2);
                case EwelinkUiid.Socket3:
                case EwelinkUiid.Switch3:
                    return new SwitchOutlet(id, key, uiid, 3);
                case EwelinkUiid.Socket4:
                case EwelinkUiid.Switch4:
                    return new SwitchOutlet(id, key, uiid, 4);
                case EwelinkUiid.SocketPower:
                case EwelinkUiid.PowerDetectionSocket:
                    return new SwitchPower(id, key, uiid);
                case EwelinkUiid.Sensors:
                    return new EnvironmentSensor(id, key, uiid);
                case EwelinkUiid.SledBulb:
                    return new SledBulbDevice(id, key, uiid);
                case EwelinkUiid.Diffuser:
                    return new LightAndFanDevice(id, key, uiid);
                case EwelinkUiid.FanLight:
                    return new FanLightDevice(id, key, uiid);
                case EwelinkUiid.LedStrip:
                    return new LedStripDevice(id, key, uiid);
                case EwelinkUiid.Doors:
                    return new BatteryContactState(id, key, uiid);
                case EwelinkUiid.ZigbeeTemperatureHumidity:
                    return new SensorDevice(id, key, uiid);
                default:
                    return null;
            }
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            _devices.Clear();
            foreach (EwelinkVariable variable in Variables.OfType<EwelinkVariable>())
            {
                if (string.IsNullOrEmpty(variable.Id))
                    continue;
                if (!_devices.TryGetValue(variable.Id, out var device))
                {
                    device = CreateDevice(variable.Id, variable.Key, (EwelinkUiid)variable.Uiid);
                    if (device == null)
                        continue;
                    _devices.Add(variable.Id, device);
                }
                device.Variables.Add(variable);
            }
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            // Without an account only the devices with local access are driven.
            if (!string.IsNullOrEmpty(Data.Username))
                await Login(cancellationToken);
            await Refresh(cancellationToken);
        }

        /// <summary>
        /// The body is signed with the app secret; an account of another region is answered with
        /// error 10004 and its region, where the sign-in is sent again.
        /// </summary>
        async Task Login(CancellationToken cancellationToken)
        {
            var body = new JObject { ["password"] = Data.Password };
            if (Data.Username.Contains("@"))
                body["email"] = Data.Username;
            else
                body["phoneNumber"] = Data.Username;
            string text = body.ToString(Newtonsoft.Json.Formatting.None);
            string sign;
            using (var hmac = new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes(AppSecret)))
                sign = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));

            var data = await CallCloud(HttpMethod.Post, "/v2/user/login", body, "Sign " + sign, cancellationToken);
            if (data?["at"] == null && data?["region"] != null && (string)data["region"] != Region)
            {
                Region = (string)data["region"];
                data = await CallCloud(HttpMethod.Post, "/v2/user/login", body, "Sign " + sign, cancellationToken);
            }
            _accessToken = (string)data?["at"] ?? throw new EwelinkException("eWeLink sign-in failed", 0, data as JObject);
            Region = (string)data["region"] ?? Region;
        }

        /// <summary>
        /// Every answer carries error (0 = done) and data; 10004 (another region) hands its data
        /// back to the sign-in.
        /// </summary>
        async Task<JToken> CallCloud(HttpMethod method, string path, JObject body, string authorization, CancellationToken cancellationToken)
        {
            var json = await _http.SendJsonAsync(method, ApiUrl + path, body, new Dictionary<string, string> { ["X-CK-Appid"] = AppID, ["Authorization"] = authorization }, cancellationToken) as JObject;
            int error = (int?)json?["error"] ?? 0;
            if (error != 0 && error != 10004)
                throw new EwelinkException((string)json["msg"] ?? "eWeLink error " + error, error, json);
            return json?["data"];
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(5000, cancellationToken);
            await Refresh(cancellationToken);
        }

        async Task Refresh(CancellationToken cancellationToken)
        {
            var things = _accessToken == null ? null : await CallCloud(HttpMethod.Get, "/v2/device/thing?num=0", null, "Bearer " + _accessToken, cancellationToken);
            foreach (var item in (things?["thingList"] as JArray)?.Select(x => x["itemData"] as JObject).Where(x => x?["deviceid"] != null) ?? Enumerable.Empty<JObject>())
            {
                string id = (string)item["deviceid"];
                if (!_devices.TryGetValue(id, out var device))
                {
                    device = CreateDevice(id, (string)item["devicekey"], (EwelinkUiid)((int?)item["extra"]?["uiid"] ?? 0));
                    if (device == null)
                        continue;
                    _devices.Add(id, device);
                }
                device.Name = (string)item["name"];
                if (item["params"] is JObject state)
                    device.LoadState(state);
                device.UpdateVariables();
            }

            foreach (var device in _devices.Values.Where(x => x.LocalAccess))
            {
                var state = await SendLocal(device, "info", new JObject(), cancellationToken);
                if (state != null)
                    device.LoadState(state);
                device.UpdateVariables();
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var ewelinkVariable = (EwelinkVariable)variable;
            if (!_devices.TryGetValue(ewelinkVariable.Id, out var device))
                throw new NotSupportedException();

            if (device.LocalAccess)
            {
                var parameters = device.GetLocalChangeRequestParams(device.DeviceId, ewelinkVariable.Channel, ewelinkVariable.Attribute, value);
                await SendLocal(device, ewelinkVariable.Attribute, parameters, cancellationToken);
            }
            else
            {
                var parameters = device.GetChangeRequestParams(device.DeviceId, ewelinkVariable.Channel, ewelinkVariable.Attribute, value);
                await CallCloud(HttpMethod.Post, "/v2/device/thing/status", new JObject { ["type"] = 1, ["id"] = device.DeviceId, ["params"] = parameters }, "Bearer " + _accessToken, cancellationToken);
            }
            device.OnSuccessfulChangeRequest(device.DeviceId, ewelinkVariable.Channel, ewelinkVariable.Attribute, value);
            device.UpdateVariables();
        }

        /// <summary>
        /// POSTs to /zeroconf/&lt;command&gt;; the answer's error is 0 when done, and its data (encrypted
        /// with the answer's iv) is the device state.
        /// </summary>
        async Task<JObject> SendLocal(EwelinkDevice device, string command, JObject data, CancellationToken cancellationToken)
        {
            EwelinkCrypto.EncryptData(data.ToString(Newtonsoft.Json.Formatting.None), device.DeviceKey, out string encrypted, out string iv);
            var body = new JObject
            {
                ["sequence"] = (++_sequence).ToString(),
                ["deviceid"] = device.DeviceId,
                ["selfApikey"] = "123",
                ["iv"] = iv,
                ["encrypt"] = true,
                ["data"] = encrypted
            };

            using (var content = new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json"))
            using (var response = await _http.PostAsync($"http://eWeLink_{device.DeviceId}.local:{LocalPort}/zeroconf/{command}", content, cancellationToken))
            {
                var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                int error = (int?)json["error"] ?? 0;
                if (error != 0)
                    throw new EwelinkException("eWeLink error " + error, error, json);
                string answer = (string)json["data"];
                if (string.IsNullOrEmpty(answer))
                    return null;
                if (json["iv"] != null)
                    answer = EwelinkCrypto.DecryptData(answer, device.DeviceKey, (string)json["iv"]);
                return JObject.Parse(answer);
            }
        }

        internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            return Task.FromResult<IEnumerable<Device>>(_devices.Values.SelectMany(x => x.CreateDeviceObjects()).ToList());
        }
    }
}
