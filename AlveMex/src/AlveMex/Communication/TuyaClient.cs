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
    /// Tuya and Smart Life devices. The account signs in with Username, Password and CountryCode
    /// for its app (App); the token names the account's region, where the devices are discovered
    /// with their state and controlled by skill requests (turnOnOff, brightnessSet,
    /// colorTemperatureSet, colorSet, temperatureSet, startStop). Temperatures are divided by
    /// TemperatureDivisor.
    /// </summary>
    internal class TuyaClient : BaseDeviceSource
    {
        readonly HttpClient _http;

        /// <summary>
        /// The last discovery answer of each device, by id.
        /// </summary>
        readonly Dictionary<string, JObject> _devices = new Dictionary<string, JObject>();
        string _accessToken;

        public new AlveMex.Data.TuyaClient Data => base.Data as AlveMex.Data.TuyaClient;

        public TuyaClient(AlveMex.Data.TuyaClient data) : base(data, new TuyaVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        string ApiUrl => $"https://px1.tuya{Data.Region.ToString().ToLowerInvariant()}.com/homeassistant";

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable && !string.IsNullOrEmpty(Data.Username);

        public override bool CanMerge(BaseDeviceSource source) => Data.Username == ((TuyaClient)source).Data.Username && Data.App == ((TuyaClient)source).Data.App;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new TuyaDeviceVariable(data as AlveMex.Data.TuyaVariable);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            var answer = await _http.SendJsonAsync(HttpMethod.Post, ApiUrl + "/auth.do", new Dictionary<string, string>
            {
                ["userName"] = Data.Username,
                ["password"] = Data.Password,
                ["countryCode"] = Data.CountryCode ?? string.Empty,
                ["bizType"] = Data.App == TuyaApp.SmartLife ? "smart_life" : "tuya",
                ["from"] = "tuya"
            }, null, cancellationToken);
            if ((string)answer?["responseStatus"] == "error")
                throw new DeviceException((string)answer["errorMsg"]);
            _accessToken = (string)answer?["access_token"];

            // The token's prefix names the account's region.
            var region = GetRegion(_accessToken);
            if (region.HasValue && region != Data.Region)
                Data.Region = region.Value;
            await Refresh(cancellationToken);
        }

        internal static TuyaRegion? GetRegion(string token)
        {
            switch (token?.Length >= 2 ? token.Substring(0, 2) : null)
            {
                case "AY":
                    return TuyaRegion.CN;
                case "EU":
                    return TuyaRegion.EU;
                case "IN":
                    return TuyaRegion.IN;
                case "AZ":
                    return TuyaRegion.US;
                default:
                    return null;
            }
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(20000, cancellationToken);
            await Refresh(cancellationToken);
        }

        async Task<JToken> Skill(string nameSpace, string name, JObject payload, CancellationToken cancellationToken)
        {
            payload["accessToken"] = _accessToken;
            var answer = await _http.SendJsonAsync(HttpMethod.Post, ApiUrl + "/skill", new JObject
            {
                ["header"] = new JObject { ["name"] = name, ["namespace"] = nameSpace, ["payloadVersion"] = 1 },
                ["payload"] = payload
            }, null, cancellationToken);
            if ((string)answer?["header"]?["code"] != "SUCCESS")
                throw new DeviceException((string)answer?["header"]?["msg"] ?? "Tuya: " + name + " failed");
            return answer["payload"];
        }

        async Task Refresh(CancellationToken cancellationToken)
        {
            var payload = await Skill("discovery", "Discovery", new JObject(), cancellationToken);
            foreach (JObject device in (payload?["devices"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                _devices[(string)device["id"]] = device;

            foreach (var variable in Variables.OfType<TuyaDeviceVariable>())
            {
                _devices.TryGetValue(variable.GetIdentifier() ?? string.Empty, out var device);
                string value = ReadAttribute(device, variable.GetAttribute(), Data.TemperatureDivisor);
                if (value != null)
                {
                    variable.SetVariable(value);
                    variable.SetLastUpdated(DateTime.Now);
                }
                else
                    variable.ResetVariable();
            }
        }

        /// <summary>
        /// Reads one value of a discovered device: state as "true"/"false" (a cover's "stop" as
        /// is), brightness (0–255) in percent, color as hex from hue/saturation/brightness, and
        /// temperatures divided by the divisor.
        /// </summary>
        internal static string ReadAttribute(JObject device, string attribute, int temperatureDivisor)
        {
            var data = device?["data"];
            if (data == null || attribute == null)
                return null;
            switch (attribute)
            {
                case "state":
                    var state = (string)data["state"];
                    if (state == null)
                        return null;
                    return state == "1" || state.Equals("true", StringComparison.OrdinalIgnoreCase) ? "true" : state == "0" || state.Equals("false", StringComparison.OrdinalIgnoreCase) ? "false" : state;
                case "brightness":
                    var brightness = (double?)data["brightness"];
                    return brightness.HasValue ? Math.Round(brightness.Value * 100 / 255).ToString(CultureInfo.InvariantCulture) : null;
                case "color":
                    var color = data["color"];
                    if (color == null)
                        return null;
                    return ColorConverter.HsvToHex(((double?)color["hue"] ?? 0) / 360, ((double?)color["saturation"] ?? 0) / 255, ((double?)color["brightness"] ?? 255) / 255);
                case "temperature":
                case "current_temperature":
                    var temperature = (double?)data[attribute];
                    return temperature.HasValue ? (temperature.Value / Math.Max(temperatureDivisor, 1)).ToString(CultureInfo.InvariantCulture) : null;
                default:
                    var value = data[attribute];
                    return value is JValue plain && plain.Type != JTokenType.Null ? Convert.ToString(plain.Value, CultureInfo.InvariantCulture) : null;
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var tuyaVariable = (TuyaDeviceVariable)variable;
            var payload = new JObject { ["devId"] = tuyaVariable.GetIdentifier() };
            string name;
            switch (tuyaVariable.GetAttribute())
            {
                case "state" when value == "stop":
                    name = "startStop";
                    payload["value"] = 0;
                    break;
                case "state":
                case null:
                    // A scene is run by turning it on.
                    name = "turnOnOff";
                    payload["value"] = tuyaVariable.GetAttribute() == null || value == "true" ? 1 : 0;
                    break;
                case "brightness":
                    name = "brightnessSet";
                    payload["value"] = (int)Math.Round(double.Parse(value, CultureInfo.InvariantCulture) * 255 / 100);
                    break;
                case "color_temp":
                    name = "colorTemperatureSet";
                    payload["value"] = (int)Math.Round(double.Parse(value, CultureInfo.InvariantCulture));
                    break;
                case "color":
                    ColorConverter.HexToHsv(value, out double h, out double s, out double v);
                    name = "colorSet";
                    payload["color"] = new JObject { ["hue"] = Math.Round(h * 360), ["saturation"] = Math.Round(s * 255), ["brightness"] = Math.Round(v * 255) };
                    break;
                case "temperature":
                    name = "temperatureSet";
                    payload["value"] = double.Parse(value, CultureInfo.InvariantCulture) * Math.Max(Data.TemperatureDivisor, 1);
                    break;
                default:
                    throw new NotSupportedException($"{tuyaVariable.GetAttribute()} is read-only.");
            }
            await Skill("control", name, payload, cancellationToken);
            if (tuyaVariable.GetAttribute() != null)
                variable.SetVariable(value);
        }

        /// <summary>
        /// Each discovered device is a device with the capabilities of its state; a scene is a
        /// scene.
        /// </summary>
        internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<Device>();
            foreach (var device in _devices.Values)
            {
                string id = (string)device["id"], name = (string)device["name"], type = (string)device["dev_type"];
                var data = device["data"];
                if (type == "scene")
                {
                    list.Add(new SceneBuilder(id) { Name = name, IsScene = true }.Build());
                    continue;
                }
                list.Add(new DeviceBuilder(id)
                {
                    Name = name,
                    IsWindowShade = type == "cover",
                    IsSwitch = type != "cover" && data?["state"] != null,
                    IsSwitchLevel = data?["brightness"] != null,
                    IsColorTemperature = data?["color_temp"] != null,
                    IsColorControl = data?["color"] != null,
                    IsTemperatureMeasurement = data?["current_temperature"] != null,
                    IsRelativeHumidityMeasurement = data?["humidity"] != null,
                    IsThermostatHeatingSetpoint = type == "climate" && data?["temperature"] != null,
                    IsThermostatMode = type == "climate",
                    SwitchType = type == "light" ? SwitchType.Light : type == "climate" ? SwitchType.Thermostat : SwitchType.Switch
                }.Build());
            }
            return Task.FromResult<IEnumerable<Device>>(list);
        }
    }
}
