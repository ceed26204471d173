using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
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
    /// Kasa account: signs in to the cloud with Username/Password, reads the device list (each device
    /// names the app server that relays to it) and sends the device's own commands
    /// (system.get_sysinfo, set_relay_state, lighting service) through "passthrough".
    /// </summary>
    class KasaClient : BaseDeviceSource
    {
        const string CloudUrl = "https://wap.tplinkcloud.com";

        readonly HttpClient _http;
        readonly Dictionary<string, KasaDevice> _devices = new Dictionary<string, KasaDevice>();
        string _token;

        public new AlveMex.Data.KasaClient Data => base.Data as AlveMex.Data.KasaClient;

        public KasaClient(AlveMex.Data.KasaClient data) : base(data, new KasaVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable && !string.IsNullOrEmpty(Data.Username);

        public override bool CanMerge(BaseDeviceSource source) => Data.Username == ((KasaClient)source).Data.Username;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new KasaVariable(data as AlveMex.Data.KasaVariable);
        }

        KasaDevice GetDevice(string deviceId)
        {
            if (!_devices.TryGetValue(deviceId, out var device))
            {
                device = new KasaDevice(deviceId);
                _devices.Add(deviceId, device);
            }
            return device;
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            foreach (var device in _devices.Values)
                device.Channels().Clear();
            foreach (KasaVariable variable in Variables.OfType<KasaVariable>())
            {
                if (!string.IsNullOrEmpty(variable.GetIdentifier()))
                    GetDevice(variable.GetIdentifier()).Channels().Add(variable);
            }
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            string terminalId = GetSetting("TerminalUUID");
            if (string.IsNullOrEmpty(terminalId))
            {
                terminalId = Guid.NewGuid().ToString();
                SetSetting("TerminalUUID", terminalId);
                Settings.DeviceSettings.Save();
            }

            var login = await Call(CloudUrl, new JObject
            {
                ["method"] = "login",
                ["params"] = new JObject
                {
                    ["appType"] = "Kasa_Android",
                    ["cloudUserName"] = Data.Username,
                    ["cloudPassword"] = Data.Password,
                    ["terminalUUID"] = terminalId
                }
            }, cancellationToken);
            _token = (string)login["token"];

            await LoadDeviceList(cancellationToken);
            await Refresh(cancellationToken);
        }

        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            _token = null;
            foreach (var device in _devices.Values)
                device.ResetChannels();
            return base.Disconnect(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(5000, cancellationToken);
            await Refresh(cancellationToken);
        }

        async Task LoadDeviceList(CancellationToken cancellationToken)
        {
            var result = await Call(CloudUrl + "?token=" + Uri.EscapeDataString(_token), new JObject { ["method"] = "getDeviceList" }, cancellationToken);
            foreach (JObject info in (result["deviceList"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                GetDevice((string)info["deviceId"]).UpdateFromInfo(info);
        }

        async Task Refresh(CancellationToken cancellationToken)
        {
            foreach (var device in _devices.Values.Where(x => x.Channels().Count > 0).ToList())
            {
                await RefreshDevice(device, cancellationToken);
            }
        }

        async Task RefreshDevice(KasaDevice device, CancellationToken cancellationToken)
        {
            var answer = await Passthrough(device, new JObject { ["system"] = new JObject { ["get_sysinfo"] = new JObject() } }, cancellationToken);
            var sysinfo = answer["system"]?["get_sysinfo"] as JObject;
            if (sysinfo == null)
                return;
            device.UpdateFromState(sysinfo);
            device.SetLastUpdated(DateTime.Now);
            device.ApplyStateToChannels();
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var kasaVariable = (KasaVariable)variable;
            var device = GetDevice(kasaVariable.GetIdentifier());
            JObject request;

            if (device.Kind() == KasaDeviceType.SmartBulb)
            {
                var state = new JObject();
                switch (kasaVariable.GetAttribute())
                {
                    case KasaAttributes.OnOff:
                        state["on_off"] = int.Parse(value);
                        break;
                    case KasaAttributes.Brightness:
                        state["brightness"] = (int)Math.Round(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
                        state["on_off"] = 1;
                        break;
                    case KasaAttributes.ColorTemp:
                        state["color_temp"] = (int)Math.Round(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
                        state["on_off"] = 1;
                        break;
                    case KasaAttributes.Color:
                        ColorConverter.HexToHsv(value, out double h, out double s, out double v);
                        state["hue"] = (int)Math.Round(h * 360d);
                        state["saturation"] = (int)Math.Round(s * 100d);
                        state["color_temp"] = 0;
                        state["on_off"] = 1;
                        break;
                    default:
                        throw new NotSupportedException();
                }
                request = new JObject { [device.GetServiceName()] = new JObject { [device.GetStateCommand()] = state } };
            }
            else
            {
                switch (kasaVariable.GetAttribute())
                {
                    case KasaAttributes.OnOff:
                        request = new JObject { ["system"] = new JObject { ["set_relay_state"] = new JObject { ["state"] = int.Parse(value) } } };
                        // An outlet of a power strip is addressed by its child id.
                        if (kasaVariable.GetChildIndex() > -1 && device.ChildStates().TryGetValue(kasaVariable.GetChildIndex(), out var child))
                            request["context"] = new JObject { ["child_ids"] = new JArray(child.GetInitialValue()) };
                        break;
                    case KasaAttributes.Brightness:
                        request = new JObject { ["smartlife.iot.dimmer"] = new JObject { ["set_brightness"] = new JObject { ["brightness"] = (int)Math.Round(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture)) } } };
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            await Passthrough(device, request, cancellationToken);
            await RefreshDevice(device, cancellationToken);
        }

        async Task<JObject> Passthrough(KasaDevice device, JObject request, CancellationToken cancellationToken)
        {
            string url = (string.IsNullOrEmpty(device.AppServerUrl()) ? CloudUrl : device.AppServerUrl()) + "?token=" + Uri.EscapeDataString(_token);
            var result = await Call(url, new JObject
            {
                ["method"] = "passthrough",
                ["params"] = new JObject
                {
                    ["deviceId"] = device.DeviceId(),
                    ["requestData"] = request.ToString(Newtonsoft.Json.Formatting.None)
                }
            }, cancellationToken);
            string responseData = (string)result["responseData"];
            return string.IsNullOrEmpty(responseData) ? new JObject() : JObject.Parse(responseData);
        }

        /// <summary>
        /// Every answer carries error_code (0 = done) and the result object.
        /// </summary>
        async Task<JObject> Call(string url, JObject body, CancellationToken cancellationToken)
        {
            using (var content = new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json"))
            using (var response = await _http.PostAsync(url, content, cancellationToken))
            {
                var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                int code = (int?)json["error_code"] ?? -1;
                if (code != 0)
                    throw new DeviceException((string)json["msg"] ?? "Kasa error " + code);
                return json["result"] as JObject ?? new JObject();
            }
        }

        internal override async Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<Device>();
            foreach (var device in _devices.Values.ToList())
            {
                await RefreshDevice(device, cancellationToken);
                switch (device.Kind())
                {
                    case KasaDeviceType.SmartBulb:
                        list.Add(new DeviceBuilder(device.DeviceId()) { Name = device.Alias(), IsSwitch = true, IsSwitchLevel = device.Brightness() != null, IsColorControl = device.Color() != null, IsColorTemperature = device.ColorTemp() != null, SwitchType = SwitchType.Light }.Build());
                        break;
                    case KasaDeviceType.SmartPlug:
                        if (device.ChildStates().Count == 0)
                            list.Add(new DeviceBuilder(device.DeviceId()) { Name = device.Alias(), IsSwitch = true, IsSwitchLevel = device.Brightness() != null, SwitchType = SwitchType.Outlet }.Build());
                        // Outlets get the id "<device>:NN" that KasaVariableGenerator splits again.
                        foreach (var child in device.ChildStates())
                            list.Add(new DeviceBuilder(device.DeviceId() + ":" + child.Key.ToString("00")) { Name = device.Alias() + " " + (child.Key + 1), IsSwitch = true, SwitchType = SwitchType.Outlet }.Build());
                        break;
                }
            }
            return list;
        }
    }
}
