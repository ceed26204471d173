using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Talks to a Hubitat hub through its Maker API app: on the LAN at http://{Host}/apps/api/{AppId}/,
    /// or through the hub's cloud endpoint when no host is given. Device states are polled per
    /// device (devices/{id}); a value is set by sending the commands HubitatDevice builds
    /// (devices/{id}/{command}[/{argument}]).
    /// </summary>
    internal class HubitatHub : BaseDeviceSource
    {
        readonly HttpClient _http;

        /// <summary>
        /// The hub devices that variables are bound to, by device id.
        /// </summary>
        readonly Dictionary<string, HubitatDevice> _devices = new Dictionary<string, HubitatDevice>();

        public new AlveMex.Data.HubitatHub Data => base.Data as AlveMex.Data.HubitatHub;

        string BaseUrl => !string.IsNullOrEmpty(Data.Host) || !Data.EnableCloudAccess
            ? $"http://{Data.Host}/apps/api/{Data.AppId}/"
            : $"https://cloud.hubitat.com/api/{Data.HubId}/apps/{Data.AppId}/";

        public HubitatHub(AlveMex.Data.HubitatHub data) : base(data, new HubitatVariableGenerator())
        {
            _http = HttpClientManager.Get(false, true, false, null, true);
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source)
        {
            var other = ((HubitatHub)source).Data;
            return Data.Host == other.Host && Data.AppId == other.AppId && Data.HubId == other.HubId;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new HubitatVariable(data as AlveMex.Data.HubitatVariable);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _devices.Clear();
            foreach (HubitatVariable variable in Variables.OfType<HubitatVariable>().Where(x => x.IsValid() && !string.IsNullOrEmpty(x.GetDeviceId())))
            {
                if (!_devices.TryGetValue(variable.GetDeviceId(), out var device))
                    _devices[variable.GetDeviceId()] = device = new HubitatDevice(variable.GetDeviceId());
                device.GetAttributes().Add(variable);
            }
            await Send("devices", cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            foreach (HubitatDevice device in _devices.Values)
            {
                var json = await Send("devices/" + device.GetName(), cancellationToken) as JObject;
                if (json != null)
                    device.ApplyJson(json);
                if (device.GetAttributes().Any(x => x.GetIsTimestamp()) && await Send($"devices/{device.GetName()}/events", cancellationToken) is JArray events)
                    device.ApplyTimestamps(events);
                device.MarkRefreshed();
            }
            await Task.Delay(2000, cancellationToken);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var hubitatVariable = (HubitatVariable)variable;
            if (!_devices.TryGetValue(hubitatVariable.GetDeviceId(), out var device))
                throw new Exception($"The hub has no device {hubitatVariable.GetDeviceId()}.");

            foreach (string command in device.GetCommands(hubitatVariable, value))
                await Send($"devices/{device.GetName()}/{command}", cancellationToken);
            device.Reset();
        }

        /// <summary>
        /// Every device the Maker API app shares, with the capabilities the hub lists for it.
        /// </summary>
        internal override async Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var devices = new List<Device>();
            var all = await ((HubitatHub)source).Send("devices/all", cancellationToken) as JArray;
            foreach (JObject json in all?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                devices.Add(new Device
                {
                    Id = (string)json["id"],
                    Name = (string)json["label"] ?? (string)json["name"],
                    Capabilities = string.Join(Environment.NewLine, (json["capabilities"] as JArray)?.Where(x => x.Type == JTokenType.String).Select(x => (string)x) ?? Enumerable.Empty<string>())
                });
            }
            return devices;
        }

        async Task<JToken> Send(string path, CancellationToken cancellationToken)
        {
            string url = BaseUrl + path + "?access_token=" + Uri.EscapeDataString(Data.AccessToken ?? string.Empty);
            using (var response = await _http.GetAsync(url, cancellationToken))
            {
                string text = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
            }
        }
    }
}
