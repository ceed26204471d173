/*
 * Connects to a Home Assistant server over its WebSocket API, authenticates with OAuth tokens, and
 * maps its entities to devices and variables. Connect first tries the internal URL, then the
 * external URL, then a Zeroconf rediscovery of the system by uuid. It then starts a background
 * listener and waits until authentication succeeds. Commands get a numeric id and a pending
 * TaskCompletionSource in a shared map, and the listener completes that entry when the matching
 * "result" arrives. State-change events are routed to HAEntity objects, which
 * FinishedLoadingAllVariables builds from the stored variables. GetAutoGenObjects turns a
 * get_states snapshot into capability-flagged devices.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using AlveMex.Settings;
using Zeroconf;

namespace AlveMex.Communication {
    /// <summary>
    /// Device source for one Home Assistant system. It keeps one WebSocket, a background listener
    /// for that socket, and a map of entity id to HAEntity that the listener updates.
    /// </summary>
    internal class HomeAssistant : BaseDeviceSource {
        /// <summary>
        /// Sent as client_id both in the authorize URI and in every token request, so the server
        /// ties the codes and tokens to this client.
        /// </summary>
        private const string ClientId = "https://controlpanel.example";
        /// <summary>
        /// Must equal the redirect_uri in the authorize URI, because the OAuth code handler
        /// receives the code through this address.
        /// </summary>
        private const string RedirectUri = "https://controlpanel.example/oauth/homeassistant";

        /// <summary>
        /// Base URL without a trailing slash that last connected, or the one chosen while preparing
        /// authorization. The OAuth authorize URI and the token endpoint are both built from it.
        /// </summary>
        internal string ActiveUrl { get; private set; }
        internal Dictionary<string, HAEntity> Entities { get; }
        internal HttpClient Http { get; }
        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;
        /// <summary>
        /// Hides the base Data with a typed view; it is null if the base data is not Home Assistant
        /// data.
        /// </summary>
        public new AlveMex.Data.HomeAssistant Data => base.Data as AlveMex.Data.HomeAssistant;
        public override int DelayBetweenConsecutiveWrites => 1000;
        protected override bool OverwriteAttributesOnSync => false;
        internal HAUnitSystem UnitSystem { get; }
        public override bool UseOAuthEditorForNewDevices => true;
        /// <summary>
        /// Access and refresh tokens live in the source's settings, so they persist only after
        /// DeviceSettings.Save is called.
        /// </summary>
        private string AccessToken { get => GetSetting(nameof(AccessToken)); set => SetSetting(nameof(AccessToken), value); }
        private string RefreshToken { get => GetSetting(nameof(RefreshToken)); set => SetSetting(nameof(RefreshToken), value); }
        /// <summary>
        /// Expiry of the access token in Unix seconds. A missing or unparseable setting reads as 0,
        /// which counts as already expired when the server asks for authentication.
        /// </summary>
        private long ExpireTime {
            get {
                var v = GetSetting(nameof(ExpireTime));
                return !string.IsNullOrEmpty(v) && long.TryParse(v, out var result) ? result : 0;
            }
            set => SetSetting(nameof(ExpireTime), value.ToString());
        }
        
        /// <summary>
        /// Completed by the listener with true on "auth_ok". It is faulted on "auth_invalid" or
        /// when the listener exits, and StartListeningToWebSocket awaits it.
        /// </summary>
        private TaskCompletionSource<bool> _connectCompleted;
        /// <summary>
        /// Starts at int.MaxValue so the first command resets it to 0 and then uses id 1. After
        /// reaching int.MaxValue, ids wrap back to 1.
        /// </summary>
        private int _currentTaskId = int.MaxValue;
        /// <summary>
        /// Created per connection attempt: a ClientWebSocket, or a platform type on Android for
        /// wss. It is disposed and replaced on each connect or disconnect.
        /// </summary>
        private WebSocket _webSocket;
        /// <summary>
        /// Separate from the caller's token so that only StopListeningToWebSocket ends the listener
        /// loop.
        /// </summary>
        private CancellationTokenSource _webSocketCTS;
        /// <summary>
        /// True only between a successful authentication and the listener's exit. DoWork reads it
        /// to detect a dropped connection.
        /// </summary>
        private bool _webSocketListening;
        /// <summary>
        /// Pending commands keyed by message id. SendWebSocketCommand adds an entry, and the
        /// listener removes it when it completes the matching result.
        /// </summary>
        private readonly ConcurrentDictionary<int, TaskCompletionSource<JContainer>> _webSocketTasks = new ConcurrentDictionary<int, TaskCompletionSource<JContainer>>();
        public HomeAssistant(AlveMex.Data.HomeAssistant data)
            : base(data, new HomeAssistantVariableGenerator()) {
            // Shared HttpClient used only for the OAuth token endpoint.
            Http = HttpClientManager.Get();
            Entities = new Dictionary<string, HAEntity>();
            UnitSystem = new HAUnitSystem();
        }
        /// <summary>
        /// Two sources are the same hub if their internal URLs match ignoring trailing slashes, or
        /// if they share a non-empty uuid.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source) {
            var data1 = this.Data;
            // Throws InvalidCastException if source is not a Home Assistant source. If both
            // internal URLs are null, the first comparison is null == null and the method returns
            // true.
            var data2 = ((HomeAssistant)source).Data;
            return data1.InternalUrl?.TrimEnd('/') == data2.InternalUrl?.TrimEnd('/') || (!string.IsNullOrEmpty(data1.Uuid) && data1.Uuid == data2.Uuid);
        }
        protected override async Task Connect(CancellationToken cancellationToken) {
            // Drops any pending commands from an earlier connection before a new socket is opened.
            _webSocketTasks.Clear();
            await ConnectWebSocket(cancellationToken);
            // Returns only after the server has accepted the access token, or throws if
            // authentication fails or the socket closes first.
            await StartListeningToWebSocket(cancellationToken);
        }
        /// <summary>
        /// Tries the configured addresses in order until one connects, rethrowing the last failure
        /// if none do.
        /// </summary>
        private async Task ConnectWebSocket(CancellationToken cancellationToken) {
            try {
                // When an external URL exists, the internal attempt gets only 2000 ms so the
                // fallback starts quickly. Without one, the internal URL is the only direct option
                // and gets the full 10000 ms.
                int timeout = !string.IsNullOrEmpty(Data.ExternalUrl) ? 2000 : 10000;
                await ConnectWebSocket(Data.InternalUrl, cancellationToken, timeout);
                return;
            }
            catch {
                // Lets a cancellation surface as itself instead of going on to the fallbacks.
                cancellationToken.ThrowIfCancellationRequested();
                // Starts Zeroconf discovery now, so it runs in parallel with the external-URL
                // attempt. Its result is awaited only if that attempt also fails.
                var searchTask = FindCurrentSystem(cancellationToken);
                try {
                    if (!string.IsNullOrEmpty(Data.ExternalUrl)) {
                        await ConnectWebSocket(Data.ExternalUrl, cancellationToken, 10000);
                        return;
                    }
                    // Reached when no external URL is set; rethrowing moves control into the catch
                    // below and on to the discovery result.
                    throw;
                }
                catch {
                    cancellationToken.ThrowIfCancellationRequested();
                    // FindCurrentSystem returns true only after it has replaced Data.InternalUrl
                    // with the discovered address, so this retry goes to the new address.
                    if (await searchTask) {
                        await ConnectWebSocket(Data.InternalUrl, cancellationToken, 10000);
                        return;
                    }
                    throw;
                }
            }
        }
        /// <summary>
        /// Opens a socket to the fixed /api/websocket path of url. It sets ActiveUrl only on
        /// success and wraps any failure in an exception that names the URL.
        /// </summary>
        private async Task ConnectWebSocket(string url, CancellationToken cancellationToken, int timeout = 10000) {
            var builder = new UriBuilder(url);
            builder.Path = "/api/websocket";
            // Only https maps to wss; every other scheme, including http, becomes ws.
            builder.Scheme = builder.Scheme.ToLower() == "https" ? "wss" : "ws";
            try {
                _webSocket?.Dispose();
                _webSocket = null;
            }
            catch {
                // ignored
            }
            // On Android, secure connections use a WebSocket type supplied by the app manager and
            // created through its parameterless constructor.
            if (DeviceService.Current.Platform == MobileOS.Android && builder.Scheme == "wss")
                _webSocket = Activator.CreateInstance(DeviceService.Current.AppManager.GetWebSocketType()) as WebSocket;
            else
                _webSocket = new System.Net.WebSockets.ClientWebSocket();
            try {
    			// The abstract WebSocket type has no ConnectAsync, so the method is found by
    			// reflection on the concrete type. Both socket kinds are then connected the same
    			// way.
    			var sendMethod = _webSocket.GetType().GetRuntimeMethod("ConnectAsync", new[] { typeof(Uri), typeof(CancellationToken) });
                // TimeoutAfter limits the handshake to timeout milliseconds; for example, 2000 on
                // the internal URL when an external one exists.
                await (sendMethod.Invoke(_webSocket, new object[] { builder.Uri, cancellationToken }) as Task).TimeoutAfter(timeout, cancellationToken);
                // Stored without a trailing slash so later paths such as "/auth/token" can be
                // appended directly.
                ActiveUrl = url.TrimEnd('/');
            }
            catch (Exception e) {
                try {
                    // A failed socket is disposed at once so no later call uses a half-open
                    // instance.
                    _webSocket?.Dispose();
                    _webSocket = null;
                }
                catch {
                    // ignored
                }
                // Checked before wrapping so that a cancellation reaches the caller as
                // OperationCanceledException and not as a plain Exception.
                cancellationToken.ThrowIfCancellationRequested();
                throw new Exception($"Failed to connect to '{url}'\n\n[{e.Message}]");
            }
        }
        /// <summary>
        /// Builds the browser authorization request. When the user approves, the returned code is
        /// passed to RequestTokens.
        /// </summary>
        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs() {
            var value = new AuthorizationRequestedEventArgs();
            value.OAuthCodeHandler = RequestTokens;
            value.Title = Name;
            // Uses ActiveUrl, so a base URL must already have been chosen, either by
            // PrepareAuthorization or by a successful connect. Both client_id and redirect_uri are
            // escaped because they are full URLs placed inside a query string.
            value.OAuthUri = $"{ActiveUrl}/auth/authorize?client_id={Uri.EscapeDataString(ClientId)}&redirect_uri={Uri.EscapeDataString(RedirectUri)}";
            value.RedirectUri = RedirectUri;
            return value;
        }
        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data) {
            return new HomeAssistantVariable(data as AlveMex.Data.HomeAssistantVariable);
        }
        protected override async Task Disconnect(CancellationToken cancellationToken) {
            // Stops the listener first so it does not treat the intended close as an unexpected
            // disconnect and keep reading.
            StopListeningToWebSocket();
            await DisconnectWebSocket(cancellationToken);
        }
        
        /// <summary>
        /// Closes and disposes the current socket if there is one. Errors while closing are
        /// swallowed, and the socket is always disposed.
        /// </summary>
        private async Task DisconnectWebSocket(CancellationToken cancellationToken) {
            if (_webSocket != null) {
                try {
                    // A close frame is sent only from states where one can be sent. Closed,
                    // Aborted and Connecting sockets are just disposed.
                    if (_webSocket.State != WebSocketState.Closed &&
                        _webSocket.State != WebSocketState.Aborted &&
                        _webSocket.State != WebSocketState.Connecting) {
                        // CloseOutputAsync sends the close frame without waiting for the server's
                        // reply, and the one-second limit keeps a stalled server from holding up
                        // the disconnect.
                        await _webSocket.CloseOutputAsync(WebSocketCloseStatus.Empty, "", cancellationToken).TimeoutAfter(1000);
                    }
                }
                catch {
                    // ignored
                }
                finally {
                    _webSocket?.Dispose();
                    _webSocket = null;
                }
            }
        }
        public override void Dispose() {
            // Disposes the base first, then the entities this source created in
            // FinishedLoadingAllVariables.
            base.Dispose();
            foreach (var entity in Entities.Values) {
                entity.Dispose();
            }
        }
        /// <summary>
        /// One polling step: fails once the listener has stopped, otherwise lets each entity
        /// refresh its variables, then waits one second.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken) {
            if (!_webSocketListening)
                throw new Exception("Home Assistant WebSocket disconnected");
            foreach (var entity in Entities.Values) {
                entity.RefreshVariables();
            }
            await Task.Delay(1000, cancellationToken);
        }
        /// <summary>
        /// Finds this system on the local network by its stored uuid and, on a match, updates
        /// InternalUrl to the advertised address. Returns false at once when no uuid is stored.
        /// </summary>
        private async Task<bool> FindCurrentSystem(CancellationToken cancellationToken) {
            if (string.IsNullOrEmpty(Data.Uuid))
                return false;
            var systems = await FindSystems(cancellationToken);
            // Each discovered entry is a TXT property set whose "internal_url" key FindSystems has
            // already checked.
            var system = systems.Where(x => x["uuid"] == Data.Uuid).FirstOrDefault();
            if (system != null) {
                Data.InternalUrl = system["internal_url"];
                return true;
            }
            return false;
        }
        /// <summary>
        /// Browses Zeroconf for Home Assistant services and returns the first TXT property set of
        /// each host that advertises an internal URL.
        /// </summary>
        private async Task<IReadOnlyList<IReadOnlyDictionary<string, string>>> FindSystems(CancellationToken cancellationToken) {
            var systems = new List<IReadOnlyDictionary<string, string>>();
            var zeroConfName = "_home-assistant._tcp.local.";
            // A two-second browse is tried first. Only if it finds no host at all is a longer
            // four-second browse run.
            var hosts = await ZeroconfResolver.Resolve(zeroConfName, TimeSpan.FromSeconds(2), cancellationToken);
            if (!hosts.Any())
                hosts = await ZeroconfResolver.Resolve(zeroConfName, TimeSpan.FromSeconds(4), cancellationToken);
            foreach (var host in hosts) {
                if (!host.Services.TryGetValue(zeroConfName, out var value))
                    continue;
                // Only the first property set is inspected, and hosts without an "internal_url"
                // key are skipped, so every returned entry has that key.
                if (value.Properties.Count < 1 || !value.Properties[0].ContainsKey("internal_url"))
                    continue;
                systems.Add(value.Properties[0]);
            }
            return systems;
        }
        /// <summary>
        /// Rebuilds the entity map from the loaded variables, creating one HAEntity per distinct
        /// entity id and attaching every variable that has that id.
        /// </summary>
        public override void FinishedLoadingAllVariables() {
            base.FinishedLoadingAllVariables();
            // Recreate entities.
            foreach (var entity in Entities.Values) {
                entity.Dispose();
            }
            Entities.Clear();
            foreach (var variable in Variables.Cast<HomeAssistantVariable>()) {
                var entityId = variable.EntityId;
                // Several variables can share one entity id; only the first creates the entity,
                // and the rest are just added to its Variables.
                if (!Entities.TryGetValue(entityId, out var entity)) {
                    // The domain is the text before the first dot; for example, "light.kitchen"
                    // gives "light". An entity id without a dot makes IndexOf return -1, and
                    // Substring throws.
                    switch (entityId.Substring(0, entityId.IndexOf("."))) {
                        case "air_quality":
                            entity = new HAAirQualityEntity(entityId);
                            break;
                        case "alarm_control_panel":
                            entity = new HAAlarmControlPanelEntity(entityId);
                            break;
                        case "binary_sensor":
                            entity = new HABinarySensorEntity(entityId);
                            break;
                        case "camera":
                            entity = new HACameraEntity(entityId);
                            break;
                        case "climate":
                            entity = new HAClimateEntity(entityId);
                            break;
                        case "cover":
                            entity = new HACoverEntity(entityId);
                            break;
                        case "device_tracker":
                            entity = new HADeviceTrackerEntity(entityId);
                            break;
                        case "fan":
                            entity = new HAFanEntity(entityId);
                            break;
                        case "group":
                            entity = new HAGroupEntity(entityId);
                            break;
                        case "input_boolean":
                            entity = new HAInputBooleanEntity(entityId);
                            break;
                        case "input_datetime":
                            entity = new HAInputDateTimeEntity(entityId);
                            break;
                        case "input_number":
                            entity = new HAInputNumberEntity(entityId);
                            break;
                        case "input_select":
                            entity = new HAInputSelectEntity(entityId);
                            break;
                        case "input_text":
                            entity = new HAInputTextEntity(entityId);
                            break;
                        case "light":
                            entity = new HALightEntity(entityId);
                            break;
                        case "lock":
                            entity = new HALockEntity(entityId);
                            break;
                        case "media_player":
                            entity = new HAMediaPlayerEntity(entityId);
                            break;
                        case "number":
                            entity = new HANumberEntity(entityId);
                            break;
                        case "person":
                            entity = new HAPersonEntity(entityId);
                            break;
                        case "remote":
                            entity = new HARemoteEntity(entityId);
                            break;
                        case "scene":
                            entity = new HASceneEntity(entityId);
                            break;
                        case "script":
                            entity = new HAScriptEntity(entityId);
                            break;
                        case "sensor":
                            entity = new HASensorEntity(entityId);
                            break;
                        case "switch":
                            entity = new HASwitchEntity(entityId);
                            break;
                        case "vacuum":
                            entity = new HAVacuumEntity(entityId);
                            break;
                        case "water_heater":
                            entity = new HAWaterHeaterEntity(entityId);
                            break;
                        case "weather":
                            entity = new HAWeatherEntity(entityId);
                            break;
                        // Domains without a dedicated class still get a generic HAEntity so their
                        // variables are tracked.
                        default:
                            entity = new HAEntity(entityId);
                            break;
                    }
                    
                    // The owner is set before the entity is stored, so it can reach this source
                    // once state data or writes arrive.
                    entity.SetOwner(this);
                    Entities.Add(entityId, entity);
                }
                
                entity.Variables.Add(variable);
            }
        }
        /// <summary>
        /// Turns an entity id into an object name. Underscores start a new capitalised word and the
        /// dot becomes an underscore. For example, "light.living_room" gives "Light_LivingRoom".
        /// </summary>
        private string GetAutoGenObjectName(string entityId) {
            var sb = new StringBuilder();
            bool newWord = true;
            foreach (char c in entityId) {
                if (c == '_') {
                    newWord = true;
                    continue;
                }
                else if (c == '.') {
                    sb.Append('_');
                    newWord = true;
                    continue;
                }
                var c2 = newWord ? char.ToUpper(c) : c;
                sb.Append(c2);
                newWord = false;
            }
            return sb.ToString();
        }
        /// <summary>
        /// Requests every current state once and builds a device for each entity that has a
        /// friendly name. Capability flags come from the entity's domain, its supported_features
        /// bit mask and its attributes. Only devices with at least one capability are returned.
        /// </summary>
        internal override async Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken) {
            var devices = new List<Device>();
            var result = await SendWebSocketCommand(new JObject() { ["type"] = "get_states" }, cancellationToken);
            // The get_states result is a JArray of state objects, each with "entity_id" and
            // "attributes".
            foreach (var state in result as JArray) {
                var entityId = (string)state["entity_id"];
                var entId = entityId.Substring(0, entityId.IndexOf("."));
                var attributes = state["attributes"] as JObject;
                var friendlyName = (string)attributes?["friendly_name"];
                // supported_features is a bit mask; when it is missing, 0 is used, so every
                // feature flag check below is false.
                var features = (int?)attributes?["supported_features"] ?? 0;
                // A non-empty friendly name also proves attributes is non-null, which the
                // unguarded attributes[...] reads below rely on.
                if (!string.IsNullOrEmpty(friendlyName)) {
                    DeviceBuilder deviceBuilder;
                    // A group or light whose attributes list member entity ids becomes a group of
                    // those members, switched as a light. Without that list it becomes a plain
                    // device.
                    if (entId == "group" || entId == "light") {
                        var entityIds = attributes["entity_id"] as JArray;
                        if (entityIds != null) {
                            var groupBuilder = new GroupBuilder(entityId);
                            groupBuilder.MembersNew = new List<string>();
                            foreach (string id in entityIds) {
                                groupBuilder.MembersNew.Add(id);
                            }
                            groupBuilder.SwitchType = SwitchType.Light;
                            deviceBuilder = groupBuilder;
                        }
                        else {
                            deviceBuilder = new DeviceBuilder(entityId);
                        }
                    }
                    else {
                        deviceBuilder = new DeviceBuilder(entityId);
                    }
                    // Applies to every domain; a battery_level attribute marks the device as
                    // battery powered.
                    deviceBuilder.Name = friendlyName;
                    deviceBuilder.IsBattery = attributes?.ContainsKey("battery_level") ?? false;
                    deviceBuilder.IsHomeAssistant = true;
                    // Sets capability flags by domain. Domains not listed here add none, so their
                    // devices are kept only if another flag set above counts as a capability.
                    switch (entId) {
                        case "air_quality":
                            deviceBuilder.IsAirQuality = true;
                            deviceBuilder.IsCarbonDioxideMeasurement = true;
                            deviceBuilder.IsCarbonMonoxideMeasurement = true;
                            break;
                        case "alarm_control_panel":
                            deviceBuilder.IsSecuritySystem = true;
                            break;
                        case "binary_sensor":
                            deviceBuilder.IsBinarySensor = true;
                            // A missing device_class reads as null and matches no case, leaving
                            // only the binary-sensor flag. The "battery" class likewise adds
                            // nothing more.
                            var deviceClass = (string)attributes["device_class"];
                            switch (deviceClass) {
                                case "battery":
                                    break;
                                case "cold":
                                    deviceBuilder.IsTemperatureAlarm = true;
                                    break;
                                case "door":
                                    deviceBuilder.IsContactSensor = true;
                                    break;
                                case "garage_door":
                                    deviceBuilder.IsContactSensor = true;
                                    break;
                                case "heat":
                                    deviceBuilder.IsTemperatureAlarm = true;
                                    break;
                                case "moisture":
                                    deviceBuilder.IsWaterSensor = true;
                                    break;
                                case "motion":
                                    deviceBuilder.IsMotionSensor = true;
                                    break;
                                case "moving":
                                    deviceBuilder.IsAccelerationSensor = true;
                                    break;
                                case "occupancy":
                                    deviceBuilder.IsOccupancySensor = true;
                                    break;
                                case "opening":
                                    deviceBuilder.IsContactSensor = true;
                                    break;
                                case "presence":
                                    deviceBuilder.IsPresenceSensor = true;
                                    break;
                                case "smoke":
                                    deviceBuilder.IsSmokeDetector = true;
                                    break;
                                case "sound":
                                    deviceBuilder.IsSoundSensor = true;
                                    break;
                                case "vibration":
                                    deviceBuilder.IsAccelerationSensor = true;
                                    break;
                                case "window":
                                    deviceBuilder.IsContactSensor = true;
                                    break;
                            }
                            break;
                        case "camera":
                            // The camera counts as a switch only if its feature mask includes
                            // on/off support.
                            deviceBuilder.IsSwitch = ((HACameraFeatures)features).HasFlag(HACameraFeatures.SUPPORT_ON_OFF);
                            deviceBuilder.IsVideoStream = true;
                            break;
                        case "climate":
                            var climateSupportedFeatures = (HAClimateFeatures)features;
                            deviceBuilder.IsRelativeHumidityMeasurement = attributes.ContainsKey("current_humidity");
                            deviceBuilder.IsTemperatureMeasurement = true;
                            deviceBuilder.IsThermostatFanMode = climateSupportedFeatures.HasFlag(HAClimateFeatures.SUPPORT_FAN_MODE);
                            deviceBuilder.IsThermostatOperatingState = attributes.ContainsKey("hvac_action");
                            deviceBuilder.IsThermostatPreset = climateSupportedFeatures.HasFlag(HAClimateFeatures.SUPPORT_PRESET_MODE);
                            deviceBuilder.IsThermostatMode = true;
                            // Setpoints are offered only when a target temperature or range is
                            // supported, and then only for the modes listed in hvac_modes. For
                            // example, ["off","heat","cool"] enables both heating and cooling
                            // setpoints.
                            if (climateSupportedFeatures.HasFlag(HAClimateFeatures.SUPPORT_TARGET_TEMPERATURE) || climateSupportedFeatures.HasFlag(HAClimateFeatures.SUPPORT_TARGET_TEMPERATURE_RANGE)) {
                                var hvacModes = attributes["hvac_modes"] as JArray;
                                if (hvacModes != null) {
                                    foreach (string hvacMode in hvacModes) {
                                        switch (hvacMode) {
                                            case "heat":
                                                deviceBuilder.IsThermostatHeatingSetpoint = true;
                                                break;
                                            case "cool":
                                                deviceBuilder.IsThermostatCoolingSetpoint = true;
                                                break;
                                            case "heat_cool":
                                            case "auto":
                                                deviceBuilder.IsThermostatHeatingSetpoint = true;
                                                deviceBuilder.IsThermostatCoolingSetpoint = true;
                                                break;
                                        }
                                    }
                                }
                            }
                            break;
                        case "cover":
                            var coverSupportedFeatures = (HACoverFeatures)features;
                            var coverDeviceClass = (string)attributes["device_class"];
                            // Dampers, doors, garages and gates become door controls. Any other
                            // class, including a missing one, becomes a window shade.
                            if (coverDeviceClass == "damper" || coverDeviceClass == "door" || coverDeviceClass == "garage" || coverDeviceClass == "gate")
                                deviceBuilder.IsDoorControl = true;
                            else
                                deviceBuilder.IsWindowShade = true;
                            // The level capability requires the set-position feature bit.
                            deviceBuilder.IsSwitchLevel = coverSupportedFeatures.HasFlag(HACoverFeatures.SUPPORT_SET_POSITION);
                            break;
                        case "device_tracker":
                            deviceBuilder.IsLocation = true;
                            deviceBuilder.IsGeolocation = attributes.ContainsKey("latitude");
                            break;
                        case "fan":
                            var fanSupportedFeatures = (HAFanFeatures)features;
                            deviceBuilder.IsSwitch = true;
                            // The same set-speed bit enables both the level and the fan-speed
                            // capability.
                            deviceBuilder.IsSwitchLevel = fanSupportedFeatures.HasFlag(HAFanFeatures.SUPPORT_SET_SPEED);
                            deviceBuilder.IsFanSpeed = fanSupportedFeatures.HasFlag(HAFanFeatures.SUPPORT_SET_SPEED);
                            break;
                        case "group":
                            deviceBuilder.IsSwitch = true;
                            break;
                        case "light":
                            var lightSupportedFeatures = (HALightFeatures)features;
                            deviceBuilder.IsSwitch = true;
                            deviceBuilder.IsSwitchLevel = lightSupportedFeatures.HasFlag(HALightFeatures.SUPPORT_BRIGHTNESS);
                            deviceBuilder.IsColorControl = lightSupportedFeatures.HasFlag(HALightFeatures.SUPPORT_COLOR);
                            deviceBuilder.IsColorTemperature = lightSupportedFeatures.HasFlag(HALightFeatures.SUPPORT_COLOR_TEMP);
                            // Color modes can only turn flags on, never off. For example, features
                            // 0 with modes ["color_temp"] still sets level and color temperature.
                            var supportedColorTypes = attributes["supported_color_modes"] as JArray;
                            if (supportedColorTypes != null) {
                                foreach (string supportedColorType in supportedColorTypes) {
                                    switch (supportedColorType) {
                                        case "brightness":
                                            deviceBuilder.IsSwitchLevel = true;
                                            break;
                                        case "color_temp":
                                            deviceBuilder.IsSwitchLevel = true;
                                            deviceBuilder.IsColorTemperature = true;
                                            break;
                                        case "hs":
                                        case "xy":
                                        case "rgb":
                                        case "rgbw":
                                        case "rgbww":
                                            deviceBuilder.IsSwitchLevel = true;
                                            deviceBuilder.IsColorControl = true;
                                            break;
                                    }
                                }
                            }
                            break;
                        case "lock":
                            deviceBuilder.IsLock = true;
                            break;
                        case "media_player":
                            var mediaPlayerSupportedFeatures = (HAMediaPlayerFeatures)features;
                            // Playback time is offered if seek or play-media is supported, or if
                            // the state already carries any media duration or position attribute.
                            deviceBuilder.IsMediaPlaybackTime = mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_SEEK) ||
                                                mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_PLAY_MEDIA) ||
                                                attributes.ContainsKey("media_duration") ||
                                                attributes.ContainsKey("media_position") ||
                                                attributes.ContainsKey("media_position_updated_at");
                            deviceBuilder.IsSwitch = mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_TURN_ON) ||
                                                mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_TURN_OFF);
                            deviceBuilder.IsMediaBrowser = mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_BROWSE_MEDIA);
                            deviceBuilder.IsAudioVolume = mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_VOLUME_SET);
                            deviceBuilder.IsAudioMute = mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_VOLUME_MUTE);
                            deviceBuilder.IsMediaControl = true;
                            deviceBuilder.IsMediaPlayback = true;
                            deviceBuilder.IsMediaPlaybackRepeat = mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_REPEAT_SET);
                            deviceBuilder.IsMediaPlaybackShuffle = mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_SHUFFLE_SET);
                            deviceBuilder.IsMediaInputSource = mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_SELECT_SOURCE);
                            deviceBuilder.IsAudioSoundMode = mediaPlayerSupportedFeatures.HasFlag(HAMediaPlayerFeatures.SUPPORT_SELECT_SOUND_MODE);
                            var mediaDeviceClass = (string)attributes["device_class"];
                            // Every media player gets track data; TVs and receivers also get
                            // channel control.
                            if (mediaDeviceClass == "tv" || mediaDeviceClass == "receiver") {
                                deviceBuilder.IsTvChannel = true;
                                deviceBuilder.IsAudioTrackData = true;
                            }
                            else {
                                deviceBuilder.IsAudioTrackData = true;
                            }
                            // Only a non-empty sonos_group list marks the player as part of a
                            // media group.
                            var group = attributes["sonos_group"] as JArray;
                            if (group != null && group.Count >= 1) {
                                deviceBuilder.IsMediaGroup = true;
                            }
                            break;
                        case "person":
                            deviceBuilder.IsLocation = true;
                            break;
                        case "remote":
                            // A remote that lists devices produces one extra device per listed
                            // name, with an id of the form "{entityId}|{name}". The remote itself
                            // then gets no media-control flag from this branch.
                            var remoteDevices = (attributes?["devices_list"]) as JArray;
                            if (remoteDevices != null) {
                                foreach (object remoteDevice in remoteDevices) {
                                    string deviceName = remoteDevice.ToString();
                                    var subDeviceBuilder = new DeviceBuilder($"{entityId}|{deviceName}");
                                    subDeviceBuilder.Name = deviceName;
                                    subDeviceBuilder.IsMediaControl = true;
                                    var subDevice = subDeviceBuilder.Build();
                                    // The sub-device name is the remote's object name, an
                                    // underscore, and the generated form of the listed device
                                    // name.
                                    subDevice.Name = $"{GetAutoGenObjectName(entityId)}_{NameGenerator.Generate(deviceName)}";
                                    devices.Add(subDevice);
                                }
                            }
                            else {
                                deviceBuilder.IsMediaControl = true;
                            }
                            break;
                        case "scene":
                            deviceBuilder.IsScene = true;
                            break;
                        case "script":
                            deviceBuilder.IsScene = true;
                            break;
                        case "sensor":
                            // The generic sensor flag is always set. Classes such as power_factor,
                            // signal_strength and timestamp, as well as unknown ones, add nothing
                            // more.
                            var sensorClass = (string)attributes["device_class"];
                            deviceBuilder.IsGenericSensor = true;
                            switch (sensorClass) {
                                case "battery":
                                    deviceBuilder.IsBattery = true;
                                    break;
                                case "current":
                                    deviceBuilder.IsCurrentMeasurement = true;
                                    break;
                                case "energy":
                                    deviceBuilder.IsEnergyMeter = true;
                                    break;
                                case "humidity":
                                    deviceBuilder.IsRelativeHumidityMeasurement = true;
                                    break;
                                case "illuminance":
                                    deviceBuilder.IsIlluminanceMeasurement = true;
                                    break;
                                case "power":
                                    deviceBuilder.IsPowerMeter = true;
                                    break;
                                case "power_factor":
                                    break;
                                case "pressure":
                                    deviceBuilder.IsPressureMeasurement = true;
                                    break;
                                case "signal_strength":
                                    break;
                                case "temperature":
                                    deviceBuilder.IsTemperatureMeasurement = true;
                                    break;
                                case "timestamp":
                                    break;
                                case "voltage":
                                    deviceBuilder.IsVoltageMeasurement = true;
                                    break;
                            }
                            break;
                        case "switch":
                            deviceBuilder.IsSwitch = true;
                            break;
                        case "vacuum":
                            var vacuumSupportedFeatures = (HAVacuumFeatures)features;
                            deviceBuilder.IsRobotCleanerMovement = true;
                            deviceBuilder.IsRobotCleanerPowerMode = vacuumSupportedFeatures.HasFlag(HAVacuumFeatures.SUPPORT_FAN_SPEED);
                            // The vacuum counts as a switch only if both turn-on and turn-off bits
                            // are set.
                            deviceBuilder.IsSwitch = vacuumSupportedFeatures.HasFlag(HAVacuumFeatures.SUPPORT_TURN_OFF) &&
                                                 vacuumSupportedFeatures.HasFlag(HAVacuumFeatures.SUPPORT_TURN_ON);
                            break;
                        case "water_heater":
                            var waterHeaterSupportedFeatures = (HAWaterHeaterFeatures)features;
                            deviceBuilder.IsTemperatureMeasurement = attributes.ContainsKey("current_temperature");
                            deviceBuilder.IsThermostatMode = waterHeaterSupportedFeatures.HasFlag(HAWaterHeaterFeatures.SUPPORT_OPERATION_MODE);
                            deviceBuilder.IsThermostatHeatingSetpoint = waterHeaterSupportedFeatures.HasFlag(HAWaterHeaterFeatures.SUPPORT_TARGET_TEMPERATURE);
                            deviceBuilder.IsThermostatPreset = waterHeaterSupportedFeatures.HasFlag(HAWaterHeaterFeatures.SUPPORT_AWAY_MODE);
                            break;
                        case "weather":
                            deviceBuilder.IsWeatherCondition = true;
                            // A missing or empty forecast gives null > 0 or 0 > 0, which are both
                            // false.
                            deviceBuilder.IsWeatherForecast = (attributes?["forecast"] as JArray)?.Count > 0;
                            deviceBuilder.IsTemperatureMeasurement = attributes.ContainsKey("temperature");
                            deviceBuilder.IsRelativeHumidityMeasurement = attributes.ContainsKey("humidity");
                            deviceBuilder.IsPressureMeasurement = attributes.ContainsKey("pressure");
                            deviceBuilder.IsWindMeasurement = attributes.ContainsKey("wind_speed");
                            deviceBuilder.IsWindDirectionMeasurement = attributes.ContainsKey("wind_bearing");
                            break;
                        case "input_boolean":
                            deviceBuilder.IsSwitch = true;
                            deviceBuilder.IsValue = true;
                            break;
                        case "number":
                        case "input_datetime":
                        case "input_number":
                        case "input_select":
                        case "input_text":
                            deviceBuilder.IsValue = true;
                            break;
                    }
                    // Devices with no capability are skipped, but sub-devices already added for a
                    // remote are kept.
                    if (deviceBuilder.AnyCapabilities()) {
                        var device = deviceBuilder.Build();
                        device.Name = GetAutoGenObjectName(entityId);
                        devices.Add(device);
                    }
                }
            }
            return devices;
        }
        /// <summary>
        /// Returns null instead of throwing when the entity id is unknown.
        /// </summary>
        public HAEntity GetEntity(string entityId) {
            return Entities.TryGetValue(entityId, out var result) ? result : null;
        }
        internal override IEnumerable<IMediaRenderer> GetMediaRenderers() {
            // The same media player entities serve as both renderers and servers. Entities is read
            // when the sequence is enumerated, not when it is created.
            foreach (var entity in Entities.Values.OfType<HAMediaPlayerEntity>()) {
                yield return entity;
            }
        }
        internal override IEnumerable<IMediaServer> GetMediaServers() {
            foreach (var entity in Entities.Values.OfType<HAMediaPlayerEntity>()) {
                yield return entity;
            }
        }
        protected override void OnConnected(EventArgs e) {
            // Media player entities are told about the connection after the base handler has run.
            base.OnConnected(e);
            foreach (var item in Entities.Values.OfType<HAMediaPlayerEntity>()) {
                item.OnConnected(e);
            }
        }
        /// <summary>
        /// With no internal URL stored, it picks a base URL for a new system. With one stored, it
        /// checks that a connection can be made and leaves the socket closed.
        /// </summary>
        public override async Task PrepareAuthorization(CancellationToken cancellationToken) {
            // Prepare flow picks a Home Assistant system on the local network that is not configured yet, or asks for its URL.
            if (string.IsNullOrEmpty(Data.InternalUrl)) {
                var systems = await FindSystems(cancellationToken);
                // Internal URLs of systems already configured in the app; a discovered system is
                // skipped if its internal_url string equals one of them exactly.
                var currentInternalUrls = Devices.Current.Sources.OfType<AlveMex.Data.HomeAssistant>().Select(x => x.InternalUrl);
                var system = systems.Where(x => !currentInternalUrls.Contains(x["internal_url"])).FirstOrDefault();
                if (system != null) {
                    Data.InternalUrl = system["internal_url"];
                    // External URL and uuid are copied only when advertised. The uuid later lets
                    // FindCurrentSystem rediscover the system if its address changes.
                    if (system.TryGetValue("external_url", out var externalUrl)) {
                        Data.ExternalUrl = externalUrl;
                    }
                    if (system.TryGetValue("uuid", out var uuid)) {
                        Data.Uuid = uuid;
                    }
                }
                else {
                    // Shown only when discovery finds no unconfigured system, so the user can
                    // enter the URL by hand.
                    var editor = new HomeAssistantUrlEditor(this);
                    var result = await DeviceService.Current.AppManager.ShowEditorOnMain(editor, new EditorOptions() { IsNameEntryVisible = false });
                    if (result == EditorResult.Save) {
                        Data.InternalUrl = Data.InternalUrl; // NOTE: Not a mistake. The call to the setter is intentional.
                        editor.Reset();
                    }
                    else {
                        editor.Reset();
                        // Cancelling the editor fails the preparation, so no authorization starts
                        // without a URL.
                        throw new Exception("No systems found");
                    }
                }
                // Set here because no connection has been made yet, and
                // CreateAuthorizationRequestedEventArgs needs a base URL.
                ActiveUrl = Data.InternalUrl.TrimEnd('/');
            }
            // Connection flow will test the connection of a configured system and retry with the external URL if it fails.
            else {
                try {
                    // Uses the full internal, external and discovery fallback, which also updates
                    // ActiveUrl to whichever URL connected.
                    await ConnectWebSocket(cancellationToken);
                }
                finally {
                    // Runs whether or not the test connection succeeded, so no socket is left open
                    // after preparation.
                    await DisconnectWebSocket(cancellationToken);
                }
            }
        }
        /// <summary>
        /// Runs after authentication: it loads the unit system once, subscribes to state changes,
        /// and then seeds each known entity from a full state snapshot.
        /// </summary>
        protected override async Task PrepareWorker(CancellationToken cancellationToken) {
            await base.PrepareWorker(cancellationToken);
            // The unit system is fetched only on the first successful preparation and is kept
            // across reconnects.
            if (!UnitSystem.Loaded) {
                var result = await SendWebSocketCommand(new JObject() { ["type"] = "get_config" }, cancellationToken);
                UnitSystem.Load((JObject)result["unit_system"]);
            }
            // Subscribe to events.
            await SendWebSocketCommand(new JObject() {
                ["type"] = "subscribe_events",
                ["event_type"] = "state_changed"
            }, cancellationToken);
            // Initialise entity states.
            foreach (JObject state in (await SendWebSocketCommand(new JObject() {
                ["type"] = "get_states"
            }, cancellationToken)) as JArray) {
                // States for entity ids with no variables, and so no HAEntity, are ignored.
                var entityId = (string)state["entity_id"];
                if (Entities.TryGetValue(entityId, out var entity)) {
                    entity.LoadStateData(state);
                }
            }
        }
        /// <summary>
        /// Exchanges the stored refresh token for a new access token.
        /// </summary>
        private async Task RefreshTokens(CancellationToken cancellationToken) {
            var parameters = new Dictionary<string, string>();
            parameters.Add("grant_type", "refresh_token");
            parameters.Add("refresh_token", RefreshToken);
            parameters.Add("client_id", ClientId);
            await SendTokenRequest(parameters, cancellationToken);
        }
        /// <summary>
        /// Exchanges the OAuth code from the authorization redirect for the first access and
        /// refresh tokens.
        /// </summary>
        private async Task RequestTokens(string code, CancellationToken cancellationToken) {
            var parameters = new Dictionary<string, string>();
            parameters.Add("grant_type", "authorization_code");
            parameters.Add("code", code);
            parameters.Add("client_id", ClientId);
            await SendTokenRequest(parameters, cancellationToken);
        }
        /// <summary>
        /// Requires both tokens to be present. Expiry is not checked here, because an expired
        /// access token is refreshed when the server asks for authentication.
        /// </summary>
        public override bool RequiresAuthorization() {
            if (string.IsNullOrEmpty(AccessToken) || string.IsNullOrEmpty(RefreshToken))
                return true;
            return false;
        }
        /// <summary>
        /// Clears both tokens and saves them, so the next RequiresAuthorization call returns true.
        /// ExpireTime is left unchanged.
        /// </summary>
        private void ResetAccessTokens() {
            AccessToken = string.Empty;
            RefreshToken = string.Empty;
            DeviceSettings.Save();
        }
        /// <summary>
        /// Posts the grant to ActiveUrl + "/auth/token" as form data, stores the returned tokens
        /// and expiry, and saves the settings.
        /// </summary>
        private async Task SendTokenRequest(Dictionary<string, string> parameters, CancellationToken cancellationToken) {
            using (var request = new HttpRequestMessage(HttpMethod.Post, $"{ActiveUrl}/auth/token")) {
                request.Content = new FormUrlEncodedContent(parameters);
                using (var response = await Http.SendAsync(request, cancellationToken)) {
                    // A 4xx reply means the grant was refused, so the stored tokens are cleared
                    // before EnsureSuccessStatusCode throws below.
                    if (response.IsClientError())
                        ResetAccessTokens();
                    var text = await response.Content.ReadAsStringAsync();
                    response.EnsureSuccessStatusCode();
                    var value = JObject.Parse(text);
                    AccessToken = (string)value["access_token"];
                    // expires_in is a number of seconds from now; for example, 1800 stores the
                    // current Unix time plus 1800.
                    ExpireTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (int)value["expires_in"];
                    var refreshToken = (string)value["refresh_token"];
                    // If the reply has no refresh token, the existing one is kept, so later
                    // refreshes still have a token to send.
                    if (!string.IsNullOrEmpty(refreshToken))
                        RefreshToken = refreshToken;
                    DeviceSettings.Save();
                }
            }
        }
        /// <summary>
        /// Sends one JSON command with a fresh id and waits up to ten seconds for the listener to
        /// complete the matching "result". It returns that result's payload or throws the server's
        /// error message.
        /// </summary>
        public async Task<JContainer> SendWebSocketCommand(JObject message, CancellationToken cancellationToken) {
            if (_currentTaskId >= int.MaxValue) {
                _currentTaskId = 0;
            }
            _currentTaskId++;
            var id = _currentTaskId;
            TaskCompletionSource<JContainer> taskSource = new TaskCompletionSource<JContainer>();
            // The pending entry is registered before sending, so a reply that arrives quickly
            // still finds it.
            _webSocketTasks.TryAdd(id, taskSource);
            // The id is written into the message itself so the server echoes it in its result and
            // the listener can match the two.
            message["id"] = id;
            await _webSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None))), WebSocketMessageType.Text, true, cancellationToken);
            try {
                return await taskSource.Task.TimeoutAfter(10000, cancellationToken);
            }
            catch (TimeoutException) {
                // After a timeout, the entry is removed; a reply that arrives later finds no entry
                // and is dropped by the listener.
                _webSocketTasks.TryRemove(id, out taskSource);
                throw;
            }
        }
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken) {
            var haVariable = (HomeAssistantVariable)variable;
            // Throws KeyNotFoundException if the variable's entity is not in the map.
            var entity = Entities[haVariable.EntityId];
            if (entity.State == "unavailable")
                throw new Exception("Entity is unavailable.");
            // Attributes stay null until the entity has received state data, through the startup
            // snapshot or an event.
            if (entity.Attributes == null)
                throw new Exception("Entity information has not been loaded yet.");
            // For some variables, the entity wants the new value applied locally before the
            // request goes out; both paths then send the same request.
            if (entity.ShouldUpdateVariableDuringSet(haVariable)) {
                haVariable.ApplyPendingChange(value);
                await entity.SetVariableFromView(haVariable, value, cancellationToken);
            }
            else {
                await entity.SetVariableFromView(haVariable, value, cancellationToken);
            }
        }
        /// <summary>
        /// Starts the listener with its own cancellation source and waits until the server has
        /// accepted the access token.
        /// </summary>
        private async Task StartListeningToWebSocket(CancellationToken cancellationToken) {
            cancellationToken.ThrowIfCancellationRequested();
            _webSocketCTS = new CancellationTokenSource();
    		var listenerToken = _webSocketCTS.Token;
            // Wait until 'auth_ok' message has been received.
            _connectCompleted = new TaskCompletionSource<bool>();
            // Runs on the thread pool and is not awaited; the handshake result arrives only
            // through _connectCompleted.
            Task.Run(() => WebSocketListener(listenerToken)).Forget();
            // Completes on "auth_ok" and faults on "auth_invalid" or if the listener exits first.
            await _connectCompleted.Task;
            // Set only after authentication, so DoWork does not run against a socket that has not
            // been authenticated.
            _webSocketListening = true;
            cancellationToken.ThrowIfCancellationRequested();
        }
        private void StopListeningToWebSocket()
        {
            // Cleared first so DoWork stops treating the connection as live.
            _webSocketListening = false;
            try
            {
                if (_webSocketCTS != null)
                {
                    // The listener checks this token only between messages. A receive already in
                    // progress is not tied to it and ends only when the socket returns or fails.
                    _webSocketCTS.Cancel();
                    _webSocketCTS.Dispose();
                    _webSocketCTS = null;
                }
            }
            catch
            {
                // ignored
            }
        }
        /// <summary>
        /// Checks that the internal URL alone accepts a WebSocket connection within ten seconds,
        /// with no fallback, and always closes it again.
        /// </summary>
        public async Task ValidateInternalUrl(CancellationToken cancellationToken) {
            try {
                await ConnectWebSocket(Data.InternalUrl, cancellationToken, 10000);
            }
            finally {
                await DisconnectWebSocket(cancellationToken);
            }
        }
        /// <summary>
        /// Reads messages until cancellation, a close frame or a receive error. It answers the
        /// authentication handshake, completes pending commands and passes state changes to
        /// entities.
        /// </summary>
        private async void WebSocketListener(CancellationToken cancellationToken) {
            // A local copy, so the finally block faults the handshake from this run. If the
            // handshake already completed, TrySetException does nothing.
            var connectCompleted = _connectCompleted;
            try {
                while (!cancellationToken.IsCancellationRequested) {
                    // The 8 KB buffer is reused for every fragment; a message longer than that
                    // arrives in several receives.
                    var buffer = new ArraySegment<byte>(new byte[8192]);
                    WebSocketReceiveResult result = null;
                    using (var ms = new MemoryStream()) {
                        // Fragments are copied into the stream until EndOfMessage, so one JSON
                        // message is parsed only once it is complete.
                        do {
                            result = await _webSocket.ReceiveAsync(buffer, CancellationToken.None);
                            ms.Write(buffer.Array, buffer.Offset, result.Count);
                        } while (!result.EndOfMessage);
                        ms.Seek(0, SeekOrigin.Begin);
                        switch (result.MessageType) {
                            case WebSocketMessageType.Text:
                                using (var reader = new StreamReader(ms, Encoding.UTF8)) {
                                    try {
                                        var json = reader.ReadToEnd()?.Trim();
                                        // Only text that starts with an object brace is parsed;
                                        // anything else is skipped.
                                        if (json?.StartsWith("{") == true) {
                                            var message = JObject.Parse(json);
                                            var messageType = (string)message["type"];
                                            switch (messageType) {
                                                case "auth_required":
                                                    // Refresh the access token if it has expired, then authenticate with it.
                                                    if (ExpireTime <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                                                        await RefreshTokens(cancellationToken);
                                                    var auth = new JObject();
                                                    auth.Add("type", "auth");
                                                    auth.Add("access_token", AccessToken);
                                                    await _webSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(auth.ToString(Newtonsoft.Json.Formatting.None))), WebSocketMessageType.Text, true, cancellationToken);
                                                    break;
                                                case "auth_ok":
                                                    _connectCompleted.TrySetResult(true);
                                                    break;
                                                case "auth_invalid":
                                                    _connectCompleted.TrySetException(new Exception("auth_invalid"));
                                                    break;
                                                case "event":
                                                    // Only state_changed events are handled; other event
                                                    // types are ignored.
                                                    if ((message["event"] is JObject eventObj) && (string)eventObj["event_type"] == "state_changed") {
                                                        if ((eventObj["data"] as JObject)?["new_state"] is JObject newState) {
                                                            var timeFired = (DateTime)eventObj["time_fired"];
                                                            // time_fired is passed to the unit system before the
                                                            // new state is loaded.
                                                            UnitSystem.UpdateClockOffset(timeFired);
                                                            var entityId = (string)newState["entity_id"];
                                                            // Events for entities that have no variables here
                                                            // are ignored.
                                                            if (Entities.TryGetValue(entityId, out var entity)) {
                                                                entity.LoadStateData(newState);
                                                            }
                                                        }
                                                    }
                                                    break;
                                                case "result":
                                                    var messageId = (int?)message["id"];
                                                    // Only a pending id completes anything; replies with
                                                    // no id, or with an id already removed after a
                                                    // timeout, are ignored.
                                                    if (messageId.HasValue && _webSocketTasks.TryRemove(messageId.Value, out var taskSource)) {
                                                        if ((bool)message["success"])
                                                            taskSource.TrySetResult(message["result"] as JContainer);
                                                        else {
                                                            // Uses the server's error message, or a fixed text
                                                            // if the reply has none.
                                                            var error = (string)message["error"]?["message"] ?? "Unknown service error.";
                                                            taskSource.TrySetException(new Exception(error));
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    catch {
                                        // ignored
                                    }
                                }
                                break;
                            case WebSocketMessageType.Close:
                                // A close frame ends the loop; the finally block then marks the
                                // connection as lost.
                                return;
                            default:
                                break;
                        }
                    }
                }
            }
            catch {
                // ignored
            }
            finally {
                // Marks the socket as no longer listening, so the next DoWork call throws.
                _webSocketListening = false;
                // Fails a StartListeningToWebSocket call that is still waiting when the listener
                // ends before "auth_ok".
                connectCompleted?.TrySetException(new Exception("Home Assistant WebSocket disconnected"));
            }
        }
    }
}
