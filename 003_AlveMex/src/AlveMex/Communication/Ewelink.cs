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
    /// eWeLink switches and plugs. Each variable names its device by id, key and model (uiid); a
    /// device with local access is driven on the local network through its zeroconf API (port
    /// 8081, host eWeLink_&lt;id&gt;.local), the data AES-encrypted with the device key
    /// (EwelinkCrypto).
    /// </summary>
    class Ewelink : BaseDeviceSource
    {
        const int LocalPort = 8081;

        readonly HttpClient _http;
        readonly Dictionary<string, EwelinkDevice> _devices = new Dictionary<string, EwelinkDevice>();
        int _sequence;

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
                    return new LightDevice2(id, key, uiid);
                case EwelinkUiid.Diffuser:
                    return new LightAndFanDevice(id, key, uiid);
                case EwelinkUiid.FanLight:
                    return new FanLightDevice(id, key, uiid);
                case EwelinkUiid.LedStrip:
                    return new LightStateVariable(id, key, uiid);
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
            await Refresh(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(5000, cancellationToken);
            await Refresh(cancellationToken);
        }

        async Task Refresh(CancellationToken cancellationToken)
        {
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
            if (!_devices.TryGetValue(ewelinkVariable.Id, out var device) || !device.LocalAccess)
                throw new NotSupportedException();

            var parameters = device.GetLocalChangeRequestParams(device.DeviceId, ewelinkVariable.Channel, ewelinkVariable.Attribute, value);
            await SendLocal(device, ewelinkVariable.Attribute, parameters, cancellationToken);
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
