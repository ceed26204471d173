using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen.Objects;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Udp;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Talks to an LG webOS TV over its local websocket (port 3000): the TV is registered once
    /// (the user accepts the prompt on the screen; the client key is kept), then requests go as
    /// "ssap://" URIs. Remote-control buttons go through the pointer input socket the TV hands out.
    /// A TV that is off is woken with a magic packet to its stored MAC address.
    /// </summary>
    class WebOSTV : BaseDeviceSource
    {
        const int Port = 3000;
        static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);
        static readonly TimeSpan PairingTimeout = TimeSpan.FromSeconds(60);

        static readonly string[] Permissions = new[]
        {
            "LAUNCH", "LAUNCH_WEBAPP", "APP_TO_APP", "CONTROL_AUDIO", "CONTROL_DISPLAY", "CONTROL_INPUT_JOYSTICK",
            "CONTROL_INPUT_MEDIA_PLAYBACK", "CONTROL_INPUT_TV", "CONTROL_MOUSE_AND_KEYBOARD", "CONTROL_POWER",
            "READ_APP_STATUS", "READ_CURRENT_CHANNEL", "READ_INPUT_DEVICE_LIST", "READ_NETWORK_STATE",
            "READ_RUNNING_APPS", "READ_TV_CHANNEL_LIST", "READ_INSTALLED_APPS", "WRITE_NOTIFICATION_TOAST"
        };

        /// <summary>
        /// Button names of the pointer input socket for the media commands that have no request.
        /// </summary>
        static readonly Dictionary<string, string> Buttons = new Dictionary<string, string>
        {
            { "Menu", "MENU" }, { "Info", "INFO" }, { "Home", "HOME" }, { "Guide", "GUIDE" }, { "List", "LIST" },
            { "DirectionUp", "UP" }, { "DirectionDown", "DOWN" }, { "DirectionLeft", "LEFT" }, { "DirectionRight", "RIGHT" },
            { "Exit", "EXIT" }, { "Back", "BACK" }, { "Select", "ENTER" }, { "NumberEnter", "ENTER" },
            { "Red", "RED" }, { "Green", "GREEN" }, { "Yellow", "YELLOW" }, { "Blue", "BLUE" }, { "Hyphen", "DASH" },
            { "Number0", "0" }, { "Number1", "1" }, { "Number2", "2" }, { "Number3", "3" }, { "Number4", "4" },
            { "Number5", "5" }, { "Number6", "6" }, { "Number7", "7" }, { "Number8", "8" }, { "Number9", "9" }
        };

        /// <summary>
        /// Media commands sent as plain requests.
        /// </summary>
        static readonly Dictionary<string, string> Requests = new Dictionary<string, string>
        {
            { "PowerOff", "ssap://system/turnOff" },
            { "VolumeUp", "ssap://audio/volumeUp" },
            { "VolumeDown", "ssap://audio/volumeDown" },
            { "ChannelUp", "ssap://tv/channelUp" },
            { "ChannelDown", "ssap://tv/channelDown" },
            { "Play", "ssap://media.controls/play" },
            { "Pause", "ssap://media.controls/pause" },
            { "Stop", "ssap://media.controls/stop" },
            { "FastForward", "ssap://media.controls/fastForward" },
            { "Rewind", "ssap://media.controls/rewind" }
        };

        readonly ConcurrentDictionary<string, TaskCompletionSource<JObject>> _pending = new ConcurrentDictionary<string, TaskCompletionSource<JObject>>();
        readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        ClientWebSocket _socket;
        ClientWebSocket _inputSocket;
        CancellationTokenSource _receiveCancellation;
        int _requestId;
        bool _muted;

        public new AlveMex.Data.WebOSTV Data => base.Data as AlveMex.Data.WebOSTV;

        public string UDN => Data.UDN;

        public WebOSTV(AlveMex.Data.WebOSTV data) : base(data, new WebOSTVVariableGenerator())
        {
        }

        protected override bool CanConnect => NetworkInformation.IsAccessible(Data.HostName, false);

        public override bool CanMerge(BaseDeviceSource source)
        {
            return !string.IsNullOrEmpty(UDN) && UDN == ((WebOSTV)source).UDN;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new WebOSTVVariable(data as AlveMex.Data.WebOSTVVariable);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            await ConnectSockets(true, cancellationToken);
            SetVariables("Switch", "On");

            // The inputs the TV lists, by the app id InputSource shows and launches.
            JObject inputs = await Request("ssap://tv/getExternalInputList", null, cancellationToken);
            foreach (var variable in Variables.OfType<WebOSTVVariable>().Where(x => x.Attribute == "SupportedInputSources"))
                variable.SetVariable(inputs["devices"]?.Select(x => (string)x["appId"]).ToArray());
        }

        protected override async Task Disconnect(CancellationToken cancellationToken)
        {
            await DisconnectSockets(cancellationToken);
            SetVariables("Switch", "Off");
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            if (_socket == null || _socket.State != WebSocketState.Open)
                throw new WebOSTVException("The TV closed the connection.");

            JObject volume = await Request("ssap://audio/getVolume", null, cancellationToken);
            // Older models nest the values in volumeStatus.
            JToken volumeStatus = volume["volumeStatus"] ?? volume;
            if (volumeStatus["volume"] != null)
                SetVariables("Volume", (string)volumeStatus["volume"]);
            if (volumeStatus["muteStatus"] != null || volumeStatus["mute"] != null)
            {
                _muted = (bool?)(volumeStatus["muteStatus"] ?? volumeStatus["mute"]) == true;
                SetVariables("Mute", _muted ? "Muted" : "Unmuted");
            }

            JObject app = await Request("ssap://com.webos.applicationManager/getForegroundAppInfo", null, cancellationToken);
            if (app["appId"] != null)
                SetVariables("InputSource", (string)app["appId"]);

            if (Variables.OfType<WebOSTVVariable>().Any(x => x.Attribute.StartsWith("TvChannel.")))
            {
                try
                {
                    JObject channel = await Request("ssap://tv/getCurrentChannel", null, cancellationToken);
                    SetVariables("TvChannel.Name", (string)channel["channelName"]);
                    SetVariables("TvChannel.Number", (string)channel["channelNumber"]);
                }
                catch (WebOSTVException)
                {
                    // Not watching TV: the request fails while an app or an input is shown.
                    SetVariables("TvChannel.Name", null);
                    SetVariables("TvChannel.Number", null);
                }
            }

            await Task.Delay(3000, cancellationToken);
        }

        /// <summary>
        /// Power on is the wake packet, sent while the TV is off and so not connected.
        /// </summary>
        protected override bool CanSetVariableWithoutConnection(BaseDeviceVariable variable, string value)
        {
            string attribute = ((WebOSTVVariable)variable).Attribute;
            return attribute == "Switch" && value == "On" || attribute == "MediaCommand" && (value == "PowerOn" || value == "PowerToggle");
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var tvVariable = (WebOSTVVariable)variable;
            switch (tvVariable.Attribute)
            {
                case "Switch":
                    await SendMediaCommand(value == "On" ? "PowerOn" : "PowerOff", cancellationToken);
                    break;
                case "Volume":
                    await Request("ssap://audio/setVolume", new JObject { ["volume"] = int.Parse(value) }, cancellationToken);
                    tvVariable.SetVariable(value);
                    break;
                case "Mute":
                    await Request("ssap://audio/setMute", new JObject { ["mute"] = value == "Muted" }, cancellationToken);
                    tvVariable.SetVariable(value);
                    break;
                case "InputSource":
                    await Request("ssap://system.launcher/launch", new JObject { ["id"] = value }, cancellationToken);
                    tvVariable.SetVariable(value);
                    break;
                case "MediaCommand":
                    await SendMediaCommand(value, cancellationToken);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        async Task SendMediaCommand(string command, CancellationToken cancellationToken)
        {
            if (command == "PowerToggle")
                command = IsConnected ? "PowerOff" : "PowerOn";

            if (command == "PowerOn")
            {
                // The TV does not listen while it is off: it is woken on each of its interfaces.
                foreach (var mac in new[] { Data.WiredMac, Data.WifiMac }.Where(x => !string.IsNullOrEmpty(x)))
                    await WakeOnLan.Send(mac, null, null);
                return;
            }

            if (command == "Mute")
            {
                await Request("ssap://audio/setMute", new JObject { ["mute"] = !_muted }, cancellationToken);
                return;
            }

            if (Requests.TryGetValue(command, out var uri))
            {
                await Request(uri, null, cancellationToken);
                return;
            }

            if (Buttons.TryGetValue(command, out var button))
            {
                await SendButton(button, cancellationToken);
                return;
            }

            throw new NotSupportedException(command);
        }

        /// <summary>
        /// Opens the TV's websocket and registers; without a stored client key the TV asks the user
        /// to allow the connection. With openInputSocket the pointer input socket (for buttons) is
        /// opened as well.
        /// </summary>
        internal async Task ConnectSockets(bool openInputSocket, CancellationToken cancellationToken)
        {
            await DisconnectSockets(cancellationToken);

            _socket = new ClientWebSocket();
            await _socket.ConnectAsync(new Uri($"ws://{Data.HostName}:{Port}"), cancellationToken);

            _receiveCancellation = new CancellationTokenSource();
            _ = ReceiveLoop(_socket, _receiveCancellation.Token);

            var payload = new JObject
            {
                ["forcePairing"] = false,
                ["pairingType"] = "PROMPT",
                ["manifest"] = new JObject
                {
                    ["manifestVersion"] = 1,
                    ["permissions"] = new JArray(Permissions)
                }
            };
            if (!string.IsNullOrEmpty(Data.ClientKey))
                payload["client-key"] = Data.ClientKey;

            JObject registered = await Send("register", null, payload, PairingTimeout, cancellationToken);
            string clientKey = (string)registered["client-key"];
            if (!string.IsNullOrEmpty(clientKey) && clientKey != Data.ClientKey)
            {
                Data.ClientKey = clientKey;
                deviceService.OnDeviceSettingsChanged(EventArgs.Empty);
            }

            if (openInputSocket)
            {
                JObject input = await Request("ssap://com.webos.service.networkinput/getPointerInputSocket", null, cancellationToken);
                _inputSocket = new ClientWebSocket();
                await _inputSocket.ConnectAsync(new Uri((string)input["socketPath"]), cancellationToken);
            }
        }

        /// <summary>
        /// Reads the MAC addresses of the TV's wired and wireless interfaces, needed to wake it.
        /// </summary>
        internal async Task UpdateMacAddress(CancellationToken cancellationToken)
        {
            JObject info = await Request("ssap://com.webos.service.connectionmanager/getinfo", null, cancellationToken);
            Data.WiredMac = (string)info["wiredInfo"]?["macAddress"];
            Data.WifiMac = (string)info["wifiInfo"]?["macAddress"];
        }

        internal async Task DisconnectSockets(CancellationToken cancellationToken)
        {
            _receiveCancellation?.Cancel();
            _receiveCancellation = null;

            foreach (var socket in new[] { _inputSocket, _socket })
            {
                if (socket == null)
                    continue;
                try
                {
                    if (socket.State == WebSocketState.Open)
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, cancellationToken);
                }
                catch
                {
                }
                socket.Dispose();
            }
            _inputSocket = null;
            _socket = null;

            foreach (var pending in _pending.Values)
                pending.TrySetCanceled();
            _pending.Clear();
        }

        Task<JObject> Request(string uri, JObject payload, CancellationToken cancellationToken)
        {
            return Send("request", uri, payload, RequestTimeout, cancellationToken);
        }

        /// <summary>
        /// Sends one message and waits for the answer with the same id. An "error" answer throws.
        /// For "register" the first answer is a prompt notice; the wait goes on until "registered".
        /// </summary>
        async Task<JObject> Send(string type, string uri, JObject payload, TimeSpan timeout, CancellationToken cancellationToken)
        {
            if (_socket == null || _socket.State != WebSocketState.Open)
                throw new WebOSTVException("Not connected to the TV.");

            string id = type + "_" + Interlocked.Increment(ref _requestId);
            var message = new JObject { ["type"] = type, ["id"] = id };
            if (uri != null)
                message["uri"] = uri;
            if (payload != null)
                message["payload"] = payload;

            var completion = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending[id] = completion;
            try
            {
                await SendText(_socket, message.ToString(Newtonsoft.Json.Formatting.None), cancellationToken);

                using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    timeoutSource.CancelAfter(timeout);
                    using (timeoutSource.Token.Register(() => completion.TrySetCanceled()))
                    {
                        JObject response = await completion.Task;
                        if ((string)response["type"] == "error")
                            throw new WebOSTVException((string)response["error"] ?? "The TV refused the request.");
                        return response["payload"] as JObject ?? new JObject();
                    }
                }
            }
            finally
            {
                _pending.TryRemove(id, out _);
            }
        }

        async Task SendButton(string name, CancellationToken cancellationToken)
        {
            if (_inputSocket == null || _inputSocket.State != WebSocketState.Open)
                throw new WebOSTVException("The TV's input socket is not open.");
            await SendText(_inputSocket, "type:button\nname:" + name + "\n\n", cancellationToken);
        }

        async Task SendText(ClientWebSocket socket, string text, CancellationToken cancellationToken)
        {
            await _sendLock.WaitAsync(cancellationToken);
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, cancellationToken);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        async Task ReceiveLoop(ClientWebSocket socket, CancellationToken cancellationToken)
        {
            var buffer = new byte[8192];
            var text = new StringBuilder();
            try
            {
                while (!cancellationToken.IsCancellationRequested && socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (!result.EndOfMessage)
                        continue;

                    JObject message = JObject.Parse(text.ToString());
                    text.Clear();

                    string id = (string)message["id"];
                    string type = (string)message["type"];
                    // While the user is asked to allow the connection, the TV answers "response"
                    // with pairingType PROMPT; the register call waits for "registered".
                    if (id != null && id.StartsWith("register_") && type == "response")
                        continue;
                    if (id != null && _pending.TryGetValue(id, out var completion))
                        completion.TrySetResult(message);
                }
            }
            catch
            {
            }
            finally
            {
                foreach (var pending in _pending.Values)
                    pending.TrySetException(new WebOSTVException("The TV closed the connection."));
            }
        }

        void SetVariables(string attribute, string value)
        {
            foreach (var variable in Variables.OfType<WebOSTVVariable>().Where(x => x.Attribute == attribute))
            {
                if (value == null)
                    variable.ResetVariable();
                else
                    variable.SetVariable(value);
            }
        }

        internal override Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var builder = new DeviceBuilder("TV")
            {
                Name = Data.DisplayName,
                IsSwitch = true,
                IsAudioVolume = true,
                IsAudioMute = true,
                IsMediaControl = true,
                IsMediaInputSource = true,
                IsTvChannel = true
            };

            return Task.FromResult<IEnumerable<AlveMex.Data.Device>>(new[] { builder.Build() });
        }
    }
}
