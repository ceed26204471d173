using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// A HomeSeer server through its JSON interface: on the LAN at http://{HostName}/JSON, or
    /// through MyHS when no host name is given and MyHS is enabled. The device list (getstatus) is
    /// polled every RefreshRate ms; a device is set by value (controldevicebyvalue) or by its
    /// status label (controldevicebylabel), and a scene runs its event (runevent).
    /// </summary>
    internal class HomeSeerClient : BaseDeviceSource
    {
        readonly HttpClient _http;
        JArray _devices;

        public new AlveMex.Data.HomeSeerClient Data => base.Data as AlveMex.Data.HomeSeerClient;

        string BaseUrl => !string.IsNullOrEmpty(Data.HostName) || !Data.EnableMyHS
            ? $"http://{Data.HostName}/JSON"
            : "https://connected2.homeseer.com/JSON";

        public HomeSeerClient(AlveMex.Data.HomeSeerClient data) : base(data, new DefaultVariableGenerator())
        {
            _http = HttpClientManager.Get();
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        /// <summary>
        /// Devices are added as variables (ref and attribute), not synchronised.
        /// </summary>
        public override bool CanSyncDeviceObjects => false;

        public override bool CanMerge(BaseDeviceSource source)
        {
            var other = ((HomeSeerClient)source).Data;
            return Data.HostName == other.HostName && Data.Username == other.Username;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new HomeSeerVariable(data as AlveMex.Data.HomeSeerVariable);
        }

        protected override Task Connect(CancellationToken cancellationToken)
        {
            return Poll(cancellationToken);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(Data.RefreshRate, cancellationToken);
            await Poll(cancellationToken);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var data = ((HomeSeerVariable)variable).Data;
            if (data.Category == AlveMex.Data.HomeSeerCategory.scene)
                await Send("runevent&id=" + data.Identifier, cancellationToken);
            else if (data.Attribute == HomeSeerAttribute.value)
                await Send($"controldevicebyvalue&ref={data.Identifier}&value={Uri.EscapeDataString(value ?? "")}", cancellationToken);
            else if (data.Attribute == HomeSeerAttribute.label)
                await Send($"controldevicebylabel&ref={data.Identifier}&label={Uri.EscapeDataString(value ?? "")}", cancellationToken);
            else
                throw new NotSupportedException(data.Attribute);
            await Poll(cancellationToken);
        }

        /// <summary>
        /// label is the device's status text, value its value, last_change the time of its last
        /// change, status_image the address of its status icon.
        /// </summary>
        async Task Poll(CancellationToken cancellationToken)
        {
            _devices = (await Send("getstatus", cancellationToken))["Devices"] as JArray;
            foreach (HomeSeerVariable variable in Variables.OfType<HomeSeerVariable>().Where(x => x.Data.Category == AlveMex.Data.HomeSeerCategory.device))
            {
                var device = _devices?.FirstOrDefault(x => (int?)x["ref"] == variable.Data.Identifier);
                JToken value = device?[variable.Data.Attribute == HomeSeerAttribute.label ? "status" : variable.Data.Attribute ?? ""];
                if (value == null)
                    continue;
                if (value.Type == JTokenType.Date)
                    variable.SetVariable(((DateTime)value).ToUniversalTime());
                else if (variable.Data.Attribute == HomeSeerAttribute.status_image && ((string)value).StartsWith("/"))
                    variable.SetVariable(new Uri(new Uri(BaseUrl), (string)value).AbsoluteUri);
                else
                    variable.SetVariable((string)value);
            }
        }

        /// <summary>
        /// The server answers a refused request (a wrong user or password, a bad request) with a
        /// "Response" that starts with "error".
        /// </summary>
        async Task<JObject> Send(string request, CancellationToken cancellationToken)
        {
            string url = $"{BaseUrl}?request={request}";
            if (!string.IsNullOrEmpty(Data.Username))
                url += $"&user={Uri.EscapeDataString(Data.Username)}&pass={Uri.EscapeDataString(Data.Password ?? "")}";
            using (var response = await _http.GetAsync(url, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                string answer = (string)json["Response"];
                if (answer != null && answer.StartsWith("error", StringComparison.OrdinalIgnoreCase))
                    throw new Exception("HomeSeer: " + answer);
                return json;
            }
        }
    }

    internal class HomeSeerVariable : BaseDeviceVariable
    {
        public HomeSeerVariable(AlveMex.Data.HomeSeerVariable data) : base(data)
        {
        }

        public new AlveMex.Data.HomeSeerVariable Data => base.Data as AlveMex.Data.HomeSeerVariable;
    }
}
