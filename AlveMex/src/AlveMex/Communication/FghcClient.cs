/*
 * Connects to a home-automation controller over its HTTP JSON API and keeps bound variables in
 * step with it. Connect builds the base address and optional Basic credentials, loads the device
 * tree and scenes, and PrepareWorker maps capability-named variables onto concrete devices before
 * pushing the current values. DoWork then polls /api/refreshStates with a cursor, writes changed
 * properties into each device's Properties dictionary and refreshes the variables bound to that
 * device. Writes from the view stamp ActionTimestamp, which holds polling off for two seconds, and
 * are sent as callAction, scene or plugin URLs through SendRequest. GetAutoGenObjects walks the
 * same device tree to propose devices and scenes. SetHttpClientConfig must run before any
 * SendRequest, and Devices must be loaded before the worker or auto-generation use it.
 */
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    /// <summary>
    /// Device source for one controller host. Devices and Scenes are loaded by Connect, and the
    /// variables in Variables are matched to devices by identifier and attribute.
    /// </summary>
    class FghcClient : BaseDeviceSource
    {
        private const bool TestMode = false;

        /// <summary>
        /// Assigned only in SetHttpClientConfig, which Connect calls first; every SendRequest goes
        /// through this client.
        /// </summary>
        protected HttpClient Http;

        /// <summary>
        /// Guard so UpdateVariableProperties rewrites variable identifiers and attributes only once
        /// per variable load. FinishedLoadingAllVariables clears it again.
        /// </summary>
        private bool _deviceObjVariablesUpdated;

        /// <summary>
        /// Holds "Basic " plus base64 of "user:pass" in UTF-8, or null when either credential is
        /// empty. Null makes SendRequest omit the Authorization header.
        /// </summary>
        private string _authorizationHeader;
        private string _baseAddress;

        /// <summary>
        /// These connection settings are read from Data on every access, so each Connect picks up
        /// the values current at that moment.
        /// </summary>
        public string HostName => Data.HostName;

        public int Port => Data.Port;

        public string Username => Data.Username;

        public string Password => Data.Password;

        /// <summary>
        /// Cursor returned by the previous refreshStates response. Null makes the next poll omit
        /// ?last=, and Connect resets it so the first poll after a reconnect starts without a
        /// cursor.
        /// </summary>
        private string Last { get; set; }

        /// <summary>
        /// Local clock time of the most recent write from the view. DoWork waits until two seconds
        /// have passed since it, and drops a poll result if a write arrived while the request was
        /// in flight.
        /// </summary>
        private DateTime ActionTimestamp { get; set; }

        /// <summary>
        /// Keyed by device id and replaced wholesale on each Connect. Variable identifiers are
        /// looked up here.
        /// </summary>
        internal Dictionary<string, FghcDevice> Devices { get; set; }
        /// <summary>
        /// Loaded only while null, so later reconnects keep the first list. A null result from
        /// GetScenes, which happens on a non-array response, is retried on the next Connect.
        /// </summary>
        internal FghcScene[] Scenes { get; private set; }

        /// <summary>
        /// A connection is attempted only when NetworkInformation reports HostName as accessible.
        /// </summary>
        protected override bool CanConnect => NetworkInformation.IsAccessible(HostName, false);

        protected override bool OverwriteAttributesOnSync => false;

        /// <summary>
        /// Builds a fresh array on every read, holding only devices that are both enabled and
        /// visible.
        /// </summary>
        internal FghcDevice[] VisibleDevices
        {
            get
            {
                return Devices.Values.Where(x => x.Enabled && x.Visible).ToArray();
            }
        }

        /// <summary>
        /// Hides the base Data with a typed view. It is an as-cast, so base data of any other type
        /// yields null here.
        /// </summary>
        public new Data.FghcClient Data => base.Data as Data.FghcClient;

        public override int DelayBetweenConsecutiveWrites => 1000;

        /// <summary>
        /// The base class receives an FghcVariableGenerator together with the settings object.
        /// </summary>
        public FghcClient(Data.FghcClient data)
            : base(data, new FghcVariableGenerator())
        {

        }

        /// <summary>
        /// Precondition: source must be an FghcClient, otherwise the direct cast throws
        /// InvalidCastException. Host names are compared with string ==, which is ordinal and
        /// case-sensitive.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return HostName == ((FghcClient)source).HostName;
        }

        /// <summary>
        /// The data is cast with as, so a variable record of another type reaches the FghcVariable
        /// constructor as null.
        /// </summary>
        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new FghcVariable(data as Data.FghcVariable);
        }

        /// <summary>
        /// HTTP settings are configured first because GetDevices and GetScenes both depend on
        /// _baseAddress, the auth header and Http.
        /// </summary>
        protected override async Task Connect(CancellationToken cancellationToken)
        {
            SetHttpClientConfig();

            // Clearing the cursor makes the first poll after a reconnect run without ?last=.
            Last = null;
            // The old FghcDevice objects are discarded. Properties, Children and VirtualElements
            // are all rebuilt from /api/devices.
            Devices = await GetDevices(cancellationToken);

            if (Scenes == null)
            {
                Scenes = await GetScenes(cancellationToken);
            }
        }

        /// <summary>
        /// The order here matters. UpdateVariableProperties rewrites each variable's identifier and
        /// attribute first, and only then does UpdateVariables look variables up by those rewritten
        /// values and push the current property values into them.
        /// </summary>
        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);

            UpdateVariableProperties();
            UpdateVariables();
        }

        /// <summary>
        /// Runs one poll cycle: it waits, fetches the changes since Last, applies device property
        /// changes, and for the HCL version also applies plugin view events.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            // There is a fixed one-second pause before every poll. Cancellation ends the delay by
            // throwing.
            await Task.Delay(1000, cancellationToken);

            // Waits in 250 ms steps until two seconds have passed since the last write. For
            // example, a write at t=0.5 s keeps this loop spinning until t=2.5 s. The default
            // timestamp lies far in the past, so there is no wait before the first write.
            while (DateTime.Now.Subtract(ActionTimestamp).TotalSeconds < 2)
            {
                await Task.Delay(250, cancellationToken);
            }

            // With Last equal to "12345" the path is "/api/refreshStates?last=12345". The cursor
            // is inserted without URL escaping.
            string path = string.IsNullOrEmpty(Last) ? "/api/refreshStates" : $"/api/refreshStates?last={Last}";
            JToken token = await SendRequest(HttpMethod.Get, path, cancellationToken);

            // If a write started while the request was running, the whole response is dropped
            // without advancing Last. The next poll asks again from the same cursor, so those
            // changes arrive later rather than being lost.
            if (DateTime.Now.Subtract(ActionTimestamp).TotalSeconds < 2)
            {
                return;
            }

            Last = (string)token["last"];
            
            // A missing or non-array "changes" entry is skipped.
            JArray changes = token["changes"] as JArray;

            if (changes != null)
            {
                foreach (JObject change in changes)
                {
                    // Changes without an "id", or for ids not in Devices, are ignored. A change
                    // never creates a device.
                    JProperty id = change.Property("id");

                    FghcDevice device;

                    if (id != null)
                    {
                        if(Devices.TryGetValue((string)id.Value, out device))
                        {
                            // Every property of the change, including "id" itself, goes through
                            // UpdateProperties, so it lands in Properties under its own name.
                            foreach (var property in change.Properties())
                            {
                                UpdateProperties(device, property);
                            }

                            // Variables are refreshed once, after all of the change's properties
                            // are stored, so each variable reads the updated state.
                            UpdateVariables(device);
                        }
                    }
                }
            }

            // Plugin view events are only handled when the configured version is FghcVersion.HCL.
            if (Data.Version == AlveMex.Data.FghcVersion.HCL)
            {
                JArray events = token["events"] as JArray;

                if (events != null)
                {
                    foreach (JObject obj in events)
                    {
                        // Only PluginChangedViewEvent entries with an object "data" and a known
                        // deviceId are used.
                        if ((string)obj["type"] == "PluginChangedViewEvent")
                        {
                            var data = obj["data"];

                            if (data != null && data.Type == JTokenType.Object)
                            {
                                string id = (string)data["deviceId"];
                                FghcDevice device;

                                if (!string.IsNullOrEmpty(id))
                                {
                                    if (Devices.TryGetValue(id, out device))
                                    {
                                        string componentName = (string)data["componentName"];
                                        string propertyName = (string)data["propertyName"];

                                        if (!string.IsNullOrEmpty(componentName) && !string.IsNullOrEmpty(propertyName))
                                        {
                                            // The key is built from both names. For example,
                                            // componentName "label1" and propertyName "text" give
                                            // Properties["ui.label1.text"].
                                            device.Properties[$"ui.{componentName}.{propertyName}"] = (string)data["newValue"];
                                        }

                                        // Variables for the device are refreshed even when the
                                        // component or property name was missing and nothing was
                                        // stored.
                                        UpdateVariables(device);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the id-to-device map from /api/devices and links each device into its parent's
        /// Children. A parent that appears later in the array than its child is first created as a
        /// placeholder holding only its id, and its own entry later fills in that same object.
        /// </summary>
        internal async Task<Dictionary<string, FghcDevice>> GetDevices(CancellationToken cancellationToken)
        {
            JArray array = await SendRequest(HttpMethod.Get, "/api/devices", cancellationToken) as JArray;

            var ret = new Dictionary<string, FghcDevice>();

            foreach (JToken x in array)
            {
                string id = (string)x["id"];
                string parentId = (string)x["parentId"];

                FghcDevice device;

                // Reuses a placeholder made earlier for this id as somebody's parent, keeping the
                // Children already collected on it.
                if (!ret.TryGetValue(id, out device))
                {
                    device = new FghcDevice(id);
                    ret.Add(id, device);
                }

                device.ID = id;
                device.ParentID = parentId;
                device.Name = (string)x["name"];
                device.RoomID = (string)x["roomID"];

                // These explicit bool casts require each device entry to carry "enabled" and
                // "visible". A missing key makes the cast throw.
                device.Enabled = (bool)x["enabled"];
                device.Visible = (bool)x["visible"];

                // Actions stays null when "actions" is missing or not an object. FindDevice skips
                // devices whose Actions is null.
                device.Actions = (x["actions"] as JObject)?.Properties().ToSafeDictionary(p => p.Name, p => (string)p.Value);

                // Each interface token is kept as its ToString() text. A missing or non-array
                // "interfaces" leaves this null, which the power and energy checks test for.
                device.Interfaces = (x["interfaces"] as JArray)?.Select(token => token?.ToString()).ToArray();

                device.SetType((string)x["type"], (string)x["baseType"]);

                // This is a hard cast: a non-object "properties" throws InvalidCastException,
                // while a missing one gives null and is skipped.
                JObject properties = (JObject)x["properties"];

                if (properties != null)
                {
                    foreach (JProperty property in properties.Properties())
                    {
                        // When "rows" is an array it becomes the device's virtual elements instead
                        // of a property. When it is not an array it falls through and is stored
                        // like any other property.
                        if (property.Name == "rows")
                        {
                            JArray rows = property.Value as JArray;

                            if (rows != null)
                            {
                                // A new dictionary is created whenever rows are read. Elements
                                // with the same PropertyName overwrite earlier ones, the last one
                                // winning.
                                device.VirtualElements = new Dictionary<string, FghcVirtualElement>();

                                foreach (JToken row in rows)
                                {
                                    // The row type is passed to every element in the row, and
                                    // SetDeviceVariableFromView later switches on it ("button" or
                                    // "slider").
                                    string type = (string)row["type"];

                                    JArray elements = row["elements"] as JArray;

                                    if (elements != null)
                                    {
                                        foreach (JToken element in elements)
                                        {
                                            string _id = (string)element["id"];
                                            string name = (string)element["name"];

                                            var e = new FghcVirtualElement(type, _id, name);

                                            device.VirtualElements[e.PropertyName] = e;
                                        }
                                    }
                                }

                                // Skips UpdateProperties so the raw rows array is not also stored
                                // in Properties.
                                continue;
                            }
                        }

                        UpdateProperties(device, property);
                    }
                }

                // A device is linked under its parent unless the parent id is empty or "0", or the
                // device itself is a controller. For example, a device with parentId "12" joins
                // device 12's Children, while parentId "0" leaves it as a root.
                if (!string.IsNullOrEmpty(parentId) && parentId != "0" && device.Type != FghcType.controller)
                {
                    FghcDevice parent;

                    // The placeholder parent holds only its id until its own entry is read from
                    // the array.
                    if (!ret.TryGetValue(parentId, out parent))
                    {
                        parent = new FghcDevice(parentId);
                        ret.Add(parentId, parent);
                    }

                    parent.Children.Add(device);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns null when the response is not a JSON array. Each room's defaultSensors object
        /// becomes a dictionary of string values.
        /// </summary>
        internal async Task<FghcRoom[]> GetRooms(CancellationToken cancellationToken)
        {
            JArray array = await SendRequest(HttpMethod.Get, "/api/rooms", cancellationToken) as JArray;

            return array?.Select(x => new FghcRoom
            {
                ID = (string)x["id"],
                Name = (string)x["name"],
                DefaultSensors = (x["defaultSensors"] as JObject)?.Properties().ToSafeDictionary(p => p.Name, p => (string)p.Value),
            }).ToArray();
        }

        /// <summary>
        /// Returns null for a non-array response, which Connect treats as "not loaded yet".
        /// </summary>
        internal async Task<FghcScene[]> GetScenes(CancellationToken cancellationToken)
        {
            JArray array = await SendRequest(HttpMethod.Get, "/api/scenes", cancellationToken) as JArray;

            return array?.Select(x => new FghcScene
            {
                ID = (string)x["id"],
                Name = (string)x["name"],
            }).ToArray();
        }

        /// <summary>
        /// Clears the one-shot guard so the next PrepareWorker remaps the freshly loaded variables.
        /// </summary>
        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            _deviceObjVariablesUpdated = false;
        }

        protected void SetHttpClientConfig()
        {
            bool isHttps = Data.Protocol == AlveMex.Data.FghcProtocol.HTTPS;
            string protocol = isHttps ? "https" : "http";

            // The client comes from HttpClientManager, with isHttps passed as one of its settings.
            Http = HttpClientManager.Get(false, true, isHttps, null, true);

            _baseAddress = $"{protocol}://{HostName}:{Port}";

            // The header is only set when both a user name and a password are present. For
            // example, "user" and "pass" give "Basic dXNlcjpwYXNz".
            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
            {
                _authorizationHeader = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password));
            }
            else
            {
                _authorizationHeader = null;
            }
        }

        /// <summary>
        /// Convenience overload that sends no body.
        /// </summary>
        public Task<JToken> SendRequest(HttpMethod method, string uri, CancellationToken cancellationToken)
        {
            return SendRequest(method, uri, null, cancellationToken);
        }

        /// <summary>
        /// Sends one request and returns the parsed JSON. The body is parsed before the HTTP status
        /// is looked at, so a JSON body without an "error" key is returned even with a non-success
        /// status. A body that does not parse returns null after a status check, and callers must
        /// allow for that null.
        /// </summary>
        public async Task<JToken> SendRequest(HttpMethod method, string uri, JObject content, CancellationToken cancellationToken)
        {
            // The URI is a plain concatenation, so paths must begin with "/" and query values are
            // used as given.
            using (var request = new HttpRequestMessage(method, _baseAddress + uri))
            {
                if (_authorizationHeader != null)
                {
                    // TryAddWithoutValidation adds the preformatted header value as-is.
                    request.Headers.TryAddWithoutValidation("Authorization", _authorizationHeader);
                }

                if (content != null)
                {
                    // JObject.ToString() produces indented JSON, sent as UTF-8 application/json.
                    // An empty JObject is sent as "{}".
                    request.Content = new StringContent(content.ToString(), Encoding.UTF8, "application/json");
                }

                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    JToken json;

                    if (JTokenExtensions.TryParse(await response.Content.ReadAsStringAsync(), out json))
                    {
                        var obj = json as JObject;

                        if (obj != null)
                        {
                            // The "error" key is only checked on objects; arrays are returned as
                            // they are. An error with a message throws Exception carrying that
                            // text, and one without a message throws InvalidOperationException.
                            JToken error = obj["error"];
                            if (error != null)
                            {
                                string message = (string)error["message"];
                                if (message != null)
                                {
                                    throw new Exception(message);
                                }
                                else
                                {
                                    throw new InvalidOperationException();
                                }
                            }
                        }

                        return json;
                    }
                    else
                    {
                        // Throws HttpRequestException for a non-2xx status. A successful but
                        // unparsable or empty body returns null.
                        response.EnsureSuccessStatusCode();

                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Routes a value written in the view to the device or scene it is bound to.
        /// </summary>
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            // The timestamp is set before anything is sent, so polling pauses even if the write
            // then fails.
            ActionTimestamp = DateTime.Now;

            FghcVariable fibaro = (FghcVariable)variable;
            switch (fibaro.Category)
            {
                case FghcCategory.device:
                    FghcDevice device;

                    if (Devices.TryGetValue(fibaro.Identifier, out device))
                    {
                        // Mode labels are turned into numeric codes, the reverse of the mapping in
                        // UpdateVariables. For example, "Heat" becomes "1", and unrecognised
                        // values are sent unchanged.
                        if (device.Type == FghcType.operatingMode && fibaro.Attribute == "mode")
                        {
                            string actualValue = value;

                            switch (value)
                            {
                                case "Auto":
                                    actualValue = "10";
                                    break;
                                case "Cool":
                                    actualValue = "2";
                                    break;
                                case "Heat":
                                    actualValue = "1";
                                    break;
                                case "Off":
                                    actualValue = "0";
                                    break;
                            }

                            await SetDeviceVariableFromView(device, fibaro, actualValue, cancellationToken);

                            // Looks for a setPoint device among the mode device's parent and that
                            // parent's direct children.
                            FghcDevice thermostat = FindDevice(device.ParentID, x => x.Type == FghcType.setPoint);

                            if (thermostat != null)
                            {
                                // Only the heat, cool and auto codes are passed on to the setpoint
                                // device; "0" (Off) is not. For example, "Cool" sends
                                // "/api/callAction?deviceID=<id>&name=setSetpointMode&arg1=2",
                                // where arg1 becomes its own query parameter.
                                switch (actualValue)
                                {
                                    case "1":
                                    case "2":
                                    case "10":
                                        string postData = string.Format("setSetpointMode&arg1={0}", actualValue);
                                        string uri = $"/api/callAction?deviceID={thermostat.ID}&name={postData}";

                                        await SendRequest(HttpMethod.Get, uri, cancellationToken);
                                        break;
                                }
                            }
                        }
                        else
                        {
                            await SetDeviceVariableFromView(device, fibaro, value, cancellationToken);
                        }
                    }
                    else
                    {
                        // An identifier missing from Devices throws, with a message naming the
                        // configured account.
                        throw new Exception("Invalid device Id '" + fibaro.Identifier + "'. The Fibaro account '" + Data.Username + "' may not have access to this device.");
                    }
                    break;
                case FghcCategory.scene:
                    await SetSceneVariableFromView(fibaro.Identifier, value, cancellationToken);
                    break;
                default:
                    // Any category other than device or scene throws NotImplementedException.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only the exact value "Stop" stops a scene; every other value starts it. HC2 uses a GET
        /// to sceneControl, HCL uses a POST with an empty JSON body, and other versions send
        /// nothing.
        /// </summary>
        private async Task SetSceneVariableFromView(string id, string value, CancellationToken cancellationToken)
        {
            FghcScene scene = Scenes.Where(x => x.ID == id).FirstOrDefault();

            switch (Data.Version)
            {
                case AlveMex.Data.FghcVersion.HC2:
                    string state = value == "Stop" ? "stop" : "start";
                    string legacyUri = "/api/sceneControl?action=" + state + "&id=" + scene.ID;
                    await SendRequest(HttpMethod.Get, legacyUri, cancellationToken);
                    break;
                case AlveMex.Data.FghcVersion.HCL:
                    string action = value == "Stop" ? "kill" : "execute";
                    string uri = "/api/scenes/" + scene.ID + "/" + action;
                    await SendRequest(HttpMethod.Post, uri, new JObject(), cancellationToken);
                    break;
            }
        }

        /// <summary>
        /// Turns one variable write into a callAction name and arguments, sends it, and may then
        /// update the local variables with the requested value.
        /// </summary>
        private async Task SetDeviceVariableFromView(FghcDevice device, FghcVariable variable, string value, CancellationToken cancellationToken)
        {
            string attribute = variable.Attribute;
            
            // For attributes starting with "uiCallbacks.", the second dot-separated segment is the
            // element name and the value is the event type. For example, attribute
            // "uiCallbacks.btn1" with value "onReleased" calls callUIEvent with
            // elementName=btn1&eventType=onReleased. No local update follows.
            if (attribute?.StartsWith("uiCallbacks.") == true)
            {
                string elementName = attribute.Split('.')[1];
                string uri = $"/api/plugins/callUIEvent?deviceID={device.ID}&elementName={elementName}&eventType={value}";

                await SendRequest(HttpMethod.Get, uri, cancellationToken);
                
                return;
            }

            // Lock, roller shutter and barrier writes clear this flag, so their shown state
            // changes only when the next poll reports it.
            bool updateOnSuccess = true;
            string action = string.Empty;

            switch (attribute)
            {
                case "value":
                    if (device.Type == FghcType.setPoint)
                    {
                        string mode;

                        // A setpoint write needs the device's current "mode" property and throws
                        // if that has not been reported yet.
                        if (!device.Properties.TryGetString("mode", out mode))
                        {
                            throw new KeyNotFoundException("Could not find 'mode'");
                        }

                        // Decimal commas become dots. For example, mode "1" and value "21,5" give
                        // "setThermostatSetpoint&arg1=1&arg2=21.5".
                        action = string.Format("setThermostatSetpoint&arg1={0}&arg2={1}", mode, value.Replace(",", "."));
                    }
                    else if (device.Type == FghcType.doorLock)
                    {
                        updateOnSuccess = false;

                        // A lock accepts only "true" or "false"; anything else throws.
                        if (value == "true")
                        {
                            action = "secure";
                        }
                        else if (value == "false")
                        {
                            action = "unsecure";
                        }
                        else
                        {
                            throw new Exception("Invalid value for lock");
                        }
                    }
                    else if (device.Type == FghcType.rollerShutter)
                    {
                        updateOnSuccess = false;

                        // "open", "close" and "stop" are sent as action names. Any other value is
                        // treated as a position, so "40" gives "setValue&arg1=40".
                        switch (value)
                        {
                            case "open":
                            case "close":
                            case "stop":
                                action = value;
                                break;
                            default:
                                action = string.Format("setValue&arg1={0}", value);
                                break;
                        }
                    }
                    else if (value == "true")
                    {
                        action = "turnOn";
                    }
                    else if (value == "false")
                    {
                        action = "turnOff";
                    }
                    else
                    {
                        action = "setValue&arg1=" + value;
                    }
                    break;
                case "color":
                    int r, g, b;
                    // The hex value is split into components by ColorConverter.HexToRgb. For
                    // example, r=255, g=0, b=0 gives "setColor&arg1=255&arg2=0&arg3=0&arg4=0",
                    // with the fourth argument always 0.
                    ColorConverter.HexToRgb(value, out r, out g, out b);
                    action = string.Format("setColor&arg1={0}&arg2={1}&arg3={2}&arg4={3}", r, g, b, 0);
                    break;
                case "heatingThermostatSetpoint":
                    // Decimal commas become dots, so "19,5" is sent as arg1=19.5.
                    action = "setHeatingThermostatSetpoint&arg1=" + value.Replace(",", ".");
                    break;
                case "coolingThermostatSetpoint":
                    action = "setCoolingThermostatSetpoint&arg1=" + value.Replace(",", ".");
                    break;
                // With no attribute the value itself is the action name, so "turnOn" sends
                // name=turnOn.
                case "":
                case null:
                    action = value;
                    break;
                default:
                    // A "ui." attribute that matches a virtual element calls it directly. A button
                    // sends pressButton with the element id and ignores the value, a slider sends
                    // setSlider with the value, and any other type throws NotSupportedException.
                    // An unmatched "ui." attribute falls through to the type checks below.
                    if (attribute.StartsWith("ui.") && device.VirtualElements != null)
                    {
                        FghcVirtualElement element;

                        if (device.VirtualElements.TryGetValue(attribute, out element))
                        {
                            switch (element.Type)
                            {
                                case "button":
                                    action = "pressButton&arg1=" + element.Id;
                                    break;
                                case "slider":
                                    action = "setSlider&arg1=" + element.Id + "&arg2=" + value;
                                    break;
                                default:
                                    throw new NotSupportedException();
                            }

                            // This break leaves the outer switch on the attribute, skipping the
                            // device-type fallbacks.
                            break;
                        }
                    }

                    // On a fanMode device, any attribute not handled above (such as "mode") sends
                    // setFanMode with the value.
                    if (device.Type == FghcType.fanMode)
                    {
                        action = string.Format("setFanMode&arg1={0}", value);
                    }
                    else if (device.Type == FghcType.barrier)
                    {
                        // A barrier accepts "Closed" and "Open", mapped to close and open.
                        updateOnSuccess = false;

                        if (value == "Closed")
                        {
                            action = "close";
                        }
                        else if (value == "Open")
                        {
                            action = "open";
                        }
                    }
                    else
                    {
                        // Generic attribute: "set" plus the attribute with its first letter
                        // upper-cased in the invariant culture, e.g. attribute "volume" with value "30" gives
                        // setVolume&arg1=30. An empty attribute is handled above and never reaches
                        // here, so attribute[0] exists.
                        action = string.Format("set{0}&arg1={1}", char.ToUpperInvariant(attribute[0]) + attribute.Substring(1), value);
                    }
                    break;
            }

            // The action string is appended unescaped, so its "&argN=" parts become separate query
            // parameters. For example, device 57 with "setValue&arg1=40" gives
            // "/api/callAction?deviceID=57&name=setValue&arg1=40".
            string uri2 = $"/api/callAction?deviceID={device.ID}&name={action}";
            JToken token = await SendRequest(HttpMethod.Get, uri2, cancellationToken);

            // The local variables are updated with the requested value unless the response has
            // result.result that is non-empty and not "0". For example, {"result":{"result":"1"}}
            // suppresses the update, while a numeric 0 reads as "0" and allows it. A null
            // response, from an unparsable body, also allows it.
            if (updateOnSuccess)
            {
                bool shouldUpdateLocalViews = true;

                JToken result = token?["result"];
                
                if (result != null && result.Type == JTokenType.Object)
                {
                    string innerResult = (string)result["result"];

                    if (!string.IsNullOrEmpty(innerResult) && innerResult != "0")
                    {
                        shouldUpdateLocalViews = false;
                    }
                }

                if (shouldUpdateLocalViews)
                {
                    // The requested value is pushed, not a value read back from the device. For
                    // example, "true" is shown at once for a switch.
                    UpdateVariables(device, variable, value);
                }
            }
        }

        /// <summary>
        /// Stores one JSON property into device.Properties, expanding quick-app variables into one
        /// key per entry.
        /// </summary>
        private void UpdateProperties(FghcDevice device, JProperty property)
        {
            JToken value = property.Value;

            // quickAppVariables may arrive as an array or as a string containing a JSON array. A
            // string that fails to parse is swallowed and then stored below as a plain property.
            if (property.Name == "quickAppVariables")
            {
                JValue jValue = value as JValue;

                if (jValue != null && jValue.Type == JTokenType.String)
                {
                    try
                    {
                        value = JArray.Parse((string)jValue);
                    }
                    catch { }
                }

                JArray variables = value as JArray;

                if (variables != null)
                {
                    foreach (JToken token in variables)
                    {
                        string _name = (string)token["name"];

                        if (!string.IsNullOrEmpty(_name))
                        {
                            // Each named entry is stored as "quickAppVariables.<name>", so an
                            // entry named "mode" becomes Properties["quickAppVariables.mode"].
                            // Entries without a name are skipped.
                            device.Properties["quickAppVariables." + _name] = (string)token["value"]?.ToStandardizedString();
                        }
                    }

                    // Returns so the raw array is not also stored under "quickAppVariables".
                    return;
                }
            }

            JValue typedValue = value as JValue;

            // String values containing a comma, such as "255,0,0,0" or "0,1,2", are kept verbatim.
            // That is the form the color and supportedModes handling splits on commas.
            if (typedValue != null && typedValue.Type == JTokenType.String && typedValue.Value<string>().Contains(','))
            {
                device.Properties[property.Name] = (string)typedValue;
            }
            else
            {
                // All other values are stored through ToStandardizedString. A missing value is
                // stored as null.
                device.Properties[property.Name] = value?.ToStandardizedString();
            }
        }

        /// <summary>
        /// Refreshes every variable bound to any loaded device.
        /// </summary>
        private void UpdateVariables()
        {
            foreach (FghcDevice device in Devices.Values)
            {
                UpdateVariables(device);
            }
        }

        /// <summary>
        /// Selects the device-category variables whose Identifier equals this device's id. A
        /// variable whose attribute is absent from Properties is left unchanged. Non-string
        /// property values pass on as null because of the as-cast.
        /// </summary>
        private void UpdateVariables(FghcDevice device)
        {
            foreach (FghcVariable variable in Variables.Cast<FghcVariable>().Where(x => x.Category == FghcCategory.device && x.Identifier == device.ID))
            {
                object value;

                if (variable.Attribute != null && device.Properties.TryGetValue(variable.Attribute, out value))
                {
                    UpdateVariables(device, variable, value as string);
                }
            }
        }

        /// <summary>
        /// Formats one raw property string for a variable: color conversion, mode labels,
        /// timestamps, rounding and unit. It then calls SetVariable, or ResetVariable for an
        /// invalid timestamp.
        /// </summary>
        private void UpdateVariables(FghcDevice device, FghcVariable variable, string value)
        {
            string finalValue = value;

            // A "r,g,b,..." string is turned into HSV and back into hex with the value component
            // forced to 1, so brightness is dropped from the shown color. Fewer than three parts
            // leaves the raw string, and int.Parse throws on a non-integer part.
            if (variable.Attribute == "color" && finalValue != null)
            {
                string[] rgbArray = value.Split(',');

                if (rgbArray.Length >= 3)
                {
                    double h, s, v;

                    ColorConverter.RGBtoHSV(int.Parse(rgbArray[0]), int.Parse(rgbArray[1]), int.Parse(rgbArray[2]), out h, out s, out v);

                    finalValue = ColorConverter.HsvToHex(h, s, 1);
                }
            }

            // -1 means no rounding; the cases below set 0 or 1 digits.
            int roundingDigits = -1;

            string unit = null;
            switch (variable.Attribute)
            {
                // The numeric-to-label mapping applies only to capability variables on
                // operatingMode devices. Any unlisted code shows "Unknown".
                case "mode":
                    if (variable.IsCapability && device.Type == FghcType.operatingMode)
                    {
                        switch (value)
                        {
                            case "10":
                                finalValue = "Auto";
                                break;
                            case "2":
                                finalValue = "Cool";
                                break;
                            case "1":
                                finalValue = "Heat";
                                break;
                            case "0":
                                finalValue = "Off";
                                break;
                            default:
                                finalValue = "Unknown";
                                break;
                        }
                    }
                    break;
                // The list of codes becomes labels, and codes without a label are dropped. For
                // example, "0,1,10" gives ["Off","Heat"]. The early return skips rounding and
                // units.
                case "supportedModes":
                    if (variable.IsCapability && device.Type == FghcType.operatingMode && value != null)
                    {
                        string[] array = value.Split(',');

                        var list = new List<string>();
                        foreach (string item in array)
                        {
                            switch (item)
                            {
                                case "2":
                                    list.Add("Cool");
                                    break;
                                case "1":
                                    list.Add("Heat");
                                    break;
                                case "0":
                                    list.Add("Off");
                                    break;
                            }
                        }

                        variable.SetVariable(list.ToArray());

                        return;
                    }
                    break;
                // The value is read as Unix seconds and set as a UTC DateTime. Null, unparsable,
                // zero or negative values reset the variable instead.
                case "lastBreached":
                    long timestamp;
                    if (value != null && long.TryParse(value, out timestamp) && timestamp > 0)
                    {
                        variable.SetVariable(DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime);
                    }
                    else
                    {
                        variable.ResetVariable();
                    }
                    return;
                case "heatingThermostatSetpoint":
                case "coolingThermostatSetpoint":
                    // The setpoint unit comes from the device's "unit" property, and no rounding
                    // is applied.
                    device.Properties.TryGetString("unit", out unit);
                    break;
                // Weather-style attributes get fixed units and precision. For example, Temperature
                // 21.46 becomes 21.5 with unit "C".
                case "Temperature":
                    roundingDigits = 1;
                    unit = "C";
                    break;
                case "Humidity":
                    roundingDigits = 0;
                    unit = "%";
                    break;
                case "Pressure":
                    roundingDigits = 1;
                    unit = "mbar";
                    break;
                case "Wind":
                    roundingDigits = 0;
                    unit = "km/h";
                    break;
                // Power is rounded to one digit only when the device lists a "power" interface.
                case "power":
                    if (device.Interfaces != null && device.Interfaces.Contains("power"))
                    {
                        roundingDigits = 1;
                    }
                    break;
                case "energy":
                    roundingDigits = 1;
                    break;
                // For Level variables, Convert99to100 turns "99" into "100"; the unit is not read
                // then. Otherwise the device's "unit" picks the formatting: "C" on a setPoint goes
                // through TemperatureConverter.RoundToNearestPoint5, other "C" values round to one
                // digit, and "F" or "%" round to whole numbers.
                case "targetLevel":
                case "value":
                    if (variable.Convert99to100 && value == "99")
                    {
                        finalValue = "100";
                    }
                    else if (device.Properties.TryGetString("unit", out unit))
                    {
                        switch (unit)
                        {
                            case "C":
                                if (device.Type == FghcType.setPoint)
                                {
                                    double temp;
                                    if (finalValue != null && double.TryParse(finalValue, out temp))
                                    {
                                        finalValue = TemperatureConverter.RoundToNearestPoint5(temp).ToString();
                                    }
                                }
                                else
                                {
                                    roundingDigits = 1;
                                }
                                break;
                            case "F":
                            case "%":
                                roundingDigits = 0;
                                break;
                        }
                    }
                    break;
            }

            double tempValue;
            // Parsing and ToString use the current culture, and Math.Round rounds midpoints to
            // even. So 22.5 with 0 digits becomes "22", while 23.5 becomes "24". Values that do
            // not parse are passed on unrounded.
            if (roundingDigits != -1 && finalValue != null && double.TryParse(finalValue, out tempValue))
            {
                finalValue = Math.Round(tempValue, roundingDigits).ToString();
            }

            // A unit is attached only when one of the cases above found or set it.
            if (unit != null)
            {
                variable.SetVariable(finalValue, unit);
            }
            else
            {
                variable.SetVariable(finalValue);
            }
        }

        /// <summary>
        /// Candidates are the device with id parentId plus its direct children, in that order,
        /// keeping only those with non-null Actions that match the predicate. The Actions check
        /// runs first, so predicates may use x.Actions freely. When more than one matches, visible
        /// ones are preferred. For example, a matching hidden parent 10 and a visible child 12
        /// yield 12. An unknown id returns null.
        /// </summary>
        private FghcDevice FindDevice(string parentId, Func<FghcDevice, bool> predicate)
        {
            FghcDevice parent;

            if (Devices.TryGetValue(parentId, out parent))
            {
                var filtered = new[] { parent }.Concat(parent.Children).Where(x => x.Actions != null && predicate(x));

                if (filtered.Count() > 1)
                {
                    var anyVisible = filtered.Where(x => x.Visible);

                    if (anyVisible.Count() > 0)
                    {
                        filtered = anyVisible;
                    }
                }

                return filtered.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Rewrites each non-scene variable from a capability name (such as "Switch" or
        /// "Temperature") to a concrete device id and property name, searching the variable's
        /// device and its direct children. It runs at most once per variable load, only when
        /// DeviceService.DeviceObjectsSupported is set and at least one FghcVariable exists.
        /// </summary>
        private void UpdateVariableProperties()
        {
            if (!_deviceObjVariablesUpdated && DeviceService.DeviceObjectsSupported)
            {
                IEnumerable<FghcVariable> fibaroVariables = Variables.OfType<FghcVariable>();

                if (fibaroVariables.Any())
                {
                    // The guard is set before the loop, so a second PrepareWorker in the same load
                    // does nothing even if this pass throws.
                    _deviceObjVariablesUpdated = true;

                    foreach (FghcVariable variable in fibaroVariables)
                    {
                        if (variable.Category != FghcCategory.scene)
                        {
                            FghcDevice device = null;
                            string attribute = null;

                            bool isCapability = true;

                            switch (variable.Attribute)
                            {
                                // Tries, in order: a device with turnOn/turnOff and a value, then
                                // binarySwitch, colorController and multilevelSwitch devices with
                                // a value. Only if all of those fail does it fall back to a
                                // turnOn/turnOff device reporting "power".
                                case "Switch":
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("turnOn") && x.Actions.ContainsKey("turnOff") && x.Properties.ContainsKey("value"));

                                    if (device == null)
                                    {
                                        device = FindDevice(variable.Identifier, x => x.Type == FghcType.binarySwitch && x.Properties.ContainsKey("value"));

                                        if (device == null)
                                        {
                                            device = FindDevice(variable.Identifier, x => x.Type == FghcType.colorController && x.Properties.ContainsKey("value"));

                                            if (device == null)
                                            {
                                                device = FindDevice(variable.Identifier, x => x.Type == FghcType.multilevelSwitch && x.Properties.ContainsKey("value"));
                                            }
                                        }
                                    }

                                    attribute = "value";

                                    if (device != null)
                                    {
                                        break;
                                    }

                                    // Only show "power" if there is no "value"
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("turnOn") && x.Actions.ContainsKey("turnOff") && x.Properties.ContainsKey("power"));

                                    attribute = "power";
                                    break;
                                case "Level":
                                    // Marks the variable so that a reported "99" is shown as "100"
                                    // in UpdateVariables.
                                    variable.Convert99to100 = true;
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setValue"));
                                    attribute = "value";
                                    break;
                                case "Color":
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setColor"));
                                    attribute = "color";
                                    break;
                                case "Door":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.barrier);
                                    attribute = "state";
                                    break;
                                case "Lock":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.doorLock);
                                    attribute = "value";
                                    break;
                                case "Illuminance":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.lightSensor);
                                    attribute = "value";
                                    break;
                                case "Mute":
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setMute"));
                                    attribute = "mute";
                                    break;
                                case "Volume":
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setVolume"));
                                    attribute = "volume";
                                    break;
                                case "ThermostatFanMode":
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setFanMode") && x.Type == FghcType.fanMode);
                                    attribute = "mode";
                                    break;
                                case "ThermostatMode":
                                    // An hvacSystem with setThermostatMode is preferred. An
                                    // operatingMode device with setMode is the fallback, and its
                                    // numeric mode codes are mapped to labels.
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setThermostatMode") && x.Type == FghcType.hvacSystem);
                                    attribute = "thermostatMode";

                                    if (device != null)
                                    {
                                        break;
                                    }

                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setMode") && x.Type == FghcType.operatingMode);
                                    attribute = "mode";
                                    break;
                                case "SupportedThermostatModes":
                                    // Same preference as ThermostatMode. The operatingMode
                                    // fallback reads "supportedModes", which UpdateVariables turns
                                    // into a label array.
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setThermostatMode") && x.Type == FghcType.hvacSystem);
                                    attribute = "supportedThermostatModes";

                                    if (device != null)
                                    {
                                        break;
                                    }

                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setMode") && x.Type == FghcType.operatingMode);
                                    attribute = "supportedModes";
                                    break;
                                case "WindowShade":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.rollerShutter);
                                    attribute = "value";
                                    break;
                                case "CoolingSetpoint":
                                    // Prefers a separate cooling setpoint on an hvacSystem and
                                    // falls back to the "value" of a setPoint device.
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setCoolingThermostatSetpoint") && x.Type == FghcType.hvacSystem);
                                    attribute = "coolingThermostatSetpoint";

                                    if (device != null)
                                    {
                                        break;
                                    }

                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setThermostatSetpoint") && x.Type == FghcType.setPoint);
                                    attribute = "value";
                                    break;
                                case "HeatingSetpoint":
                                    // Prefers a separate heating setpoint on an hvacSystem and
                                    // falls back to the "value" of a setPoint device.
                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setHeatingThermostatSetpoint") && x.Type == FghcType.hvacSystem);
                                    attribute = "heatingThermostatSetpoint";

                                    if (device != null)
                                    {
                                        break;
                                    }

                                    device = FindDevice(variable.Identifier, x => x.Actions.ContainsKey("setThermostatSetpoint") && x.Type == FghcType.setPoint);
                                    attribute = "value";
                                    break;
                                case "Humidity":
                                    // Prefers a dedicated humidity sensor's value and falls back
                                    // to a weather device's "Humidity", which UpdateVariables
                                    // shows with "%" and no decimals.
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.humiditySensor);
                                    attribute = "value";

                                    if (device != null)
                                    {
                                        break;
                                    }

                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.weather);
                                    attribute = "Humidity";
                                    break;
                                case "Temperature":
                                    // Prefers a dedicated temperature sensor's value and falls
                                    // back to a weather device's "Temperature", shown in
                                    // UpdateVariables with "C" and one decimal.
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.temperatureSensor);
                                    attribute = "value";

                                    if (device != null)
                                    {
                                        break;
                                    }

                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.weather);
                                    attribute = "Temperature";
                                    break;
                                case "Battery":
                                    // Battery is looked up on the identified device itself, not
                                    // among its children.
                                    Devices.TryGetValue(variable.Identifier, out device);
                                    attribute = "batteryLevel";
                                    break;
                                case "Power":
                                    device = FindDevice(variable.Identifier, x => x.Interfaces != null && x.Interfaces.Contains("power") && x.Properties.ContainsKey("power"));
                                    attribute = "power";
                                    break;
                                case "Energy":
                                    device = FindDevice(variable.Identifier, x => x.Interfaces != null && x.Interfaces.Contains("energy") && x.Properties.ContainsKey("energy"));
                                    attribute = "energy";
                                    break;
                                case "Pressure":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.weather);
                                    attribute = "Pressure";
                                    break;
                                case "Binary":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.binarySensor);
                                    attribute = "value";
                                    break;
                                case "LastBinary":
                                    // Each Last* capability reads "lastBreached" from the same
                                    // device type as its plain counterpart, and UpdateVariables
                                    // turns that into a DateTime.
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.binarySensor);
                                    attribute = "lastBreached";
                                    break;
                                case "CarbonMonoxide":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.coDetector);
                                    attribute = "value";
                                    break;
                                case "LastCarbonMonoxide":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.coDetector);
                                    attribute = "lastBreached";
                                    break;
                                case "Contact":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.doorWindowSensor);
                                    attribute = "value";
                                    break;
                                case "LastContact":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.doorWindowSensor);
                                    attribute = "lastBreached";
                                    break;
                                case "Motion":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.motionSensor);
                                    attribute = "value";
                                    break;
                                case "LastMotion":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.motionSensor);
                                    attribute = "lastBreached";
                                    break;
                                case "Smoke":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.smokeSensor);
                                    attribute = "value";
                                    break;
                                case "LastSmoke":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.smokeSensor);
                                    attribute = "lastBreached";
                                    break;
                                case "TemperatureAlarm":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.heatDetector);
                                    attribute = "value";
                                    break;
                                case "LastTemperatureAlarm":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.heatDetector);
                                    attribute = "lastBreached";
                                    break;
                                case "Water":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.floodSensor);
                                    attribute = "value";
                                    break;
                                case "LastWater":
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.floodSensor);
                                    attribute = "lastBreached";
                                    break;
                                case "Wind":
                                    // Prefers a dedicated wind sensor's value and falls back to a
                                    // weather device's "Wind", shown in km/h with no decimals.
                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.windSensor);
                                    attribute = "value";

                                    if (device != null)
                                    {
                                        break;
                                    }

                                    device = FindDevice(variable.Identifier, x => x.Type == FghcType.weather);
                                    attribute = "Wind";
                                    break;
                                default:
                                    // Any other attribute is a raw property name: the device is
                                    // looked up directly and the variable is marked as not a
                                    // capability.
                                    Devices.TryGetValue(variable.Identifier, out device);
                                    attribute = variable.Attribute;
                                    isCapability = false;
                                    break;
                            }

                            // UpdateVariables reads IsCapability to decide whether mode codes are
                            // mapped to labels.
                            variable.IsCapability = isCapability;

                            // On a match, the variable is repointed to the chosen device and
                            // property. Without one, the identifier stays and the attribute
                            // becomes "value". For example, a Battery variable whose id is missing
                            // from Devices ends up reading "value".
                            if (device != null && attribute != null)
                            {
                                variable.Data.Identifier = device.ID;
                                variable.Data.Attribute = attribute;
                            }
                            else
                            {
                                variable.Data.Attribute = "value";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lower numbers come first in GetAutoGenObjects' OrderBy, which picks the device whose
        /// name and room label a generated device. Switches, shutters, locks and the listed sensors
        /// rank 1, and every other type ranks 2.
        /// </summary>
        private int GetNamePriority(FghcType fghcType)
        {
            switch (fghcType)
            {
                case FghcType.binarySwitch:
                case FghcType.multilevelSwitch:
                case FghcType.rollerShutter:
                case FghcType.barrier:
                case FghcType.doorLock:
                case FghcType.doorWindowSensor:
                case FghcType.motionSensor:
                case FghcType.floodSensor:
                case FghcType.setPoint:
                case FghcType.accelerometer:
                case FghcType.smokeSensor:
                case FghcType.coDetector:
                    return 1;
                default:
                    return 2;
            }
        }

        /// <summary>
        /// Returns true for the types whose single visible device gives its own id to the generated
        /// device, instead of the group node's id.
        /// </summary>
        private bool GetPrefersChild(FghcType fghcType, string parentId)
        {
            switch (fghcType)
            {
                case FghcType.binarySwitch:
                case FghcType.multilevelSwitch:
                case FghcType.colorController:
                case FghcType.rollerShutter:
                case FghcType.doorLock:
                case FghcType.weather:
                case FghcType.multimedia:
                case FghcType.remoteController:
                case FghcType.virtualDevice:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Proposes devices and scenes from the given source's loaded device tree, fetching rooms
        /// fresh for naming. source must be an FghcClient that has already connected, since its
        /// Devices and Scenes are read directly.
        /// </summary>
        internal override async Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var autoGenGroups = new List<Data.Device>();

            FghcClient fibaro = source as FghcClient;

            FghcRoom[] fibaroRooms = await fibaro.GetRooms(cancellationToken);

            foreach (FghcDevice visibleObj in fibaro.Devices.Values)
            {
                // A visible virtual device with elements becomes one device with a custom
                // attribute for each element key (its PropertyName).
                if (visibleObj.Type == FghcType.virtualDevice && visibleObj.VirtualElements != null && visibleObj.VirtualElements.Count > 0 && visibleObj.Visible)
                {
                    var builder = new DeviceBuilder(visibleObj.ID);

                    builder.Name = visibleObj.Name;

                    foreach (var key in visibleObj.VirtualElements.Keys)
                    {
                        builder.CustomAttributes.Add(key);
                    }

                    autoGenGroups.Add(builder.Build());
                }
                else if (visibleObj.Type != FghcType.controller)
                {
                    // Only nodes that have children, or whose parent id is "0", start a group.
                    // Childless non-root devices are reached only through their parent.
                    if (visibleObj.Children.Count > 0 || visibleObj.ParentID == "0")
                    {
                        IEnumerable<FghcDevice> visibleChildren;

                        // If no device type other than device, unknown, user or controller occurs
                        // more than once among the visible children, the whole node becomes a
                        // single generated device. Otherwise each visible child becomes its own
                        // device. For example, two visible binarySwitch children give two devices.
                        if (!visibleObj.Children.Where(x => x.Visible)
                                                .GroupBy(y => y.Type)
                                                .Where(x => x.Count() > 1)
                                                .Where(y => y.Key != FghcType.device &&
                                                        y.Key != FghcType.unknown &&
                                                        y.Key != FghcType.user &&
                                                        y.Key != FghcType.controller)
                                                    .Any())
                        {
                            visibleChildren = new[] { visibleObj };
                        }
                        else
                        {
                            visibleChildren = visibleObj.Children.Where(x => x.Visible);
                        }

                        foreach (FghcDevice child in visibleChildren)
                        {
                            // The group is the child's own children followed by the child itself,
                            // keeping only visible members.
                            IEnumerable<FghcDevice> allVisibleObjs = child.Children.Concat(new[] { child })
                                                                      .Where(x => x.Visible);

                            // OrderBy is stable, so among equal priorities the first visible
                            // grandchild wins and the child itself comes last.
                            FghcDevice defaultVisibleObj = allVisibleObjs.OrderBy(f => GetNamePriority(f.Type))
                                                                         .FirstOrDefault();

                            if (defaultVisibleObj == null)
                            {
                                continue;
                            }

                            // When exactly one member is visible and its type prefers the child,
                            // that member's id is used; otherwise the group node's id is used. For
                            // example, a hidden node with one visible binarySwitch below it takes
                            // the switch's id.
                            FghcDevice possibleRemainingChild = allVisibleObjs.Count() == 1 && GetPrefersChild(defaultVisibleObj.Type, child.ID) ? defaultVisibleObj : child;

                            var builder = new DeviceBuilder(possibleRemainingChild.ID);

                            // Battery support is judged only from the device whose id the
                            // generated device carries.
                            if (possibleRemainingChild.Properties.ContainsKey("batteryLevel"))
                            {
                                builder.IsBattery = true;
                            }

                            // Capability flags are collected from every visible member of the
                            // group, so a switch and a power meter under one node yield a single
                            // device with both.
                            foreach (FghcDevice visibleSubObj in allVisibleObjs)
                            {
                                if (visibleSubObj.Interfaces != null)
                                {
                                    if (visibleSubObj.Interfaces.Contains("power") && visibleSubObj.Properties.ContainsKey("power"))
                                    {
                                        builder.IsPowerMeter = true;
                                    }

                                    if (visibleSubObj.Interfaces.Contains("energy") && visibleSubObj.Properties.ContainsKey("energy"))
                                    {
                                        builder.IsEnergyMeter = true;
                                    }
                                }

                                switch (visibleSubObj.Type)
                                {
                                    case FghcType.barrier:
                                        builder.IsDoorControl = true;
                                        break;
                                    case FghcType.binarySensor:
                                        builder.IsBinarySensor = true;
                                        break;
                                    case FghcType.binarySwitch:
                                        builder.IsSwitch = true;
                                        break;
                                    case FghcType.coDetector:
                                        builder.IsCarbonMonoxideDetector = true;
                                        break;
                                    case FghcType.colorController:
                                        builder.IsSwitch = true;
                                        builder.IsSwitchLevel = true;
                                        builder.IsColorControl = true;
                                        break;
                                    case FghcType.doorLock:
                                        builder.IsLock = true;
                                        break;
                                    case FghcType.doorWindowSensor:
                                        builder.IsContactSensor = true;
                                        break;
                                    case FghcType.floodSensor:
                                        builder.IsWaterSensor = true;
                                        break;
                                    case FghcType.heatDetector:
                                        builder.IsTemperatureAlarm = true;
                                        break;
                                    case FghcType.humiditySensor:
                                        builder.IsRelativeHumidityMeasurement = true;
                                        break;
                                    case FghcType.lightSensor:
                                        builder.IsIlluminanceMeasurement = true;
                                        break;
                                    case FghcType.motionSensor:
                                        builder.IsMotionSensor = true;
                                        break;
                                    case FghcType.multilevelSwitch:
                                        builder.IsSwitch = true;
                                        builder.IsSwitchLevel = true;
                                        break;
                                    case FghcType.multimedia:
                                        if (visibleSubObj.Actions.ContainsKey("turnOn") && visibleSubObj.Actions.ContainsKey("turnOff"))
                                        {
                                            builder.IsSwitch = true;
                                        }

                                        if (visibleSubObj.Properties.ContainsKey("mute"))
                                        {
                                            builder.IsAudioMute = true;
                                        }

                                        if (visibleSubObj.Properties.ContainsKey("volume"))
                                        {
                                            builder.IsAudioVolume = true;
                                        }
                                        break;
                                    case FghcType.operatingMode:
                                        builder.IsThermostatMode = true;
                                        break;
                                    case FghcType.rollerShutter:
                                        builder.IsSwitchLevel = true;
                                        builder.IsWindowShade = true;
                                        break;
                                    case FghcType.fanMode:
                                        builder.IsThermostatFanMode = true;
                                        break;
                                    case FghcType.hvacSystem:
                                        // These are plain assignments rather than ORs, so each of
                                        // these three flags ends up with the value from the last
                                        // hvacSystem member reached.
                                        builder.IsThermostatHeatingSetpoint = visibleSubObj.Actions.ContainsKey("setHeatingThermostatSetpoint");
                                        builder.IsThermostatCoolingSetpoint = visibleSubObj.Actions.ContainsKey("setCoolingThermostatSetpoint");
                                        builder.IsThermostatMode = visibleSubObj.Actions.ContainsKey("setThermostatMode");
                                        break;
                                    case FghcType.setPoint:
                                        string supportedModes;
                                        // In supportedModes, "1" means heating and "2" means
                                        // cooling, so "0,1,2" enables both setpoints.
                                        if (visibleSubObj.Properties.TryGetString("supportedModes", out supportedModes))
                                        {
                                            string[] split = supportedModes?.Split(',');
                                            if (split.Contains("1"))
                                            {
                                                builder.IsThermostatHeatingSetpoint = true;
                                            }
                                            if (split.Contains("2"))
                                            {
                                                builder.IsThermostatCoolingSetpoint = true;
                                            }
                                        }
                                        break;
                                    case FghcType.smokeSensor:
                                        builder.IsSmokeDetector = true;
                                        break;
                                    case FghcType.temperatureSensor:
                                        builder.IsTemperatureMeasurement = true;
                                        break;
                                    case FghcType.weather:
                                        builder.IsTemperatureMeasurement = true;
                                        builder.IsRelativeHumidityMeasurement = true;
                                        builder.IsPressureMeasurement = true;
                                        builder.IsWindMeasurement = true;
                                        break;
                                    case FghcType.windSensor:
                                        builder.IsWindMeasurement = true;
                                        break;
                                }
                            }

                            bool hasAnyCapabilities = builder.AnyCapabilities();

                            // A group with no recognised capability still becomes a generic value
                            // device when its default member has a "value" property. Its custom
                            // attributes are "value" and, when present, "unit".
                            if (!hasAnyCapabilities && defaultVisibleObj.Properties.ContainsKey("value"))
                            {
                                builder.IsFibaroValue = true;

                                builder.CustomAttributes.Add("value");
                                if (defaultVisibleObj.Properties.ContainsKey("unit"))
                                {
                                    builder.CustomAttributes.Add("unit");
                                }

                                hasAnyCapabilities = true;
                            }

                            if (hasAnyCapabilities)
                            {
                                // The name is prefixed with the room name when the default
                                // member's RoomID matches a room. For example, room "Kitchen" and
                                // device "Lamp" give "Kitchen Lamp".
                                var room = fibaroRooms.Where(x => x.ID == defaultVisibleObj.RoomID).FirstOrDefault();
                                builder.Name = room == null ? defaultVisibleObj.Name : $"{room.Name} {defaultVisibleObj.Name}";
                                autoGenGroups.Add(builder.Build());
                            }
                        }
                    }
                }
            }

            // Every loaded scene becomes a scene object whatever its state, using the list cached
            // at the first Connect.
            foreach (var visibleObj in fibaro.Scenes)
            {
                var builder = new SceneBuilder(visibleObj.ID);

                builder.Name = visibleObj.Name;

                autoGenGroups.Add(builder.Build());
            }

            return autoGenGroups;
        }
    }
}
