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
    /// ecobee thermostats of an account signed in through the ecobee authorization page (the
    /// tokens are kept in the device settings). The thermostats are read with their runtime,
    /// settings, events, program, equipment status and remote sensors (temperatures in tenths of
    /// a degree Fahrenheit); a change is sent as a settings update or a hold function.
    /// </summary>
    internal class EcobeeThermostat : BaseDeviceSource
    {
        const string ApiUrl = "https://api.ecobee.com";
        const string ClientID = "YOUR_CLIENT_ID";
        const string RedirectURI = "http://oauth-redirect.example/oauth/ecobee";

        readonly HttpClient _http;

        /// <summary>
        /// The last answer for each thermostat, by identifier.
        /// </summary>
        readonly Dictionary<string, JObject> _thermostats = new Dictionary<string, JObject>();

        string AccessToken { get { return GetSetting(nameof(AccessToken)); } set { SetSetting(nameof(AccessToken), value); } }
        string RefreshToken { get { return GetSetting(nameof(RefreshToken)); } set { SetSetting(nameof(RefreshToken), value); } }

        public EcobeeThermostat(AlveMex.Data.EcobeeThermostat data) : base(data, new EcobeeVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source) => false;

        public override bool UseOAuthEditorForNewDevices => true;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new EcobeeThermostatVariable(data as AlveMex.Data.EcobeeThermostatVariable);
        }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(RefreshToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new AuthorizationRequestedEventArgs
            {
                DeviceDescription = Data.Description,
                Title = Name,
                OAuthUri = $"{ApiUrl}/authorize?response_type=code&client_id={ClientID}&redirect_uri={Uri.EscapeDataString(RedirectURI)}&scope=smartWrite",
                RedirectUri = RedirectURI,
                OAuthCodeHandler = (code, cancellationToken) => RequestTokens(new Dictionary<string, string> { ["grant_type"] = "authorization_code", ["code"] = code, ["redirect_uri"] = RedirectURI }, cancellationToken)
            };
        }

        async Task RequestTokens(Dictionary<string, string> form, CancellationToken cancellationToken)
        {
            form["client_id"] = ClientID;
            var json = await _http.RequestTokensAsync(ApiUrl + "/token", form, null, () => RefreshToken = null, cancellationToken);
            AccessToken = (string)json["access_token"];
            RefreshToken = (string)json["refresh_token"];
            Settings.DeviceSettings.Save();
        }

        Task<JToken> Call(HttpMethod method, string pathAndQuery, JObject body, CancellationToken cancellationToken)
        {
            return _http.SendJsonAsync(method, ApiUrl + pathAndQuery, body, new Dictionary<string, string> { ["Authorization"] = "Bearer " + AccessToken }, cancellationToken);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            await RequestTokens(new Dictionary<string, string> { ["grant_type"] = "refresh_token", ["refresh_token"] = RefreshToken }, cancellationToken);
            await Refresh(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(30000, cancellationToken);
            await Refresh(cancellationToken);
        }

        async Task Refresh(CancellationToken cancellationToken)
        {
            var selection = new JObject
            {
                ["selection"] = new JObject
                {
                    ["selectionType"] = "registered",
                    ["selectionMatch"] = "",
                    ["includeRuntime"] = true,
                    ["includeSettings"] = true,
                    ["includeEvents"] = true,
                    ["includeProgram"] = true,
                    ["includeEquipmentStatus"] = true,
                    ["includeSensors"] = true
                }
            };
            var answer = await Call(HttpMethod.Get, "/1/thermostat?json=" + Uri.EscapeDataString(selection.ToString(Newtonsoft.Json.Formatting.None)), null, cancellationToken);
            foreach (JObject thermostat in (answer?["thermostatList"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                _thermostats[(string)thermostat["identifier"]] = thermostat;

            foreach (var variable in Variables.OfType<EcobeeThermostatVariable>())
            {
                _thermostats.TryGetValue(variable.ThermostatID ?? string.Empty, out var thermostat);
                var value = ReadValue(thermostat, variable.RemoteSensorID, variable.Path);
                if (value is JArray array)
                    variable.SetVariable(array.Select(x => (string)x).ToArray());
                else if (value != null)
                    variable.SetVariable((string)value, IsTemperature(variable.Path) ? "F" : null);
                else
                    variable.ResetVariable();
            }
        }

        static bool IsTemperature(string path)
        {
            return path == EcobeeAttributes.Temperature || path == EcobeeAttributes.HeatingSetpoint || path == EcobeeAttributes.CoolingSetpoint;
        }

        /// <summary>
        /// Reads one value of a thermostat (or of its remote sensor) by the short names of
        /// EcobeeAttributes; any other path is a JSONPath into the thermostat. Temperatures come in
        /// tenths of a degree Fahrenheit.
        /// </summary>
        internal static JToken ReadValue(JObject thermostat, string remoteSensorId, string path)
        {
            if (thermostat == null)
                return null;

            if (!string.IsNullOrEmpty(remoteSensorId))
            {
                var sensor = (thermostat["remoteSensors"] as JArray)?.OfType<JObject>().FirstOrDefault(x => (string)x["id"] == remoteSensorId);
                string type = path == EcobeeAttributes.Humidity ? "humidity" : path;
                var reading = (string)(sensor?["capability"] as JArray)?.FirstOrDefault(x => (string)x["type"] == type)?["value"];
                if (reading != null && path == EcobeeAttributes.Temperature && double.TryParse(reading, NumberStyles.Float, CultureInfo.InvariantCulture, out double tenths))
                    return Tenths(tenths);
                return reading;
            }

            var hold = (thermostat["events"] as JArray)?.OfType<JObject>().FirstOrDefault(x => (bool?)x["running"] == true && (string)x["type"] == "hold");
            switch (path)
            {
                case EcobeeAttributes.Temperature:
                    return Tenths((double?)thermostat["runtime"]?["actualTemperature"]);
                case EcobeeAttributes.Humidity:
                    return thermostat["runtime"]?["actualHumidity"]?.ToString();
                case EcobeeAttributes.HeatingSetpoint:
                    return Tenths((double?)thermostat["runtime"]?["desiredHeat"]);
                case EcobeeAttributes.CoolingSetpoint:
                    return Tenths((double?)thermostat["runtime"]?["desiredCool"]);
                case EcobeeAttributes.FanMode:
                    return thermostat["runtime"]?["desiredFanMode"];
                case EcobeeAttributes.HvacMode:
                    return thermostat["settings"]?["hvacMode"];
                case EcobeeAttributes.OperatingState:
                    string equipment = (string)thermostat["equipmentStatus"] ?? string.Empty;
                    if (equipment.Contains("compCool"))
                        return "Cooling";
                    return equipment.Contains("heatPump") || equipment.Contains("auxHeat") ? "Heating" : "Idle";
                case EcobeeAttributes.HoldState:
                    if (hold == null)
                        return "NoHold";
                    // An indefinite hold is sent with an end years ahead.
                    return string.CompareOrdinal((string)hold["endDate"], "2035") >= 0 ? "PermanentHold" : "HoldUntil";
                case EcobeeAttributes.HoldEndTime:
                    return hold != null ? (string)hold["endDate"] + " " + (string)hold["endTime"] : null;
                case EcobeeAttributes.HoldActivity:
                    return (string)hold?["holdClimateRef"] ?? (string)thermostat["program"]?["currentClimateRef"];
                case EcobeeAttributes.HoldActivities:
                    return new JArray((thermostat["program"]?["climates"] as JArray)?.Select(x => (string)x["climateRef"]) ?? Enumerable.Empty<string>());
                case EcobeeAttributes.Occupancy:
                    return ReadValue(thermostat, (string)(thermostat["remoteSensors"] as JArray)?.FirstOrDefault(x => (string)x["type"] == "thermostat")?["id"], path);
                default:
                    var token = thermostat.SelectToken(path);
                    return token is JValue ? token.ToString() : token;
            }
        }

        static string Tenths(double? value)
        {
            return value.HasValue ? (value.Value / 10).ToString(CultureInfo.InvariantCulture) : null;
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var ecobeeVariable = (EcobeeThermostatVariable)variable;
            _thermostats.TryGetValue(ecobeeVariable.ThermostatID ?? string.Empty, out var thermostat);
            var body = new JObject { ["selection"] = new JObject { ["selectionType"] = "thermostats", ["selectionMatch"] = ecobeeVariable.ThermostatID } };

            JObject hold = null;
            switch (ecobeeVariable.Path)
            {
                case EcobeeAttributes.HvacMode:
                    body["thermostat"] = new JObject { ["settings"] = new JObject { ["hvacMode"] = value } };
                    break;
                case EcobeeAttributes.HeatingSetpoint:
                case EcobeeAttributes.CoolingSetpoint:
                    // A hold sends both setpoints; the other one keeps its value.
                    int degrees = (int)Math.Round(double.Parse(value, CultureInfo.InvariantCulture) * 10);
                    hold = new JObject
                    {
                        ["holdType"] = "nextTransition",
                        ["heatHoldTemp"] = ecobeeVariable.Path == EcobeeAttributes.HeatingSetpoint ? degrees : (int?)thermostat?["runtime"]?["desiredHeat"],
                        ["coolHoldTemp"] = ecobeeVariable.Path == EcobeeAttributes.CoolingSetpoint ? degrees : (int?)thermostat?["runtime"]?["desiredCool"]
                    };
                    break;
                case EcobeeAttributes.FanMode:
                    hold = new JObject { ["holdType"] = "nextTransition", ["fan"] = value };
                    break;
                case EcobeeAttributes.HoldActivity:
                    hold = new JObject { ["holdType"] = "nextTransition", ["holdClimateRef"] = value };
                    break;
                case EcobeeAttributes.HoldState when value == "NoHold":
                    body["functions"] = new JArray(new JObject { ["type"] = "resumeProgram", ["params"] = new JObject { ["resumeAll"] = false } });
                    break;
                default:
                    throw new NotSupportedException($"{ecobeeVariable.Path} is read-only.");
            }
            if (hold != null)
                body["functions"] = new JArray(new JObject { ["type"] = "setHold", ["params"] = hold });

            await Call(HttpMethod.Post, "/1/thermostat?format=json", body, cancellationToken);
            await Refresh(cancellationToken);
        }

        /// <summary>
        /// Each thermostat is a device with its identifier as id; each of its remote sensors is a
        /// device "{thermostat}:{sensor id}" with temperature and occupancy.
        /// </summary>
        internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<Device>();
            foreach (var thermostat in _thermostats.Values)
            {
                string id = (string)thermostat["identifier"];
                list.Add(new DeviceBuilder(id)
                {
                    Name = (string)thermostat["name"],
                    SwitchType = SwitchType.Thermostat,
                    IsTemperatureMeasurement = true,
                    IsRelativeHumidityMeasurement = true,
                    IsThermostatHeatingSetpoint = true,
                    IsThermostatCoolingSetpoint = true,
                    IsThermostatMode = true,
                    IsThermostatFanMode = true,
                    IsThermostatOperatingState = true,
                    IsThermostatHold = true,
                    IsPresenceSensor = true
                }.Build());
                foreach (JObject sensor in (thermostat["remoteSensors"] as JArray)?.OfType<JObject>().Where(x => (string)x["type"] != "thermostat") ?? Enumerable.Empty<JObject>())
                    list.Add(new DeviceBuilder(id + ":" + (string)sensor["id"]) { Name = (string)sensor["name"], IsTemperatureMeasurement = true, IsMotionSensor = true }.Build());
            }
            return Task.FromResult<IEnumerable<Device>>(list);
        }
    }
}
