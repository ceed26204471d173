using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
    /// Shared runtime base of the Carrier and Bryant cloud sources (InfinityTouchClient,
    /// EvolutionConnexClient): each names its sign-in host and variable generator. The account
    /// signs in at the sign-in host with user name and password (the tokens are kept in the
    /// device settings); the systems of the account are read from the app API (status and
    /// configuration of each system and its zones) and a change is posted to the zone or the
    /// system it belongs to.
    /// </summary>
    internal abstract class CarrierClient : BaseDeviceSource
    {
        const string ApiUrl = "https://www.app-api.ing.carrier.com";
        const string ClientID = "YOUR_CLIENT_ID";

        readonly HttpClient _http;

        /// <summary>
        /// Status and configuration by system serial number.
        /// </summary>
        readonly Dictionary<string, JObject> _status = new Dictionary<string, JObject>();
        readonly Dictionary<string, JObject> _config = new Dictionary<string, JObject>();
        string _accessToken;

        protected string SsoUrl { get; }

        public new AlveMex.Data.CarrierClient Data => base.Data as AlveMex.Data.CarrierClient;

        string RefreshToken { get { return GetSetting(nameof(RefreshToken)); } set { SetSetting(nameof(RefreshToken), value); } }

        protected CarrierClient(AlveMex.Data.CarrierClient data, string ssoUrl, BaseVariableGenerator variableGenerator)
            : base(data, variableGenerator)
        {
            SsoUrl = ssoUrl;
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source)
        {
            return source.GetType() == GetType() && ((CarrierClient)source).Data.Username == Data.Username;
        }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(RefreshToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new UsernameAndPasswordRequestedEventArgs
            {
                Title = Data.Description,
                UsernameCodeHandler = SignIn
            };
        }

        async Task SignIn(string username, string password, CancellationToken cancellationToken)
        {
            await RequestTokens(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = username, ["password"] = password }, cancellationToken);
            Data.Username = username;
        }

        async Task RequestTokens(Dictionary<string, string> form, CancellationToken cancellationToken)
        {
            form["client_id"] = ClientID;
            form["scope"] = "openid offline_access";
            var json = await _http.RequestTokensAsync(SsoUrl + "/oauth2/default/v1/token", form, null, () => RefreshToken = null, cancellationToken);
            _accessToken = (string)json["access_token"];
            RefreshToken = (string)json["refresh_token"] ?? RefreshToken;
            Settings.DeviceSettings.Save();
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            await RequestTokens(new Dictionary<string, string> { ["grant_type"] = "refresh_token", ["refresh_token"] = RefreshToken }, cancellationToken);
            await Refresh(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(10000, cancellationToken);
            await Refresh(cancellationToken);
        }

        Task<JToken> Call(HttpMethod method, string path, JObject body, CancellationToken cancellationToken)
        {
            return _http.SendJsonAsync(method, ApiUrl + path, body, new Dictionary<string, string> { ["Authorization"] = "Bearer " + _accessToken, ["Accept"] = "application/json" }, cancellationToken);
        }

        async Task Refresh(CancellationToken cancellationToken)
        {
            var locations = await Call(HttpMethod.Get, $"/users/{Uri.EscapeDataString(Data.Username ?? string.Empty)}/locations", null, cancellationToken);
            foreach (var system in locations?.SelectTokens("$..systems[*]") ?? Enumerable.Empty<JToken>())
            {
                string serial = (string)system["serial"] ?? (string)system;
                _status[serial] = await Call(HttpMethod.Get, $"/systems/{serial}/status", null, cancellationToken) as JObject;
                _config[serial] = await Call(HttpMethod.Get, $"/systems/{serial}/config", null, cancellationToken) as JObject;
            }

            foreach (var variable in Variables.OfType<CarrierVariable>())
            {
                _status.TryGetValue(variable.Parent ?? string.Empty, out var status);
                _config.TryGetValue(variable.Parent ?? string.Empty, out var config);
                var value = ReadAttribute(status, config, variable.Category, variable.Identifier, variable.Attribute);
                if (value is JArray array)
                    variable.SetVariable(array.Select(x => (string)x).ToArray());
                else if (value != null)
                    variable.SetVariable((string)value);
                else
                    variable.ResetVariable();
            }
        }

        /// <summary>
        /// Reads one value of a system: the system's own fields (mode, modeStatus) or a zone's
        /// (rt, rh, htsp, clsp, fan and the hold: hold.state, hold.activity, hold.endTime,
        /// hold.activities, the activity names of the zone's program).
        /// </summary>
        internal static JToken ReadAttribute(JObject status, JObject config, AlveMex.Data.CarrierCategory category, string identifier, string attribute)
        {
            if (category == AlveMex.Data.CarrierCategory.system)
            {
                switch (attribute)
                {
                    case "mode":
                        return config?["mode"] ?? status?["mode"];
                    case "modeStatus":
                        return status?["mode"];
                    default:
                        return status?[attribute];
                }
            }

            var zone = FindZone(status, identifier);
            var zoneConfig = FindZone(config, identifier);
            switch (attribute)
            {
                case "hold.state":
                    if ((string)zone?["hold"] != "on")
                        return "NoHold";
                    return string.IsNullOrEmpty((string)zone["otmr"]) ? "PermanentHold" : "HoldUntil";
                case "hold.activity":
                    return zone?["currentActivity"];
                case "hold.endTime":
                    return zone?["otmr"];
                case "hold.activities":
                    return new JArray((zoneConfig?["activities"] as JArray)?.Select(x => (string)x["id"] ?? (string)x) ?? Enumerable.Empty<string>());
                default:
                    return zone?[attribute];
            }
        }

        static JObject FindZone(JObject system, string identifier)
        {
            return (system?["zones"] as JArray)?.OfType<JObject>().FirstOrDefault(x => (string)x["id"] == identifier);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var carrierVariable = (CarrierVariable)variable;
            string path = $"/systems/{carrierVariable.Parent}/config";
            JObject change;
            switch (carrierVariable.Attribute)
            {
                case "mode":
                    change = new JObject { ["mode"] = value };
                    break;
                case "htsp":
                case "clsp":
                    path += "/zones/" + carrierVariable.Identifier;
                    change = new JObject { [carrierVariable.Attribute] = double.Parse(value, CultureInfo.InvariantCulture), ["hold"] = "on" };
                    break;
                case "fan":
                case "hold.activity":
                    path += "/zones/" + carrierVariable.Identifier;
                    change = carrierVariable.Attribute == "fan" ? new JObject { ["fan"] = value } : new JObject { ["holdActivity"] = value, ["hold"] = "on" };
                    break;
                case "hold.state":
                    path += "/zones/" + carrierVariable.Identifier;
                    change = new JObject { ["hold"] = value == "NoHold" ? "off" : "on" };
                    break;
                default:
                    throw new NotSupportedException($"{carrierVariable.Attribute} is read-only.");
            }
            await Call(HttpMethod.Post, path, change, cancellationToken);
            await Refresh(cancellationToken);
        }

        /// <summary>
        /// Each enabled zone of each system is a thermostat with the id "{serial}:{zone id}".
        /// </summary>
        internal override Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<AlveMex.Data.Device>();
            foreach (var system in _config)
            {
                foreach (var zone in (system.Value?["zones"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                {
                    if ((string)zone["enabled"] == "off")
                        continue;
                    list.Add(new DeviceBuilder(system.Key + ":" + (string)zone["id"])
                    {
                        Name = (string)zone["name"],
                        SwitchType = SwitchType.Thermostat,
                        IsTemperatureMeasurement = true,
                        IsRelativeHumidityMeasurement = true,
                        IsThermostatHeatingSetpoint = true,
                        IsThermostatCoolingSetpoint = true,
                        IsThermostatMode = true,
                        IsThermostatOperatingState = true,
                        IsThermostatFanMode = true,
                        IsThermostatHold = true
                    }.Build());
                }
            }
            return Task.FromResult<IEnumerable<AlveMex.Data.Device>>(list);
        }
    }
}
