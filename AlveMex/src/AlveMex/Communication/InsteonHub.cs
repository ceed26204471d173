using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
    /// Insteon devices and scenes of a hub account. User name and password are traded for tokens
    /// (kept in the device settings); the account's devices and scenes are listed, and each
    /// request to a device is a command (on, off, get_status, set_heat_to …) whose result is
    /// polled until the hub has answered.
    /// </summary>
    internal class InsteonHub : BaseDeviceSource
    {
        const string ApiUrl = "https://graph.api.Insteon.com";
        const string ApiKey = "YOUR_API_KEY";

        readonly HttpClient _http;
        readonly Dictionary<string, InsteonDevice> _devices = new Dictionary<string, InsteonDevice>();
        readonly Dictionary<string, InsteonScene> _scenes = new Dictionary<string, InsteonScene>();
        string _accessToken;

        string RefreshToken { get { return GetSetting(nameof(RefreshToken)); } set { SetSetting(nameof(RefreshToken), value); } }

        public new AlveMex.Data.InsteonHub Data => base.Data as AlveMex.Data.InsteonHub;

        public InsteonHub(AlveMex.Data.InsteonHub data) : base(data, new InsteonVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source) => Data.Username == ((InsteonHub)source).Data.Username;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new InsteonVariable(data as AlveMex.Data.InsteonVariable);
        }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(RefreshToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new UsernameAndPasswordRequestedEventArgs
            {
                Title = Data.Description,
                UsernameCodeHandler = async (username, password, cancellationToken) =>
                {
                    await RequestTokens(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = username, ["password"] = password }, cancellationToken);
                    Data.Username = username;
                }
            };
        }

        async Task RequestTokens(Dictionary<string, string> form, CancellationToken cancellationToken)
        {
            form["client_id"] = ApiKey;
            var json = await _http.RequestTokensAsync(ApiUrl + "/api/v2/oauth2/token", form, null, () => RefreshToken = null, cancellationToken);
            _accessToken = (string)json["access_token"];
            RefreshToken = (string)json["refresh_token"] ?? RefreshToken;
            Settings.DeviceSettings.Save();
        }

        Task<JToken> Call(HttpMethod method, string path, JObject body, CancellationToken cancellationToken)
        {
            return _http.SendJsonAsync(method, ApiUrl + path, body, new Dictionary<string, string> { ["Authentication"] = "APIKey " + ApiKey, ["Authorization"] = "Bearer " + _accessToken }, cancellationToken);
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();
            AttachVariables();
        }

        void AttachVariables()
        {
            foreach (var device in _devices.Values)
                device.Variables.Clear();
            foreach (var variable in Variables.OfType<InsteonVariable>().Where(x => x.Category == InsteonCategory.device && x.Identifier != null))
            {
                if (!_devices.TryGetValue(variable.Identifier, out var device))
                    _devices.Add(variable.Identifier, device = new InsteonDevice(variable.Identifier));
                device.Variables.Add(variable);
            }
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            await RequestTokens(new Dictionary<string, string> { ["grant_type"] = "refresh_token", ["refresh_token"] = RefreshToken }, cancellationToken);

            var devices = await Call(HttpMethod.Get, "/api/v2/devices?properties=all", null, cancellationToken);
            foreach (JObject item in (devices?["DeviceList"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string id = (string)item["DeviceID"];
                if (!_devices.TryGetValue(id, out var device))
                    _devices.Add(id, device = new InsteonDevice(id));
                device.Initialize((string)item["DeviceName"], (string)item["InsteonID"], (int?)item["DevCat"] ?? 0, (int?)item["SubCat"] ?? 0, (int?)item["IconID"] ?? 0, (string)item["HouseID"]);
            }

            var scenes = await Call(HttpMethod.Get, "/api/v2/scenes?properties=all", null, cancellationToken);
            _scenes.Clear();
            foreach (JObject item in (scenes?["SceneList"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                _scenes[(string)item["SceneID"]] = new InsteonScene((string)item["SceneID"], (string)item["SceneName"], (string)item["HouseID"]);
        }

        /// <summary>
        /// A device whose variables report status is asked for it at most once a minute.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(5000, cancellationToken);
            foreach (var device in _devices.Values.Where(x => x.Variables.Any(v => v.providesStatus()) && DateTime.Now.Subtract(x.StatusCommandsSent).TotalSeconds > 60).ToList())
            {
                device.StatusCommandsSent = DateTime.Now;
                LoadStatus(device, await SendCommand(new JObject { ["command"] = "get_status", ["device_id"] = device.DeviceID }, cancellationToken), Data.TemperatureScale);
            }
        }

        /// <summary>
        /// Each key of a status answer (level, ambient, heat_point, mode …) is the attribute of
        /// the device's variables of that name; temperatures are in the hub's scale.
        /// </summary>
        internal static void LoadStatus(InsteonDevice device, JObject response, string temperatureScale)
        {
            foreach (var variable in device.Variables.Where(x => x.Attribute != null))
            {
                var value = response?[variable.Attribute];
                if (value != null && value.Type != JTokenType.Null)
                    variable.SetVariable(Convert.ToString(((JValue)value).Value, CultureInfo.InvariantCulture), variable.Attribute == "ambient" || variable.Attribute.EndsWith("_point") ? temperatureScale : null);
            }
        }

        /// <summary>
        /// Posts a command and polls its state until the hub has answered; a failed command
        /// throws, a done one gives its response.
        /// </summary>
        async Task<JObject> SendCommand(JObject command, CancellationToken cancellationToken)
        {
            var answer = await Call(HttpMethod.Post, "/api/v2/commands", command, cancellationToken);
            for (int i = 0; i < 20 && (string)answer?["status"] == "pending"; i++)
            {
                await Task.Delay(500, cancellationToken);
                answer = await Call(HttpMethod.Get, "/api/v2/commands/" + (string)answer["id"], null, cancellationToken);
            }
            if ((string)answer?["status"] != "succeeded")
                throw new DeviceException($"Insteon command {(string)command["command"]} {(string)answer?["status"] ?? "failed"}");
            return answer["response"] as JObject;
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var insteonVariable = (InsteonVariable)variable;
            var command = new JObject();
            if (insteonVariable.Category == InsteonCategory.device)
                command["device_id"] = insteonVariable.Identifier;
            else
                command[insteonVariable.Category == InsteonCategory.scene ? "scene_id" : "room_id"] = insteonVariable.Identifier;

            switch (insteonVariable.Attribute)
            {
                case "heat_point":
                case "cool_point":
                    command["command"] = insteonVariable.Attribute == "heat_point" ? "set_heat_to" : "set_cool_to";
                    command["temp"] = double.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "mode":
                    command["command"] = value;
                    break;
                case "fan":
                    command["command"] = value == "on" ? "fan_on" : "fan_auto";
                    break;
                default:
                    // A level (or a scene's on/off): 0 or "off" turns off.
                    bool off = value == "0" || value == "off" || value == "false";
                    command["command"] = off ? "off" : "on";
                    if (!off && insteonVariable.Attribute == "level" && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double level))
                        command["level"] = (int)Math.Round(level);
                    break;
            }

            await SendCommand(command, cancellationToken);
            if (insteonVariable.Attribute != null)
                variable.SetVariable(value);
        }

        /// <summary>
        /// Each device is a light (with its level), a thermostat, a garage door or a switch by
        /// its category; each scene is a scene. Ids are the hub's device and scene ids.
        /// </summary>
        internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<Device>();
            foreach (var device in _devices.Values.Where(x => x.DeviceName != null))
            {
                var builder = new DeviceBuilder(device.DeviceID) { Name = device.DeviceName };
                if (device.IsThermostat)
                {
                    builder.SwitchType = SwitchType.Thermostat;
                    builder.IsTemperatureMeasurement = builder.IsRelativeHumidityMeasurement = builder.IsThermostatMode = builder.IsThermostatFanMode = builder.IsThermostatHeatingSetpoint = builder.IsThermostatCoolingSetpoint = true;
                }
                else if (device.IsGarageDoor)
                    builder.IsDoorControl = true;
                else
                {
                    builder.IsSwitch = true;
                    builder.IsSwitchLevel = device.IsLight;
                    builder.SwitchType = device.IsLight && !device.IsFan ? SwitchType.Light : device.IsLoadController ? SwitchType.Outlet : SwitchType.Switch;
                }
                list.Add(builder.Build());
            }
            foreach (var scene in _scenes.Values)
                list.Add(new SceneBuilder(scene.SceneID) { Name = scene.SceneName, IsScene = true }.Build());
            return Task.FromResult<IEnumerable<Device>>(list);
        }
    }
}
