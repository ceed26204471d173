/*
 * Connects to the Lightify cloud REST API with OAuth. The tokens are kept in settings, every
 * request sends a bearer token, and a 401 or 403 reply triggers one token refresh and one retry.
 * Connect loads the groups and their scene names, and then PrepareWorker and each DoWork pass
 * fetch all devices into Lights and copy their attribute values into the bound variables. Writes
 * from the view are sent as PATCH requests or scene activations. The matching variables are then
 * updated at once and stamped, so that polls leave them alone for 40 seconds. UpdateVariables and
 * group writes read Groups, which UpdateGroups fills.
 */
namespace AlveMex.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using HttpClient = System.Net.Http.HttpClient;
    using HttpMethod = System.Net.Http.HttpMethod;
    using System.Threading;
    using System.Threading.Tasks;
    using AlveMex.Data;
    using Newtonsoft.Json.Linq;
    using Net.Connectivity;
    using Net.Http;
    using Settings;

    internal class LightifyClient : BaseDeviceSource
    {
        private const string DefaultClientID = "YOUR_LIGHTIFY_CLIENT_ID";
        private const string DefaultClientSecret = "YOUR_LIGHTIFY_CLIENT_SECRET";
        private const string DefaultURI = "https://na.lightify-api.com";
        private const string DefaultRedirectURI = "http://oauth-redirect.example/oauth/lightify";

        protected HttpClient Client { get; }
        internal LightifyGroup[] Groups { get; private set; }
        internal Dictionary<string, LightifyLight> Lights { get; }

        /// <summary>
        /// Only internet availability is checked; token presence is handled separately by
        /// RequiresAuthorization.
        /// </summary>
        protected override bool CanConnect => NetworkInformation.IsInternetAvailable;
        public Data.LightifyClient Data => base.Data as Data.LightifyClient;
        public override int DelayBetweenConsecutiveWrites => 2500;

        private string URI
        {
            get { return this.Data.URI; }
            set { this.Data.URI = value; }
        }

        private string RedirectURI
        {
            get { return this.Data.RedirectURI; }
            set { this.Data.RedirectURI = value; }
        }

        private string ClientID
        {
            // A null or empty configured ID falls back to DefaultClientID; ClientSecret below does
            // the same.
            get { return (string.IsNullOrEmpty(this.Data.OAuthClientID) ? DefaultClientID : this.Data.OAuthClientID); }
            set { this.Data.OAuthClientID = value; }
        }

        private string ClientSecret
        {
            get { return (string.IsNullOrEmpty(this.Data.OAuthClientSecret) ? DefaultClientSecret : this.Data.OAuthClientSecret); }
            set { this.Data.OAuthClientSecret = value; }
        }

        private string AccessToken
        {
            // Tokens live in the source's settings rather than in Data. SendOAuthRequest and the
            // failure paths write them, and DeviceSettings.Save persists them.
            get { return this.GetSetting("AccessToken"); }
            set { this.SetSetting("AccessToken", value); }
        }

        private string RefreshToken
        {
            get { return this.GetSetting("RefreshToken"); }
            set { this.SetSetting("RefreshToken", value); }
        }

        #region Constructor
        /// <summary>
        /// Lights starts empty, and Groups stays null until UpdateGroups runs.
        /// </summary>
        public LightifyClient(Data.LightifyClient data) : base(data, new LightifyVariableGenerator())
        {
            this.Lights = new Dictionary<string, LightifyLight>();
            this.Client = HttpClientManager.Get();
        }
        #endregion  //  Constructor

        public override bool CanMerge(BaseDeviceSource source)
        {
            // Compares effective IDs, so two sources that both use the default ID can merge. The
            // cast throws InvalidCastException if source is not a LightifyClient.
            return this.ClientID == ((LightifyClient) source).ClientID;
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new LightifyVariable(data as Data.LightifyVariable);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            foreach (LightifyVariable variable in this.Variables)
            {
                // A MinValue stamp makes the 40-second hold in UpdateVariables expire at once, so
                // the first poll after connecting overwrites every variable.
                variable.SetTimestamp = DateTime.MinValue;
            }

            // Groups are fetched only while none are loaded, so an account with zero groups
            // refetches them on every connect.
            if ((this.Groups == null) || (this.Groups.Length == 0))
            {
                await this.UpdateGroups(cancellationToken);
            }
        }

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            AuthorizationRequestedEventArgs args = new AuthorizationRequestedEventArgs();
            args.DeviceDescription = "lights";
            args.OAuthCodeHandler = RequestTokens;
            args.Title = this.Name;
            // A trailing slash on URI is trimmed before "/oauth2/authorize" is appended. Only the
            // redirect URI is escaped as a query value, and state is a fresh non-negative random
            // number on each call.
            args.OAuthUri = string.Format("{0}/oauth2/authorize?client_id={1}&state={2}&redirect_uri={3}&response_type=code", this.URI.TrimEnd('/'), this.ClientID, new Random().Next(), Uri.EscapeDataString(this.RedirectURI));
            args.RedirectUri = this.RedirectURI;
            // The embedded browser is used on every platform except Android and Windows10.
            args.UseEmbeddedBrowser = ((DeviceService.Current.Platform != MobileOS.Android) && (DeviceService.Current.Platform != MobileOS.Windows10));
            return args;
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            // Polls once straight away, without the 30-second wait used by DoWork.
            await this.UpdateLights(cancellationToken);
            this.UpdateVariables();
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            // Each pass waits 30 seconds before polling; cancelling during the wait throws
            // TaskCanceledException, so no poll happens.
            await Task.Delay(30000, cancellationToken);
            await this.UpdateLights(cancellationToken);
            this.UpdateVariables();
        }

        public override bool RequiresAuthorization()
        {
            // Either token missing means authorization is needed; a failed refresh clears both
            // tokens, so this then returns true.
            if (string.IsNullOrEmpty(this.AccessToken) || string.IsNullOrEmpty(this.RefreshToken))
            {
                return true;
            }

            return false;
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            LightifyVariable lightifyVariable = (LightifyVariable) variable;
            switch (lightifyVariable.Category)
            {
            case "device":
                // The local variables are updated only after the PATCH succeeds; if SetState
                // throws, they keep their old value.
                await this.SetState("/v4/devices/" + lightifyVariable.Identifier, lightifyVariable.Attribute, value, cancellationToken);
                this.UpdateVariablesFromSet("device", lightifyVariable.Identifier, lightifyVariable.Attribute, value, DateTime.Now);
                break;

            case "group":
                // First throws InvalidOperationException when no group has this id.
                LightifyGroup group = this.Groups.Where(x => x.Id == lightifyVariable.Identifier).First();
                if (lightifyVariable.Attribute == "scene")
                {
                    // A scene variable holds the scene name, so the group's id-to-name map is
                    // searched in reverse. With duplicate names the first match wins, and a name
                    // the group doesn't have throws InvalidOperationException.
                    string sceneId = group.Scenes.Where(x => x.Value == value).Select(y => y.Key).First();
                    await this.ActivateScene(sceneId, cancellationToken);
                }
                else
                {
                    await this.SetState("/v4/groups/" + lightifyVariable.Identifier, lightifyVariable.Attribute, value, cancellationToken);
                    if (group != null)
                    {
                        // The group's own variables and the same attribute on each member device
                        // are echoed, so device views show a group change without waiting for the
                        // next poll.
                        this.UpdateVariablesFromSet("group", lightifyVariable.Identifier, lightifyVariable.Attribute, value, DateTime.Now);
                        foreach (string device in group.Devices)
                        {
                            this.UpdateVariablesFromSet("device", device, lightifyVariable.Attribute, value, DateTime.Now);
                        }
                    }
                }
                break;

            case "scene":
                await this.ActivateScene(lightifyVariable.Identifier, cancellationToken);
                break;

            default:
                // Any category other than device, group or scene is rejected.
                throw new NotSupportedException();
            }
        }

        private async Task ActivateScene(string id, CancellationToken cancellationToken)
        {
            // Applies a scene by sending a PATCH with the "apply" action to the scene's own
            // endpoint.
            await this.SendRequestAndReadResponse(new HttpMethod("PATCH"), "/v4/scenes/" + id, "{\"action\": \"apply\"}", cancellationToken);
        }

        public LightifyLight GetDefaultLightForGroup(string groupId)
        {
            return GetDefaultLightForGroup(this.Lights, this.Groups, groupId);
        }

        /// <summary>
        /// Picks the light whose attributes stand for a group. Among online members it prefers one
        /// with color and temperature, then color only, then temperature only, then any online
        /// member. With no member online it takes the first member whatever its state, and it
        /// returns null for an unknown group id. Example: group devices [a, b], a online with only
        /// colorTemperature, b offline: no online light has color, so a is returned. Ties follow
        /// the enumeration order of the lights dictionary.
        /// </summary>
        public static LightifyLight GetDefaultLightForGroup(Dictionary<string, LightifyLight> lights, LightifyGroup[] groups, string groupId)
        {
            LightifyLight defaultLight = null;
            LightifyGroup group = groups.Where(x => x.Id == groupId).FirstOrDefault();
            if (group != null)
            {
                var light = lights.Values.Where(x => group.Devices.Contains(x.Id));
                var onlineLights = light.Where(x => x.Online);
                if (onlineLights.Count() > 0)
                {
                    defaultLight = onlineLights.Where(x => x.HasColor && x.HasTemperature).FirstOrDefault();
                    if (defaultLight == null)
                    {
                        defaultLight = onlineLights.Where(x => x.HasColor).FirstOrDefault();
                        if (defaultLight == null)
                        {
                            defaultLight = onlineLights.Where(x => x.HasTemperature).FirstOrDefault();
                            if (defaultLight == null)
                            {
                                defaultLight = onlineLights.FirstOrDefault();
                            }
                        }
                    }
                }
                else
                {
                    defaultLight = light.FirstOrDefault();
                }
            }

            return defaultLight;
        }

        public async Task<Dictionary<string, string>> GetScenes(CancellationToken cancellationToken)
        {
            var json = await this.SendRequestAndReadResponse(HttpMethod.Get, "/v4/scenes/", cancellationToken);
            // Maps each scene id to its name for UpdateGroups and the scene lookups.
            return ((JArray) json["scenes"]).ToSafeDictionary(x => (string) x["id"], x => (string) x["name"]);
        }

        /// <summary>
        /// On any failure both tokens are cleared and saved before rethrowing, so the source
        /// reports that it needs authorization again.
        /// </summary>
        private async Task RefreshTokens(CancellationToken cancellationToken)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("client_id", this.ClientID);
                parameters.Add("client_secret", this.ClientSecret);
                parameters.Add("refresh_token", this.RefreshToken);
                parameters.Add("grant_type", "refresh_token");
                await this.SendOAuthRequest(parameters, cancellationToken);
            }
            catch
            {
                this.AccessToken = string.Empty;
                this.RefreshToken = string.Empty;
                DeviceSettings.Save();
                throw;
            }
        }

        /// <summary>
        /// Runs as the OAuthCodeHandler once the user has authorized, and exchanges the returned
        /// code for tokens.
        /// </summary>
        private async Task RequestTokens(string code, CancellationToken cancellationToken)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("client_id", this.ClientID);
            parameters.Add("client_secret", this.ClientSecret);
            parameters.Add("code", code);
            parameters.Add("grant_type", "authorization_code");
            parameters.Add("redirect_uri", this.RedirectURI);
            await this.SendOAuthRequest(parameters, cancellationToken);
        }

        private async Task SendOAuthRequest(Dictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            // A form-encoded POST to the token endpoint is shared by the code exchange and the
            // refresh.
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, this.URI.TrimEnd('/') + "/oauth2/access_token"))
            {
                request.Content = new FormUrlEncodedContent(parameters);
                using (HttpResponseMessage response = await this.Client.SendAsync(request, cancellationToken))
                {
                    string json = await response.Content.ReadAsStringAsync();
                    // The body is read first, but a non-success status throws HttpRequestException
                    // here and leaves the stored tokens unchanged.
                    response.EnsureSuccessStatusCode();

                    JObject responseJson = JObject.Parse(json);
                    this.AccessToken = (string) responseJson["access_token"];
                    // A missing field stores null, which RequiresAuthorization treats as missing.
                    this.RefreshToken = (string) responseJson["refresh_token"];
                    DeviceSettings.Save();
                }
            }
        }

        private async Task SetState(string uri, string attribute, string value, CancellationToken cancellationToken)
        {
            string content;
            if (attribute == "color")
            {
                int red;
                int green;
                int blue;
                ColorConverter.HexToRgb(value, out red, out green, out blue);
                // Double braces are literal braces in string.Format, and white is always 255.
                // Example: red 255, green 0, blue 0 gives
                // {"colorRGBW":{"red":255,"green":0,"blue":0,"white":255}}.
                content = string.Format("{{\"colorRGBW\":{{\"red\":{0},\"green\":{1},\"blue\":{2},\"white\":255}}}}", red, green, blue);
            }
            else
            {
                // Every other attribute is sent as a JSON string keyed by its name, even numeric
                // ones. Example: brightness 50 gives {"brightness":"50"}.
                content = "{\"" + attribute + "\":\"" + value + "\"}";
            }

            await this.SendRequestAndReadResponse(new HttpMethod("PATCH"), uri, content, cancellationToken);
        }

        public Task<JToken> SendRequestAndReadResponse(HttpMethod method, string uri, CancellationToken cancellationToken)
        {
            // Both shorter overloads allow one refresh-and-retry on an authorization error.
            return this.SendRequestAndReadResponse(method, uri, null, true, cancellationToken);
        }

        public Task<JToken> SendRequestAndReadResponse(HttpMethod method, string uri, string content, CancellationToken cancellationToken)
        {
            return this.SendRequestAndReadResponse(method, uri, content, true, cancellationToken);
        }

        public async Task<JToken> SendRequestAndReadResponse(HttpMethod method, string uri, string content, bool tryAgainOnAuthorizationError, CancellationToken cancellationToken)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, this.URI.TrimEnd('/') + uri))
            {
                request.Headers.Add("Authorization", "Bearer " + this.AccessToken);
                if (content != null)
                {
                    request.Content = new StringContent(content, System.Text.Encoding.UTF8, "application/json");
                }

                using (HttpResponseMessage response = await this.Client.SendAsync(request, cancellationToken))
                {
                    // On the first try a 401 or 403 refreshes the tokens and retries once with
                    // retry disabled, so each call refreshes at most once. If the retry is also
                    // refused, the tokens are cleared in memory, not saved, and the body is still
                    // parsed below.
                    if ((response.StatusCode == System.Net.HttpStatusCode.Unauthorized) || (response.StatusCode == System.Net.HttpStatusCode.Forbidden))
                    {
                        if (tryAgainOnAuthorizationError)
                        {
                            await this.RefreshTokens(cancellationToken);
                            return await this.SendRequestAndReadResponse(method, uri, content, false, cancellationToken);
                        }
                        else
                        {
                            this.AccessToken = string.Empty;
                            this.RefreshToken = string.Empty;
                        }
                    }

                    string json = await response.Content.ReadAsStringAsync();
                    // The body must be JSON; an empty or non-JSON body makes JToken.Parse throw.
                    JToken jObject = JToken.Parse(json);
                    // error_description is checked before error, so the more detailed text becomes
                    // the exception message when both are present.
                    JToken jError = jObject["error_description"];
                    if (jError != null)
                    {
                        throw new Exception((string) jError);
                    }

                    jError = jObject["error"];
                    if (jError != null)
                    {
                        throw new Exception((string) jError);
                    }

                    return jObject;
                }
            }
        }

        private async Task UpdateGroups(CancellationToken cancellationToken)
        {
            // Scenes are fetched first so the scene ids of each group can be turned into names;
            // ids missing from that list are dropped, and repeated ids are kept once.
            Dictionary<string, string> scenes = await this.GetScenes(cancellationToken);
            List<LightifyGroup> groups = new List<LightifyGroup>();
            JToken json = await this.SendRequestAndReadResponse(HttpMethod.Get, "/v4/groups/", cancellationToken);
            foreach (JToken jGroup in (JArray) json["groups"])
            {
                LightifyGroup group = new LightifyGroup();
                group.Id = (string) jGroup["id"];
                group.Name = (string) jGroup["name"];
                group.Scenes = new Dictionary<string, string>();
                // A group without a "devices" array gets an empty member list, so the member loops
                // and lookups still work.
                group.Devices = jGroup["devices"]?.ToObject<string[]>() ?? new string[0];

                JArray jScenes = jGroup["scenes"] as JArray;
                if (jScenes != null)
                {
                    foreach (JToken sceneId in jScenes)
                    {
                        string key = (string) sceneId;
                        string name;
                        if (scenes.TryGetValue(key, out name))
                        {
                            if (!group.Scenes.ContainsKey(key))
                            {
                                group.Scenes.Add(key, name);
                            }
                        }
                    }
                }

                groups.Add(group);
            }

            // The whole array is replaced, so groups removed on the server disappear; Lights, by
            // contrast, never drops a device.
            this.Groups = groups.ToArray();
        }

        private async Task UpdateLights(CancellationToken cancellationToken)
        {
            JToken json = await this.SendRequestAndReadResponse(HttpMethod.Get, "/v4/devices/", cancellationToken);
            foreach (JObject jDevice in (JArray) json["devices"])
            {
                string id = jDevice["id"]?.ToString();
                string name = jDevice["name"]?.ToString();
                string mode = jDevice["mode"]?.ToString();
                // The light is looked up by id in Lights, and the factory supplies a new
                // LightifyLight when none is stored.
                LightifyLight l = this.Lights.Get(id, () => new LightifyLight());
                l.Id = id;
                l.Name = name;

                string sColor = null;
                string lColor = null;
                foreach (JProperty attribute in jDevice.Properties())
                {
                    string sValue;
                    switch (attribute.Name)
                    {
                    case "colorRGBW":
                        JToken rgbw = attribute.Value;
                        JToken red = rgbw["red"], green = rgbw["green"], blue = rgbw["blue"];
                        // A color is made only when all three channels are integers; continue
                        // skips storing the raw colorRGBW object as an attribute.
                        if ((red != null) && (red.Type == JTokenType.Integer) && (green != null) && (green.Type == JTokenType.Integer) && (blue != null) && (blue.Type == JTokenType.Integer))
                        {
                            sColor = ColorConverter.RGBToHex((int) red, (int) green, (int) blue);
                        }
                        continue;

                    case "colorHSV":
                        JToken hsv = attribute.Value;
                        JToken brightness = hsv["brightness"], hue = hsv["hue"], saturation = hsv["saturation"];
                        if ((brightness != null) && (brightness.Type != JTokenType.Null) && (hue != null) && (hue.Type != JTokenType.Null) && (saturation != null) && (saturation.Type != JTokenType.Null))
                        {
                            // Brightness is only checked for presence; the hex is built with value
                            // 1.0, so it depends only on hue and saturation.
                            lColor = ColorConverter.HsvToHex((double) hue, (double) saturation, 1.0);
                        }
                        continue;

                    default:
                        if (attribute.Value.Type == JTokenType.Boolean)
                        {
                            sValue = attribute.Value.ToString().ToLower();   // We need "true" or "false" not "True" or "False".
                        }
                        else
                        {
                            sValue = attribute.Value.ToString();
                        }
                        break;
                    }

                    // Every other property is stored as text, including id, name and mode, and
                    // nested objects as their JSON text.
                    l.Attributes[attribute.Name] = sValue;
                }

                // Since we don't return both RGB and HSV colors (we give them hex colors) we ignore the one that's not being used.
                if ((sColor != null) && (mode != "colorHSV"))
                {
                    // Example: with both colors present and mode "colorHSV", this branch is
                    // skipped and the HSV hex is used; with mode "colorRGB" the RGB hex wins.
                    l.Attributes["color"] = sColor;
                }
                else if ((lColor != null) && (mode != "colorRGB"))
                {
                    l.Attributes["color"] = lColor;
                }
                else
                {
                    // The "color" key is written even when no color was read, so it exists on
                    // every polled light.
                    l.Attributes["color"] = null;
                }
            }
        }

        private void UpdateVariables()
        {
            // The default light of each group is computed once per pass and then shared by all of
            // that group's variables.
            Dictionary<string, LightifyLight> defaultLights = this.Groups.ToSafeDictionary(x => x.Id, x => this.GetDefaultLightForGroup(x.Id));
            var variables = this.Variables;
            foreach (LightifyVariable variable in variables)
            {
                LightifyLight light = null;
                switch (variable.Category)
                {
                case "group":
                    light = defaultLights.Get(variable.Identifier);
                    break;
                case "device":
                    light = this.Lights.Get(variable.Identifier);
                    break;
                }

                if (light != null)
                {
                    // Scene names are filled in only while the variable is empty, so later scene
                    // changes on the server aren't picked up.
                    if (variable.Attribute == "supportedScenes")
                    {
                        if (string.IsNullOrEmpty(variable.VariableValue))
                        {
                            LightifyGroup group = this.Groups.Where(x => x.Id == variable.Identifier).FirstOrDefault();
                            if (group != null)
                            {
                                variable.SetVariable(group.Scenes.Values.ToArray());
                            }
                        }
                    }
                    else
                    {
                        // Don't update the variable if a set attribute was recently sent,
                        // to prevent the old value from being set.
                        if (DateTime.Now.Subtract(variable.SetTimestamp).TotalSeconds >= 40)
                        {
                            variable.SetVariable(light.Attributes.Get(variable.Attribute));
                        }
                    }
                }
            }
        }

        private void UpdateVariablesFromSet(string category, string id, string attribute, string attributeValue, DateTime setTimestamp)
        {
            // Matches on category, identifier and attribute together; Cast throws if any variable
            // isn't a LightifyVariable.
            var variables = this.Variables.Cast<LightifyVariable>().Where(v => v.Category == category && v.Identifier == id && v.Attribute == attribute);
            foreach (LightifyVariable variable in variables)
            {
                variable.SetTimestamp = setTimestamp;
                variable.SetVariable(attributeValue);
            }
        }

        internal override async Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            // Lights are refreshed first so that LightifyAutoGen.Create sees the current device
            // list.
            await this.UpdateLights(cancellationToken);
            return await LightifyAutoGen.Create(sourceData, source);
        }
    }
}
