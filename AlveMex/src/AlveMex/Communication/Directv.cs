using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen.Objects;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// A variable bound to one attribute of a receiver; Identifier is the receiver's address.
    /// </summary>
    class DirectvVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.DirectvVariable Data => base.Data as AlveMex.Data.DirectvVariable;
        public string Identifier => Data.Identifier;
        public string Attribute => Data.Attribute;

        public DirectvVariable(AlveMex.Data.DirectvVariable data) : base(data)
        {
        }

        public override bool providesStatus() => Attribute != "command";
    }

    /// <summary>
    /// Satellite receivers on the local network, driven through their HTTP interface (port 8080):
    /// tv/getTuned gives what is playing, remote/processKey presses a remote key. Each variable
    /// names its receiver; without one, DefaultRoom is used.
    /// </summary>
    class Directv : BaseDeviceSource
    {
        const int Port = 8080;

        readonly Dictionary<string, DirectvDevice> _devices = new Dictionary<string, DirectvDevice>();
        readonly HttpClient _http;

        public new AlveMex.Data.Directv Data => base.Data as AlveMex.Data.Directv;

        public Directv(AlveMex.Data.Directv data) : base(data, new DirectvVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source) => Data.DefaultRoom == ((Directv)source).Data.DefaultRoom;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new DirectvVariable(data as AlveMex.Data.DirectvVariable);
        }

        string GetAddress(string identifier) => !string.IsNullOrEmpty(identifier) ? identifier : Data.DefaultRoom;

        /// <summary>
        /// The receiver at DefaultRoom, its variables addressed by that address.
        /// </summary>
        internal override Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var builder = new DeviceBuilder(Data.DefaultRoom)
            {
                Name = Data.DisplayName,
                IsSwitch = true,
                IsMediaControl = true,
                IsTvChannel = true
            };

            return Task.FromResult<IEnumerable<AlveMex.Data.Device>>(new[] { builder.Build() });
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            _devices.Clear();
            foreach (DirectvVariable variable in Variables.OfType<DirectvVariable>())
            {
                string address = GetAddress(variable.Identifier);
                if (string.IsNullOrEmpty(address))
                    continue;
                if (!_devices.TryGetValue(address, out var device))
                {
                    device = new DirectvDevice(address);
                    _devices.Add(address, device);
                }
                device.Variables.Add(variable);
            }
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            foreach (var device in _devices.Values)
                await Refresh(device, cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(5000, cancellationToken);
            foreach (var device in _devices.Values)
                await Refresh(device, cancellationToken);
        }

        async Task Refresh(DirectvDevice device, CancellationToken cancellationToken)
        {
            device.LoadJson(await Send(device.DeviceId, "tv/getTuned", cancellationToken));
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var directvVariable = (DirectvVariable)variable;
            string address = GetAddress(directvVariable.Identifier);

            switch (directvVariable.Attribute)
            {
                case "command":
                    await Send(address, "remote/processKey?key=" + Uri.EscapeDataString(value) + "&hold=keyPress", cancellationToken);
                    break;
                case "power":
                    await Send(address, "remote/processKey?key=" + (value == "on" ? "poweron" : "poweroff") + "&hold=keyPress", cancellationToken);
                    directvVariable.SetVariable(value);
                    break;
                case "channel_number":
                    await Send(address, "tv/tune?major=" + Uri.EscapeDataString(value), cancellationToken);
                    directvVariable.SetVariable(value);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Every answer carries a status object; a code outside 200-299 is an error of the box
        /// (for getTuned, an answer with 403 means the box is in standby, which LoadJson reads as
        /// off).
        /// </summary>
        async Task<JContainer> Send(string address, string path, CancellationToken cancellationToken)
        {
            using (var response = await _http.GetAsync($"http://{address}:{Port}/{path}", cancellationToken))
            {
                string text = await response.Content.ReadAsStringAsync();
                var json = JToken.Parse(text) as JContainer;
                if (json == null)
                    throw new DirectvException("Unexpected answer from " + address, null);
                int code = (int?)json["status"]?["code"] ?? (int)response.StatusCode;
                if (path != "tv/getTuned" && (code < 200 || code > 299))
                    throw new DirectvException((string)json["status"]?["msg"] ?? "Error " + code, json);
                return json;
            }
        }
    }
}
