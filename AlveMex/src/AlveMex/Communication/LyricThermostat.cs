using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
    /// Honeywell Home thermostats of an account signed in through the Honeywell authorization
    /// page (the tokens are kept in the device settings). The account's locations are read with
    /// their thermostats; a change is posted as the thermostat's changeable values (or its fan's).
    /// The service refuses too many requests with 429 (LyricTooManyRequestsException).
    /// </summary>
    internal class LyricThermostat : BaseDeviceSource
    {
        const string ApiUrl = "https://api.honeywell.com";
        const string ClientID = "YOUR_CLIENT_ID";
        const string ClientSecret = "YOUR_CLIENT_SECRET";
        const string RedirectURI = "http://oauth-redirect.example/oauth/lyric";

        readonly HttpClient _http;

        /// <summary>
        /// Thermostats by device id, with the location each belongs to.
        /// </summary>
        readonly Dictionary<string, JObject> _devices = new Dictionary<string, JObject>();
        readonly Dictionary<string, JObject> _locations = new Dictionary<string, JObject>();
        string _accessToken;

        string RefreshToken { get { return GetSetting(nameof(RefreshToken)); } set { SetSetting(nameof(RefreshToken), value); } }

        public new AlveMex.Data.LyricThermostat Data => base.Data as AlveMex.Data.LyricThermostat;

        public LyricThermostat(AlveMex.Data.LyricThermostat data) : base(data, new LyricThermostatVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source) => Data.UserId == ((LyricThermostat)source).Data.UserId;

        public override bool UseOAuthEditorForNewDevices => true;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new LyricThermostatVariable(data as AlveMex.Data.LyricThermostatVariable);
        }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(RefreshToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new AuthorizationRequestedEventArgs
            {
                DeviceDescription = Data.Description,
                Title = Name,
                OAuthUri = $"{ApiUrl}/oauth2/authorize?response_type=code&client_id={ClientID}&redirect_uri={Uri.EscapeDataString(RedirectURI)}",
                RedirectUri = RedirectURI,
                OAuthCodeHandler = (code, cancellationToken) => RequestTokens(new Dictionary<string, string> { ["grant_type"] = "authorization_code", ["code"] = code, ["redirect_uri"] = RedirectURI }, cancellationToken)
            };
        }

        async Task RequestTokens(Dictionary<string, string> form, CancellationToken cancellationToken)
        {
            var headers = new Dictionary<string, string> { ["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ClientID + ":" + ClientSecret)) };
            var json = await _http.RequestTokensAsync(ApiUrl + "/oauth2/token", form, headers, () => RefreshToken = null, cancellationToken);
            _accessToken = (string)json["access_token"];
            RefreshToken = (string)json["refresh_token"] ?? RefreshToken;
            Settings.DeviceSettings.Save();
        }

        async Task<JToken> Call(HttpMethod method, string path, string locationId, JObject body, CancellationToken cancellationToken)
        {
            string url = $"{ApiUrl}{path}?apikey={ClientID}" + (locationId != null ? "&locationId=" + locationId : string.Empty);
            try
            {
                return await _http.SendJsonAsync(method, url, body, new Dictionary<string, string> { ["Authorization"] = "Bearer " + _accessToken }, cancellationToken);
            }
            catch (DeviceException ex) when (ex.HttpStatusCode == 429)
            {
                throw new LyricTooManyRequestsException(ex.Message);
            }
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            await RequestTokens(new Dictionary<string, string> { ["grant_type"] = "refresh_token", ["refresh_token"] = RefreshToken }, cancellationToken);
            await Refresh(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(60000, cancellationToken);
            await Refresh(cancellationToken);
        }

        async Task Refresh(CancellationToken cancellationToken)
        {
            var locations = await Call(HttpMethod.Get, "/v2/locations", null, null, cancellationToken);
            foreach (JObject location in locations?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string locationId = (string)location["locationID"];
                _locations[locationId] = location;
                if (string.IsNullOrEmpty(Data.UserId))
                    Data.UserId = (string)location["users"]?.FirstOrDefault()?["userID"];
                foreach (JObject device in (location["devices"] as JArray)?.OfType<JObject>().Where(x => (string)x["deviceClass"] == "Thermostat") ?? Enumerable.Empty<JObject>())
                {
                    device["locationID"] = locationId;
                    _devices[(string)device["deviceID"]] = device;
                }
            }

            foreach (var variable in Variables.OfType<LyricThermostatVariable>())
            {
                _devices.TryGetValue(variable.DeviceID ?? string.Empty, out var device);
                JObject location = null;
                if (device != null)
                    _locations.TryGetValue((string)device["locationID"], out location);
                string value = ReadAttribute(location, device, variable.Attribute);
                if (value != null)
                    variable.SetVariable(value);
                else
                    variable.ResetVariable();
            }
        }

        /// <summary>
        /// Reads one value of a thermostat of the locations answer; away is true while nobody of
        /// the location is within its geofence.
        /// </summary>
        internal static string ReadAttribute(JObject location, JObject device, LyricThermostatAttribute attribute)
        {
            var values = device?["changeableValues"];
            JToken value;
            switch (attribute)
            {
                case LyricThermostatAttribute.auto_changeover:
                    value = values?["autoChangeoverActive"];
                    break;
                case LyricThermostatAttribute.fan_mode:
                    value = device?["settings"]?["fan"]?["changeableValues"]?["mode"];
                    break;
                case LyricThermostatAttribute.hvac_mode:
                    value = values?["mode"];
                    break;
                case LyricThermostatAttribute.heat_setpoint:
                    value = values?["heatSetpoint"];
                    break;
                case LyricThermostatAttribute.cool_setpoint:
                    value = values?["coolSetpoint"];
                    break;
                case LyricThermostatAttribute.indoor_humidity:
                    value = device?["indoorHumidity"];
                    break;
                case LyricThermostatAttribute.indoor_temperature:
                    value = device?["indoorTemperature"];
                    break;
                case LyricThermostatAttribute.outdoor_temperature:
                    value = device?["outdoorTemperature"];
                    break;
                case LyricThermostatAttribute.away:
                    var within = (int?)location?["geoFences"]?.FirstOrDefault()?["geoOccupancy"]?["withinFence"];
                    return within.HasValue ? (within.Value == 0 ? "true" : "false") : null;
                case LyricThermostatAttribute.setpoint_state:
                    value = values?["thermostatSetpointStatus"];
                    break;
                case LyricThermostatAttribute.operating_state:
                    value = device?["operationStatus"]?["mode"];
                    break;
                case LyricThermostatAttribute.hold_activity:
                    value = device?["currentSchedulePeriod"]?["period"];
                    break;
                default:
                    value = values?["nextPeriodTime"];
                    break;
            }
            if (value == null || value.Type == JTokenType.Null)
                return null;
            return value.Type == JTokenType.Boolean ? value.ToString().ToLowerInvariant() : Convert.ToString(((JValue)value).Value, CultureInfo.InvariantCulture);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var lyricVariable = (LyricThermostatVariable)variable;
            if (!_devices.TryGetValue(lyricVariable.DeviceID ?? string.Empty, out var device))
                throw new NotSupportedException();
            string path = "/v2/devices/thermostats/" + lyricVariable.DeviceID;

            if (lyricVariable.Attribute == LyricThermostatAttribute.fan_mode)
            {
                await Call(HttpMethod.Post, path + "/fan", (string)device["locationID"], new JObject { ["mode"] = value }, cancellationToken);
            }
            else
            {
                // The thermostat takes all its changeable values at once; a new setpoint holds
                // until the next period.
                var values = new JObject();
                var current = device["changeableValues"];
                foreach (var name in new[] { "mode", "autoChangeoverActive", "heatSetpoint", "coolSetpoint", "thermostatSetpointStatus", "nextPeriodTime" })
                {
                    if (current?[name] != null)
                        values[name] = current[name];
                }
                switch (lyricVariable.Attribute)
                {
                    case LyricThermostatAttribute.hvac_mode:
                        values["mode"] = value;
                        break;
                    case LyricThermostatAttribute.auto_changeover:
                        values["autoChangeoverActive"] = value == "true";
                        break;
                    case LyricThermostatAttribute.heat_setpoint:
                    case LyricThermostatAttribute.cool_setpoint:
                        values[lyricVariable.Attribute == LyricThermostatAttribute.heat_setpoint ? "heatSetpoint" : "coolSetpoint"] = double.Parse(value, CultureInfo.InvariantCulture);
                        values["thermostatSetpointStatus"] = "TemporaryHold";
                        break;
                    case LyricThermostatAttribute.setpoint_state:
                        values["thermostatSetpointStatus"] = value;
                        break;
                    default:
                        throw new NotSupportedException($"{lyricVariable.Attribute} is read-only.");
                }
                if ((string)values["thermostatSetpointStatus"] != "HoldUntil")
                    values.Remove("nextPeriodTime");
                await Call(HttpMethod.Post, path, (string)device["locationID"], values, cancellationToken);
            }
            await Refresh(cancellationToken);
        }

        /// <summary>
        /// Each thermostat of the account's locations is a device with its device id as id.
        /// </summary>
        internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            IEnumerable<Device> list = _devices.Values.Select(x => new DeviceBuilder((string)x["deviceID"])
            {
                Name = (string)x["userDefinedDeviceName"] ?? (string)x["name"],
                SwitchType = SwitchType.Thermostat,
                IsTemperatureMeasurement = true,
                IsRelativeHumidityMeasurement = x["indoorHumidity"] != null,
                IsThermostatHeatingSetpoint = true,
                IsThermostatCoolingSetpoint = true,
                IsThermostatMode = true,
                IsThermostatFanMode = x["settings"]?["fan"] != null,
                IsThermostatOperatingState = true,
                IsThermostatHold = true,
                IsPresenceSensor = _locations.TryGetValue((string)x["locationID"], out var location) && location["geoFences"] != null
            }.Build()).ToList();
            return Task.FromResult(list);
        }
    }
}
