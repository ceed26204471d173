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
    /// SmartThings devices and scenes, signed in with the account's access token
    /// (SmartThingsAuth). Each variable names a device component "{device}:{component}" (its
    /// SmartThingsDevice keeps the component's status and builds its commands) or a routine; a
    /// component's status is read while a view shows it, a command is posted to the device and a
    /// routine is executed as a scene.
    /// </summary>
    internal class SmartThingsHub : BaseDeviceSource
    {
        const string ApiUrl = "https://api.smartthings.com/v1";

        protected HttpClient Http { get; }

        readonly Dictionary<string, SmartThingsDevice> _devices = new Dictionary<string, SmartThingsDevice>();

        public new AlveMex.Data.SmartThingsHub Data => base.Data as AlveMex.Data.SmartThingsHub;

        public SmartThingsHub(AlveMex.Data.SmartThingsHub data) : this(data, new SmartThingsVariableGenerator())
        {
        }

        protected SmartThingsHub(AlveMex.Data.BaseDeviceSource data, BaseVariableGenerator variableGenerator) : base(data, variableGenerator)
        {
            Http = HttpClientManager.Get();
        }

        protected virtual string BaseUrl => ApiUrl;

        protected virtual string AccessToken => Data.AccessToken;

        protected virtual int RefreshRate => 1000;

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source) => source.GetType() == GetType() && AccessToken == ((SmartThingsHub)source).AccessToken;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new SmartThingsVariable(data as AlveMex.Data.SmartThingsVariable);
        }

        public override bool RequiresAuthorization() => string.IsNullOrEmpty(AccessToken);

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            var auth = new SmartThingsAuth();
            return new EditDeviceRequestedEventArgs
            {
                Source = this,
                Title = Name,
                Editor = new AuthenticationEditor(Data.Description, auth, async cancellationToken =>
                {
                    // The token counts once the account's devices answer to it.
                    await Http.SendJsonAsync(HttpMethod.Get, BaseUrl + "/devices", null, new Dictionary<string, string> { ["Authorization"] = "Bearer " + auth.AccessToken?.Trim() }, cancellationToken);
                    Data.AccessToken = auth.AccessToken.Trim();
                })
            };
        }

        protected Task<JToken> Call(HttpMethod method, string path, JObject body, CancellationToken cancellationToken)
        {
            return Http.SendJsonAsync(method, BaseUrl + path, body, new Dictionary<string, string> { ["Authorization"] = "Bearer " + AccessToken }, cancellationToken);
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            _devices.Clear();
            foreach (var variable in Variables.OfType<SmartThingsVariable>().Where(x => x.GetCategory() == SmartThingsCategory.device && !string.IsNullOrEmpty(x.GetDeviceId())))
            {
                // A device id without a component means the main one.
                string id = variable.GetDeviceId().Contains(':') ? variable.GetDeviceId() : variable.GetDeviceId() + ":main";
                if (!_devices.TryGetValue(id, out var device))
                    _devices.Add(id, device = new SmartThingsDevice(id));
                device.Variables.Add(variable);
            }
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            foreach (var device in _devices.Values)
            {
                device.Reset();
                await LoadStatus(device, cancellationToken);
            }
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(Math.Max(RefreshRate, 1000), cancellationToken);
            foreach (var device in _devices.Values.Where(x => x.CanRefresh).ToList())
                await LoadStatus(device, cancellationToken);
        }

        async Task LoadStatus(SmartThingsDevice device, CancellationToken cancellationToken)
        {
            try
            {
                var status = await Call(HttpMethod.Get, $"/devices/{device.DeviceId}/status", null, cancellationToken);
                if (status?["components"]?[device.Component] is JObject component)
                    device.LoadStatusJson(component);
            }
            catch (DeviceException)
            {
                device.SetError();
                throw;
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var smartThingsVariable = (SmartThingsVariable)variable;
            if (smartThingsVariable.GetCategory() == SmartThingsCategory.routine)
            {
                await Call(HttpMethod.Post, $"/scenes/{smartThingsVariable.GetRoutine()}/execute", new JObject(), cancellationToken);
                return;
            }

            var device = _devices.Values.FirstOrDefault(x => x.Variables.Contains(smartThingsVariable)) ?? throw new NotSupportedException();
            await Call(HttpMethod.Post, $"/devices/{device.DeviceId}/commands", device.BuildCommand(smartThingsVariable, value), cancellationToken);
            device.ClearStatusTimestamp();
            await LoadStatus(device, cancellationToken);
        }

        /// <summary>
        /// Each component of each device is a device "{device}:{component}" with the
        /// capabilities it lists; each scene is a scene.
        /// </summary>
        internal override async Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<Device>();
            var devices = await Call(HttpMethod.Get, "/devices", null, cancellationToken);
            foreach (JObject device in (devices?["items"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                foreach (JObject component in (device["components"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                    list.Add(CreateDeviceObject(device, component));
            }
            var scenes = await Call(HttpMethod.Get, "/scenes", null, cancellationToken);
            foreach (JObject scene in (scenes?["items"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                list.Add(new SceneBuilder((string)scene["sceneId"]) { Name = (string)scene["sceneName"], IsScene = true }.Build());
            return list;
        }

        /// <summary>
        /// One component of a device of the devices answer; its capability ids mark the
        /// capabilities of the device object.
        /// </summary>
        internal static Device CreateDeviceObject(JObject device, JObject component)
        {
            string componentId = (string)component["id"];
            string name = (string)device["label"] ?? (string)device["name"];
            var builder = new DeviceBuilder((string)device["deviceId"] + ":" + componentId) { Name = componentId == "main" ? name : name + " " + componentId };
            foreach (string capability in (component["capabilities"] as JArray)?.Select(x => (string)x["id"]) ?? Enumerable.Empty<string>())
            {
                switch (capability)
                {
                    case "switch": builder.IsSwitch = true; break;
                    case "switchLevel": builder.IsSwitchLevel = true; break;
                    case "colorControl": builder.IsColorControl = true; break;
                    case "colorTemperature": builder.IsColorTemperature = true; break;
                    case "lock": builder.IsLock = true; break;
                    case "contactSensor": builder.IsContactSensor = true; break;
                    case "motionSensor": builder.IsMotionSensor = true; break;
                    case "presenceSensor": builder.IsPresenceSensor = true; break;
                    case "waterSensor": builder.IsWaterSensor = true; break;
                    case "smokeDetector": builder.IsSmokeDetector = true; break;
                    case "doorControl": builder.IsDoorControl = true; break;
                    case "valve": builder.IsValve = true; break;
                    case "windowShade": builder.IsWindowShade = true; break;
                    case "temperatureMeasurement": builder.IsTemperatureMeasurement = true; break;
                    case "relativeHumidityMeasurement": builder.IsRelativeHumidityMeasurement = true; break;
                    case "battery": builder.IsBattery = true; break;
                    case "powerMeter": builder.IsPowerMeter = true; break;
                    case "energyMeter": builder.IsEnergyMeter = true; break;
                    case "thermostatMode": builder.IsThermostatMode = true; break;
                    case "thermostatHeatingSetpoint": builder.IsThermostatHeatingSetpoint = true; break;
                    case "thermostatCoolingSetpoint": builder.IsThermostatCoolingSetpoint = true; break;
                    case "thermostatFanMode": builder.IsThermostatFanMode = true; break;
                    case "thermostatOperatingState": builder.IsThermostatOperatingState = true; break;
                }
            }
            if (builder.IsThermostatMode)
                builder.SwitchType = SwitchType.Thermostat;
            return builder.Build();
        }
    }
}
