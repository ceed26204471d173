using System;
using System.Collections.Generic;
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
    /// A Nexia home. The app is activated with the code of NexiaAuth, which gives the mobile id
    /// and key kept with the source; the session names the houses, and each house answers with its
    /// collections (devices with their thermostat zones, automations). A value is read by its
    /// path in the item, a change is posted to the item's action.
    /// </summary>
    internal class NexiaClient : BaseDeviceSource
    {
        const string ApiUrl = "https://www.mynexia.com/mobile";

        readonly HttpClient _http;

        /// <summary>
        /// The last answer of each house, by house id.
        /// </summary>
        readonly Dictionary<string, JObject> _houses = new Dictionary<string, JObject>();

        public new AlveMex.Data.NexiaClient Data => base.Data as AlveMex.Data.NexiaClient;

        public NexiaClient(AlveMex.Data.NexiaClient data) : base(data, new NexiaVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source) => Data.MobileId == ((NexiaClient)source).Data.MobileId;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new NexiaVariableNode(data as AlveMex.Data.NexiaVariable);
        }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(Data.ApiKey);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            var auth = new NexiaAuth();
            return new EditDeviceRequestedEventArgs
            {
                Source = this,
                Title = Name,
                Editor = new AuthenticationEditor(Data.Description, auth, async cancellationToken =>
                {
                    var answer = await Call(HttpMethod.Post, ApiUrl + "/activate", new JObject { ["activation_code"] = auth.ActivationCode?.Trim() }, cancellationToken);
                    Data.MobileId = (string)answer?["result"]?["mobile_id"];
                    Data.ApiKey = (string)answer?["result"]?["api_key"];
                })
            };
        }

        Task<JToken> Call(HttpMethod method, string url, JObject body, CancellationToken cancellationToken)
        {
            var headers = new Dictionary<string, string> { ["X-AssociatedBrand"] = "nexia" };
            if (!string.IsNullOrEmpty(Data.ApiKey))
            {
                headers["X-MobileId"] = Data.MobileId;
                headers["X-ApiKey"] = Data.ApiKey;
            }
            return _http.SendJsonAsync(method, url, body, headers, cancellationToken);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _houses.Clear();
            var session = await Call(HttpMethod.Post, ApiUrl + "/session", new JObject(), cancellationToken);
            foreach (var house in (session?["result"]?["_links"]?["child"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                _houses[(string)house["data"]?["id"] ?? ((string)house["href"])?.Split('/').Last()] = house;
            await Refresh(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(Math.Max(Data.RefreshRate, 1000), cancellationToken);
            await Refresh(cancellationToken);
        }

        async Task Refresh(CancellationToken cancellationToken)
        {
            foreach (var house in _houses.ToList())
                _houses[house.Key] = (await Call(HttpMethod.Get, (string)house.Value["href"] ?? $"{ApiUrl}/houses/{house.Key}", null, cancellationToken))?["result"] as JObject ?? house.Value;
            foreach (var variable in Variables.OfType<NexiaVariableNode>())
            {
                var item = FindItem(variable.GetHouse(), variable.GetCategory(), variable.GetIdentifier());
                var value = ReadValue(item, variable.GetAttribute());
                if (value != null)
                    variable.SetVariable(value);
                else
                    variable.ResetVariable();
            }
        }

        JObject FindItem(string house, string category, string identifier)
        {
            _houses.TryGetValue(house ?? string.Empty, out var json);
            return FindItem(json, category, identifier);
        }

        /// <summary>
        /// An item of a house: a thermostat zone (category "zones") is found inside its device,
        /// any other item in the collection its category names (the collection's href ends so).
        /// </summary>
        internal static JObject FindItem(JObject house, string category, string identifier)
        {
            IEnumerable<JToken> items;
            if (category == "zones")
                items = house?.SelectTokens("_links.child[*].data.items[*].zones[*]");
            else
                items = (house?["_links"]?["child"] as JArray)?.Where(x => ((string)x["href"])?.EndsWith("/" + category) == true).SelectMany(x => x["data"]?["items"] as JArray ?? new JArray());
            return items?.OfType<JObject>().FirstOrDefault(x => (string)x["id"] == identifier);
        }

        /// <summary>
        /// A value is the item's field at the attribute's path ("temperature", "setpoints.heat"),
        /// else the value of the item's feature of that name ("thermostat_fan_mode").
        /// </summary>
        internal static string ReadValue(JObject item, string attribute)
        {
            if (item == null || string.IsNullOrEmpty(attribute))
                return null;
            var value = item.SelectToken(attribute) ?? item.SelectTokens("features[*]").FirstOrDefault(x => (string)x["name"] == attribute)?["value"];
            return value is JValue plain && plain.Type != JTokenType.Null ? Convert.ToString(plain.Value, System.Globalization.CultureInfo.InvariantCulture) : null;
        }

        /// <summary>
        /// A setpoint goes to the zone's set_heat_setpoint/set_cool_setpoint action, a mode to
        /// update_thermostat_mode, a fan mode to update_thermostat_fan_mode; an automation runs by
        /// its activate action.
        /// </summary>
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var node = (NexiaVariableNode)variable;
            var item = FindItem(node.GetHouse(), node.GetCategory(), node.GetIdentifier()) ?? throw new DeviceException($"Nexia has no {node.GetCategory()} {node.GetIdentifier()}.");
            string action;
            switch (node.GetAttribute())
            {
                case "setpoints.heat":
                    action = "set_heat_setpoint";
                    break;
                case "setpoints.cool":
                    action = "set_cool_setpoint";
                    break;
                case "current_zone_mode":
                    action = "update_thermostat_mode";
                    break;
                case "thermostat_fan_mode":
                    action = "update_thermostat_fan_mode";
                    break;
                case null:
                    action = "activate";
                    break;
                default:
                    throw new NotSupportedException($"{node.GetAttribute()} is read-only.");
            }
            string href = (string)item.Descendants().OfType<JProperty>().FirstOrDefault(x => x.Name == action)?.Value["href"] ?? throw new DeviceException($"Nexia: {item["name"]} has no {action}.");
            await Call(HttpMethod.Post, href, new JObject { ["value"] = value }, cancellationToken);
            await Refresh(cancellationToken);
        }

        /// <summary>
        /// Each thermostat zone of each house is a thermostat, each automation a scene; the id is
        /// "house|category|type|identifier".
        /// </summary>
        internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<Device>();
            foreach (var house in _houses)
            {
                foreach (JObject zone in house.Value.SelectTokens("_links.child[*].data.items[*].zones[*]").OfType<JObject>())
                {
                    list.Add(new DeviceBuilder($"{house.Key}|zones|zone|{(string)zone["id"]}")
                    {
                        Name = (string)zone["name"],
                        SwitchType = SwitchType.Thermostat,
                        IsTemperatureMeasurement = true,
                        IsThermostatHeatingSetpoint = true,
                        IsThermostatCoolingSetpoint = true,
                        IsThermostatMode = true,
                        IsThermostatFanMode = true,
                        IsThermostatOperatingState = true
                    }.Build());
                }
                var automations = (house.Value["_links"]?["child"] as JArray)?.FirstOrDefault(x => ((string)x["href"])?.EndsWith("/automations") == true);
                foreach (JObject automation in (automations?["data"]?["items"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                    list.Add(new SceneBuilder($"{house.Key}|automations|automation|{(string)automation["id"]}") { Name = (string)automation["name"], IsScene = true }.Build());
            }
            return Task.FromResult<IEnumerable<Device>>(list);
        }
    }
}
