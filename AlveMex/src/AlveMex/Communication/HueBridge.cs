/*
 * Connects to a lighting bridge over its HTTP JSON API, polls light state into mapped variables
 * and turns variable writes into PUT requests. FinishedLoadingAllVariables builds the light and
 * group maps from the configured variables. PrepareWorker then loads group membership and scenes
 * and does a first refresh, and DoWork repeats the refresh every four seconds while any variable
 * has subscribers. All requests go through HttpSend, which, after a failed request to an
 * address-based host, looks the bridge up again by its ID and retries against the new host.
 * _setTimestamp links writes and polling: for three seconds after a write, polled state is not
 * applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using HueAttribute = AlveMex.Data.HueAttribute;
using HueCategory = AlveMex.Data.HueCategory;

namespace AlveMex.Communication
{
    class HueBridge : BaseDeviceSource
    {
        /// <summary>
        /// Keyed by the bridge's group id and rebuilt in FinishedLoadingAllVariables, with one
        /// entry per distinct group identifier among the variables.
        /// </summary>
        Dictionary<string, HueGroup> _groupDevices;
        /// <summary>
        /// Keyed by the bridge's light id and rebuilt the same way, with one entry per distinct
        /// light identifier among the variables.
        /// </summary>
        Dictionary<string, HueLight> _lightDevices;
        bool _groupsInitialized;
        /// <summary>
        /// Time of the last write from the view; Connect resets it to MinValue so the first refresh
        /// is not suppressed.
        /// </summary>
        DateTime _setTimestamp;
        Uri _baseAddress;

        internal string UserName { get { return Data.UserName; } }
        internal string HostName { get { return Data.HostName; } }
        internal string BridgeID { get { return Data.BridgeID; } }

        HttpClient Http { get; }

        public override int DelayBetweenConsecutiveWrites
        {
            get { return 750; }
        }

        public Data.HueBridge Data
        {
            get { return base.Data as Data.HueBridge; }
        }

        public HueBridge(Data.HueBridge data) : base(data, new HueVariableGenerator())
        {
            Http = Net.Http.HttpClientManager.Get();
            _groupDevices = new Dictionary<string, HueGroup>();
            _lightDevices = new Dictionary<string, HueLight>();
        }

        /// <summary>
        /// Two sources merge when they refer to the same bridge ID; the cast throws if the other
        /// source is not a HueBridge.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return BridgeID == ((HueBridge)source).BridgeID;
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new HueVariable(data as Data.HueVariable);
        }

        protected override bool CanConnect
        {
            get 
            {
                // Reads the base address, so PrepareConnect must have run first.
                return Net.Connectivity.NetworkInformation.IsAccessible(_baseAddress, false);
            }
        }

        protected override void PrepareConnect()
        {
            base.PrepareConnect();

            // An empty host is rejected here, but HttpSend can still replace the host later
            // through discovery.
            if (string.IsNullOrEmpty(HostName))
                throw new InvalidOperationException("Invalid Hue Bridge Host");

            _baseAddress = new Uri(string.Format("http://{0}/api/{1}/", HostName, UserName));
        }

        protected override Task Connect(System.Threading.CancellationToken cancellationToken)
        {
            // No persistent connection is opened; this only clears the write timestamp so that
            // polling resumes at once.
            _setTimestamp = DateTime.MinValue;
            return Task.FromResult(0);
        }

        protected override async Task PrepareWorker(System.Threading.CancellationToken cancellationToken)
        {
            // Groups are loaded only when some group is mapped, because InitializeGroups only
            // links membership and scenes to groups that are already known.
            if (!_groupsInitialized && _groupDevices.Count > 0)
            {
                await InitializeGroups(cancellationToken);
                _groupsInitialized = false;
            }

            await RefreshDevices(cancellationToken);
        }

        protected override async Task DoWork(System.Threading.CancellationToken cancellationToken)
        {
            // Waits four seconds between polls; cancellation ends the delay early with an
            // exception.
            await Task.Delay(4000, cancellationToken);

            if (Variables.Any(x => x.HasSubscribers))
            {
                // Skips the poll within three seconds of a write.
                if (DateTime.Now.Subtract(_setTimestamp).TotalSeconds > 3)
                    await RefreshDevices(cancellationToken);
            }
        }

        /// <summary>
        /// Fetches all lights in one GET and copies each mapped light's "state" object into its
        /// HueLight; unmapped light ids and entries without state are ignored. Groups update their
        /// variables afterwards, from their lights, and no group request is made here.
        /// </summary>
        async Task RefreshDevices(System.Threading.CancellationToken cancellationToken)
        {
            JObject lights = await HttpGetAsync("lights", cancellationToken);

            // The check runs after the GET returns, so a write made while the request was in
            // flight also keeps older polled state from being applied over the value just set.
            if (DateTime.Now.Subtract(_setTimestamp).TotalSeconds < 3)
                return;

            foreach (JProperty lightProperty in lights.Properties())
            {
                string lightId = lightProperty.Name;
                HueLight hl;
                if (lightId != null && _lightDevices.TryGetValue(lightId, out hl))
                {
                    JObject state = lightProperty.Value["state"] as JObject;
                    if (state != null)
                    {
                        hl.LoadStateData(state);
                        hl.UpdateVariables();
                    }
                }
            }

            foreach (HueGroup hg in _groupDevices.Values)
                hg.UpdateVariables();
        }

        /// <summary>
        /// Rebuilds the device maps after the variable set has been reloaded. Old devices have
        /// their variable lists emptied before they are dropped, and _groupsInitialized is reset so
        /// PrepareWorker loads the groups again.
        /// </summary>
        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            _groupsInitialized = false;

            foreach (HueGroup hg in _groupDevices.Values)
                hg.Variables.Clear();
            foreach (HueLight hl in _lightDevices.Values)
                hl.Variables.Clear();

            _groupDevices.Clear();
            _lightDevices.Clear();

            foreach (HueVariable v in Variables)
            {
                // Variables without an identifier cannot map to a light or group and are skipped;
                // scene-category variables fall through the switch and get no device.
                if (string.IsNullOrEmpty(v.Identifier))
                    continue;

                switch (v.Category)
                {
                    case HueCategory.light:
                        {
                            HueLight hl;
                            // There is one HueLight per identifier, so a second variable for the
                            // same light id is added to the existing object.
                            if (!_lightDevices.TryGetValue(v.Identifier, out hl))
                            {
                                hl = new HueLight(this, v.Identifier);
                                _lightDevices.Add(hl.Id, hl);
                            }
                            hl.Variables.Add(v);
                        }
                        break;
                    case HueCategory.group:
                        {
                            HueGroup hg;
                            if (!_groupDevices.TryGetValue(v.Identifier, out hg))
                            {
                                hg = new HueGroup(this, v.Identifier);
                                _groupDevices.Add(hg.Id, hg);
                            }
                            hg.Variables.Add(v);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Membership and scenes are cleared first so a reload replaces them instead of appending.
        /// A group's light list only receives lights already in _lightDevices, so lights without
        /// variables are left out.
        /// </summary>
        async Task InitializeGroups(System.Threading.CancellationToken cancellationToken)
        {
            foreach (HueGroup hg in _groupDevices.Values)
            {
                hg.Lights.Clear();
                hg.Scenes.Clear();
            }

            foreach (JProperty groupProperty in (await HttpGetAsync("groups", cancellationToken)).Properties())
            {
                HueGroup hg;
                if (groupProperty.Name != null && _groupDevices.TryGetValue(groupProperty.Name, out hg))
                {
                    JArray lights = groupProperty.Value["lights"] as JArray;
                    if (lights != null)
                    {
                        foreach (JToken lightToken in lights)
                        {
                            string lightId = (string)lightToken;
                            HueLight hl;
                            if (lightId != null && _lightDevices.TryGetValue(lightId, out hl))
                                hg.Lights.Add(hl);
                        }
                    }
                }
            }

            foreach (JProperty sceneProperty in (await HttpGetAsync("scenes", cancellationToken)).Properties())
            {
                JToken scene = sceneProperty.Value;
                JToken version = scene["version"];
                // Only scenes whose version is above 1 are read, and each is attached to its
                // "group" only when that group has variables.
                if (version != null && (int)version > 1)
                {
                    string groupId = (string)scene["group"];
                    HueGroup hg;
                    if (groupId != null && _groupDevices.TryGetValue(groupId, out hg))
                    {
                        HueScene hs = new HueScene();
                        hs.Name = (string)scene["name"];
                        hs.Id = sceneProperty.Name;
                        hg.Scenes.Add(hs);
                    }
                }
            }
        }

        /// <summary>
        /// Because of the "as" cast, a response of any other JSON shape comes back as null instead
        /// of throwing.
        /// </summary>
        public async Task<JObject> HttpGetAsync(string uri, System.Threading.CancellationToken cancellationToken)
        {
            return await HttpSend(HttpMethod.Get, uri, null, cancellationToken) as JObject;
        }

        public async Task<JArray> HttpPutAsync(string uri, string content, System.Threading.CancellationToken cancellationToken)
        {
            return await HttpSend(HttpMethod.Put, uri, content, cancellationToken) as JArray;
        }

        /// <summary>
        /// Sends one request relative to the base address, adds a UTF-8 JSON body when content is
        /// given, and parses the response text as JSON.
        /// </summary>
        public async Task<JToken> HttpSend(HttpMethod method, string uri, string content, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(method, new Uri(_baseAddress, uri)))
                {
                    if (content != null)
                        request.Content = new StringContent(content, Encoding.UTF8, "application/json");

                    using (HttpResponseMessage response = await Http.SendAsync(request, cancellationToken))
                    {
                        // The body is read before the status check; a non-success status then
                        // throws into the catch below like any other failure.
                        string responseText = await response.Content.ReadAsStringAsync();
                        response.EnsureSuccessStatusCode();
                        return JToken.Parse(responseText);
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Cancellation passes straight through without trying rediscovery.
                throw;
            }
            catch
            {
                if (cancellationToken.IsCancellationRequested)
                    throw;

                IPAddress address;
                // Rediscovery applies only to an empty host or a literal IP address; a host name
                // rethrows the original error.
                if (!string.IsNullOrEmpty(Data.HostName) && !IPAddress.TryParse(Data.HostName, out address))
                    throw;

                HueDiscoveryService discoveryService = DiscoveryServices.Get(Data) as HueDiscoveryService;
                // The bridge is matched by BridgeID among those that discovery returns.
                Data.HueBridge bridge = (await discoveryService.GetAvailableBridges(cancellationToken)).Where(x => x.BridgeID == BridgeID).FirstOrDefault();
                if (bridge == null)
                    throw new Exception("Bridge is unreachable");

                // If discovery reports the same host, a retry would reach the same address, so the
                // original error is rethrown; this also ends the recursion below.
                if (Data.HostName == bridge.HostName)
                    throw;

                // The new host is saved and the settings change is announced before the retry. The
                // base address is rebuilt from the new host so the retry targets it.
                Data.HostName = bridge.HostName;
                _baseAddress = new Uri(string.Format("http://{0}/api/{1}/", HostName, UserName));
                deviceService.OnDeviceSettingsChanged(EventArgs.Empty);
                return await HttpSend(method, uri, content, cancellationToken);
            }
        }

        public override async Task Validate(System.Threading.CancellationToken cancellationToken)
        {
            // Validation checks that the host is set and that a GET of "lights" succeeds with the
            // stored user name.
            PrepareConnect();
            await HttpGetAsync("lights", cancellationToken);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, System.Threading.CancellationToken cancellationToken)
        {
            // Stamped before the request, so both polling paths hold off for three seconds from
            // this moment.
            _setTimestamp = DateTime.Now;

            HueVariable hueVariable = (HueVariable)variable;
            string path = null;
            string body;

            switch (hueVariable.Category)
            {
                case HueCategory.light:
                    // Lights take state changes under lights/{id}/state and groups under
                    // groups/{id}/action; a scene variable is applied through group 0, with its
                    // identifier as the scene id.
                    path = string.Format("lights/{0}/state", hueVariable.Identifier);
                    break;
                case HueCategory.group:
                    path = string.Format("groups/{0}/action", hueVariable.Identifier);
                    break;
                case HueCategory.scene:
                    path = "groups/0/action";
                    break;
                default:
                    throw new NotSupportedException();
            }

            if (hueVariable.Category == HueCategory.scene)
            {
                body = string.Format("{{\"scene\":\"{0}\"}}", hueVariable.Identifier);
            }
            else
            {
                switch (hueVariable.Attribute)
                {
                    case HueAttribute.brightness:
                        // Setting brightness also switches the light on; the value is inserted as
                        // given, so it must already be a number the bridge accepts.
                        body = string.Format("{{\"on\":true, \"bri\":{0}}}", value);
                        break;
                    case HueAttribute.color:
                        {
                            double hue, saturation, brightness;
                            // The hex color is converted to HSV and scaled, so a hue of 0.5
                            // becomes 32767 and a saturation of 1 becomes 254; the converted
                            // brightness is not sent.
                            ColorConverter.HexToHsv(value, out hue, out saturation, out brightness);
                            int hueValue = (int)(hue * 65535);
                            int saturationValue = (int)(saturation * 254);
                            body = string.Format("{{\"hue\":{0}, \"sat\":{1}}}", hueValue, saturationValue);
                        }
                        break;
                    case HueAttribute.effect:
                        body = string.Format("{{\"effect\":\"{0}\"}}", value);
                        break;
                    case HueAttribute.scene:
                        {
                            // Looks up the scene by display name among those loaded for this
                            // group; an unmapped group or an unknown name throws.
                            HueScene scene = _groupDevices[hueVariable.Identifier].Scenes.Where(x => x.Name == value).First();
                            body = string.Format("{{\"scene\":\"{0}\"}}", scene.Id);
                        }
                        break;
                    case HueAttribute.power:
                        // The value is inserted unquoted, so it must be a JSON literal such as
                        // true or false.
                        body = string.Format("{{\"on\":{0}}}", value);
                        break;
                    case HueAttribute.color_temperature:
                        {
                            double kelvin = double.Parse(value);
                            // Maps kelvin linearly onto the ct scale: 2000 K gives 500, and 6500 K
                            // gives -347 + 500 = 153.
                            int mired = (int)(-347 * (kelvin - 2000) / 4500 + 500);
                            body = string.Format("{{\"ct\":{0}}}", mired);
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            // The bridge answers a PUT with a list of result objects. The first one with an
            // "error" key throws with its description, or with the whole error object when there
            // is no description.
            foreach (JToken result in await HttpPutAsync(path, body, cancellationToken))
            {
                if (result["error"] != null)
                {
                    JToken error = result["error"];
                    string message;
                    if (error["description"] != null)
                        message = error["description"].ToString();
                    else
                        message = error.ToString();
                    throw new Exception(message);
                }
            }

            // The variable takes the new value only after the bridge has accepted the request.
            hueVariable.SetVariable(value);
        }

        internal override async Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, System.Threading.CancellationToken cancellationToken)
        {
            List<Data.Device> autoGenGroups = new List<Data.Device>();
            HueBridge bridge = source as HueBridge;

            foreach (JProperty lightProperty in (await bridge.HttpGetAsync("lights", cancellationToken)).Properties())
            {
                AutoGen.Objects.DeviceBuilder deviceBuilder = new AutoGen.Objects.DeviceBuilder(lightProperty.Name);
                deviceBuilder.Name = (string)lightProperty.Value["name"];
                deviceBuilder.SwitchType = AutoGen.SwitchType.Light;
                deviceBuilder.IsSwitch = true;
                deviceBuilder.IsSwitchLevel = true;

                JObject state = (JObject)lightProperty.Value["state"];
                if (state["hue"] != null && state["sat"] != null)
                    deviceBuilder.IsColorControl = true;
                if (state["ct"] != null)
                    deviceBuilder.IsColorTemperature = true;

                autoGenGroups.Add(deviceBuilder.Build());
            }

            foreach (JProperty groupProperty in (await bridge.HttpGetAsync("groups", cancellationToken)).Properties())
            {
                JArray lights = (JArray)groupProperty.Value["lights"];
                // Groups with no lights produce no object.
                if (lights != null && lights.Count > 0)
                {
                    AutoGen.Objects.GroupBuilder groupBuilder = new AutoGen.Objects.GroupBuilder(groupProperty.Name);
                    groupBuilder.Name = (string)groupProperty.Value["name"];
                    groupBuilder.SwitchType = AutoGen.SwitchType.Light;
                    groupBuilder.IsSwitch = true;
                    groupBuilder.IsSwitchLevel = true;
                    groupBuilder.IsScene = true;

                    JObject action = (JObject)groupProperty.Value["action"];
                    if (action["hue"] != null && action["sat"] != null)
                        groupBuilder.IsColorControl = true;
                    if (action["ct"] != null)
                        groupBuilder.IsColorTemperature = true;

                    groupBuilder.MembersNew = new List<string>();
                    foreach (JToken lightToken in lights)
                    {
                        string lightId = (string)lightToken;
                        groupBuilder.MembersNew.Add(lightId);
                    }

                    autoGenGroups.Add(groupBuilder.Build());
                }
            }

            return autoGenGroups;
        }
    }
}
