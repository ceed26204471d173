using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Talks to the Wink cloud API: the account's devices and light groups are read from
    /// users/me/wink_devices and groups (each filled by WinkDevice/WinkGroup.LoadJson), a value is
    /// sent as the device's or group's desired_state, and a scene is activated.
    /// </summary>
    internal class WinkHub : BaseDeviceSource
    {
        const string ApiUrl = "https://api.wink.com/";

        readonly HttpClient _http;

        /// <summary>
        /// Devices by "{device type}s/{id}" and groups by "groups/{id}".
        /// </summary>
        readonly Dictionary<string, WinkDevice> _devices = new Dictionary<string, WinkDevice>();

        public new AlveMex.Data.WinkHub Data => base.Data as AlveMex.Data.WinkHub;

        private string AccessToken
        {
            get { return GetSetting(nameof(AccessToken)); }
            set { SetSetting(nameof(AccessToken), value); }
        }

        public WinkHub(AlveMex.Data.WinkHub data) : base(data, new WinkVariableGenerator())
        {
            _http = HttpClientManager.Get(false, true, false, null, true);
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source)
        {
            return Data.UserId == ((WinkHub)source).Data.UserId;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new WinkVariable(data as AlveMex.Data.WinkVariable);
        }

        /// <summary>
        /// Temperatures arrive in Celsius and are shown in the reading's units.
        /// </summary>
        public static bool IsTemperature(string attribute)
        {
            switch (attribute)
            {
                case "temperature":
                case "max_set_point":
                case "min_set_point":
                    return true;
            }
            return false;
        }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(AccessToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new UsernameAndPasswordRequestedEventArgs
            {
                Title = "Wink",
                UsernameCodeHandler = Login
            };
        }

        async Task Login(string username, string password, CancellationToken cancellationToken)
        {
            var body = new JObject { ["grant_type"] = "password", ["email"] = username, ["password"] = password };
            var json = await Send(HttpMethod.Post, "oauth2/token", body, cancellationToken) as JObject;
            string token = (string)json?["access_token"] ?? (string)json?["data"]?["access_token"];
            if (string.IsNullOrEmpty(token))
                throw new Exception("Invalid user name or password.");
            AccessToken = token;
            Settings.DeviceSettings.Save();
            var me = await Send(HttpMethod.Get, "users/me", null, cancellationToken) as JObject;
            Data.UserId = (string)me?["data"]?["user_id"] ?? Data.UserId;
            deviceService.OnDeviceSettingsChanged(EventArgs.Empty);
        }

        protected override Task Connect(CancellationToken cancellationToken)
        {
            _devices.Clear();
            foreach (WinkVariable variable in Variables.OfType<WinkVariable>())
            {
                string key;
                if (variable.ControlType == AlveMex.Data.WinkControlType.Group)
                    key = "groups/" + variable.GroupID;
                else if (variable.ControlType == AlveMex.Data.WinkControlType.Device)
                    key = variable.DeviceType + "s/" + variable.DeviceID;
                else
                    continue;

                if (!_devices.TryGetValue(key, out var device))
                {
                    device = variable.ControlType == AlveMex.Data.WinkControlType.Group
                        ? new WinkGroup(this, variable.GroupID)
                        : new WinkDevice(this, variable.DeviceID);
                    _devices[key] = device;
                }
                device.Variables.Add(variable);
            }
            return Task.CompletedTask;
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            var devices = await Send(HttpMethod.Get, "users/me/wink_devices", null, cancellationToken) as JObject;
            foreach (JObject json in (devices?["data"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string type = (string)json["object_type"];
                if (type != null && _devices.TryGetValue(type + "s/" + (string)json["object_id"], out var device))
                {
                    device.SetPubnubChannel((string)json["subscription"]?["pubnub"]?["channel"]);
                    device.LoadJson(json);
                }
            }
            foreach (var group in _devices.Where(x => x.Value is WinkGroup))
            {
                var json = await Send(HttpMethod.Get, group.Key, null, cancellationToken) as JObject;
                if (json?["data"] is JObject data)
                    group.Value.LoadJson(data);
            }
            await Task.Delay(5000, cancellationToken);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var winkVariable = (WinkVariable)variable;
            if (winkVariable.ControlType == AlveMex.Data.WinkControlType.Scene)
            {
                await Send(HttpMethod.Post, $"scenes/{winkVariable.SceneID}/activate", new JObject(), cancellationToken);
                return;
            }

            JToken state;
            if (winkVariable.Attribute == "color_hsb")
            {
                ColorConverter.HexToHsv(value, out double hue, out double saturation, out double brightness);
                state = new JObject { ["color_model"] = "hsb", ["hue"] = hue, ["saturation"] = saturation };
            }
            else if (bool.TryParse(value, out bool boolValue))
                state = new JObject { [winkVariable.Attribute] = boolValue };
            else if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                state = new JObject { [winkVariable.Attribute] = IsTemperature(winkVariable.Attribute) && winkVariable.Unit != "C" ? TemperatureConverter.ToCelsius(number) : number };
            else
                state = new JObject { [winkVariable.Attribute] = value };

            if (winkVariable.ControlType == AlveMex.Data.WinkControlType.Group)
                await Send(HttpMethod.Post, $"groups/{winkVariable.GroupID}/activate", new JObject { ["desired_state"] = state }, cancellationToken);
            else
                await Send(HttpMethod.Put, $"{winkVariable.DeviceType}s/{winkVariable.DeviceID}/desired_state", new JObject { ["desired_state"] = state }, cancellationToken);
            winkVariable.SetVariable(value);
        }

        /// <summary>
        /// The account's devices ("{object type}:{id}", their capabilities read from the keys of
        /// their last reading), light groups ("group:{id}", members by device id) and scenes
        /// ("scene:{id}").
        /// </summary>
        internal override async Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<AlveMex.Data.Device>();
            var devices = await Send(HttpMethod.Get, "users/me/wink_devices", null, cancellationToken) as JObject;
            foreach (JObject json in (devices?["data"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                list.Add(CreateDeviceObject(json));

            var groups = await Send(HttpMethod.Get, "users/me/groups", null, cancellationToken) as JObject;
            foreach (JObject json in (groups?["data"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var members = (json["members"] as JArray)?.OfType<JObject>().Select(x => (string)x["object_type"] + ":" + (string)x["object_id"]).ToList() ?? new List<string>();
                var group = new GroupBuilder("group:" + (string)json["group_id"]) { Name = (string)json["name"], MembersNew = members };
                SetCapabilities(group, json["reading_aggregation"] as JObject);
                list.Add(group.Build());
            }

            var scenes = await Send(HttpMethod.Get, "users/me/scenes", null, cancellationToken) as JObject;
            foreach (JObject json in (scenes?["data"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                list.Add(new SceneBuilder("scene:" + (string)json["scene_id"]) { Name = (string)json["name"], IsScene = true }.Build());
            return list;
        }

        /// <summary>
        /// One device of users/me/wink_devices: its id is "{object_type}:{object_id}".
        /// </summary>
        internal static AlveMex.Data.Device CreateDeviceObject(JObject json)
        {
            string type = (string)json["object_type"];
            var builder = new DeviceBuilder(type + ":" + (string)json["object_id"]) { Name = (string)json["name"] };
            SetCapabilities(builder, json["last_reading"] as JObject);
            if (type == "garage_door")
            {
                builder.IsWindowShade = false;
                builder.IsDoorControl = true;
            }
            return builder.Build();
        }

        /// <summary>
        /// Each reading the generator reads marks the capability it serves.
        /// </summary>
        static void SetCapabilities(AutoGenObject builder, JObject reading)
        {
            bool Has(string name) => reading?[name] != null;

            builder.IsSwitch = Has("powered");
            builder.IsSwitchLevel = Has("brightness");
            builder.IsColorTemperature = Has("color_temperature");
            builder.IsColorControl = Has("hue") && Has("saturation");
            builder.IsLock = Has("locked");
            builder.IsContactSensor = Has("opened");
            builder.IsMotionSensor = Has("motion");
            builder.IsPresenceSensor = Has("occupied");
            builder.IsWaterSensor = Has("liquid_detected");
            builder.IsCarbonMonoxideDetector = Has("co_detected");
            builder.IsSmokeDetector = Has("smoke_detected");
            builder.IsAccelerationSensor = Has("vibration");
            builder.IsSoundSensor = Has("loudness");
            builder.IsTemperatureMeasurement = Has("temperature");
            builder.IsRelativeHumidityMeasurement = Has("humidity");
            builder.IsBattery = Has("battery");
            builder.IsWindowShade = Has("position");
            builder.IsThermostatMode = Has("mode");
            builder.IsThermostatFanMode = Has("fan_mode");
            builder.IsThermostatCoolingSetpoint = Has("max_set_point");
            builder.IsThermostatHeatingSetpoint = Has("min_set_point");
        }

        async Task<JToken> Send(HttpMethod method, string path, JObject content, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(method, ApiUrl + path))
            {
                if (!string.IsNullOrEmpty(AccessToken))
                    request.Headers.Add("Authorization", "Bearer " + AccessToken);
                if (content != null)
                    request.Content = new StringContent(content.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");

                using (var response = await _http.SendAsync(request, cancellationToken))
                {
                    string text = await response.Content.ReadAsStringAsync();
                    response.EnsureSuccessStatusCode();
                    return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
                }
            }
        }
    }
}
