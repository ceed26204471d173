using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen.Objects;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Harmony;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// A Harmony hub on its local web interface (port 8088, unless the host name gives one): a
    /// POST gives the active remote id, the websocket opened with it carries the hub's config
    /// (activities and devices with their functions), its state digest (the current activity) and
    /// the commands of Harmony.Commands. Device ids are "activity:&lt;id&gt;" and "device:&lt;id&gt;".
    /// </summary>
    internal class HarmonyHub : BaseDeviceSource
    {
        const int Port = 8088;
        const string PowerOffActivity = "-1";

        ClientWebSocket _socket;
        Task _receiveTask;
        string _remoteId;
        int _messageId;
        JObject _config;
        string _currentActivity;
        readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

        public new AlveMex.Data.HarmonyHub Data => base.Data as AlveMex.Data.HarmonyHub;

        public HarmonyHub(AlveMex.Data.HarmonyHub data) : base(data, new HarmonyVariableGenerator())
        {
        }

        protected override bool CanConnect => NetworkInformation.IsAccessible(Data.HostName, false);

        public override bool CanMerge(BaseDeviceSource source)
        {
            return Data.HostName == ((HarmonyHub)source).Data.HostName;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new HarmonyVariable(data as AlveMex.Data.HarmonyVariable);
        }

        static string Authority(string host) => host.Contains(":") ? host : host + ":" + Port;

        /// <summary>
        /// Asks the hub for its provisioning info and returns the active remote id, which the hub
        /// source needs to open its session.
        /// </summary>
        public static async Task<string> GetRemoteId(string host, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Post, $"http://{Authority(host)}/"))
            {
                request.Headers.TryAddWithoutValidation("Origin", "http://sl.dhg.myharmony.com");
                request.Headers.TryAddWithoutValidation("Accept", "application/json");
                request.Content = new StringContent("{\"id\":1,\"cmd\":\"setup.account?getProvisionInfo\",\"params\":{}}", Encoding.UTF8, "application/json");

                using (var response = await HttpClientManager.Get().SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                    var remoteId = (string)json["data"]?["activeRemoteId"];
                    if (string.IsNullOrEmpty(remoteId))
                        throw new Exception("The hub at " + host + " did not report a remote id.");
                    return remoteId;
                }
            }
        }

        /// <summary>
        /// Opens the websocket and waits for the hub's config; the state digest follows.
        /// </summary>
        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _remoteId = string.IsNullOrEmpty(Data.RemoteId) ? await GetRemoteId(Data.HostName, cancellationToken) : Data.RemoteId;
            _socket?.Dispose();
            _socket = new ClientWebSocket();
            await _socket.ConnectAsync(new Uri($"ws://{Authority(Data.HostName)}/?domain=svcs.myharmony.com&hubId={_remoteId}"), cancellationToken);

            var configured = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _config = null;
            _receiveTask = Receive(_socket, configured);
            await Send(Commands.Config, new JObject { ["verb"] = "get" }, cancellationToken);
            await configured.Task.TimeoutAfter(10000, cancellationToken);
            await Send(Commands.State, new JObject(), cancellationToken);
        }

        /// <summary>
        /// The hub pushes its state; the worker fails (and reconnects) once the socket closes.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            if (await Task.WhenAny(_receiveTask, Task.Delay(30000, cancellationToken)) == _receiveTask)
                throw new Exception("The hub closed the connection.");
            cancellationToken.ThrowIfCancellationRequested();
        }

        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            _socket?.Abort();
            _socket?.Dispose();
            _socket = null;
            return Task.FromResult(0);
        }

        /// <summary>
        /// on starts the activity ("false" powers off when it runs); function sends the named
        /// function of the device or activity as a press and a release.
        /// </summary>
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var data = ((HarmonyVariable)variable).Data;
            switch (data.Attribute)
            {
                case AlveMex.Data.HarmonyAttribute.on:
                    bool on = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || value == "1";
                    if (on || _currentActivity == data.Identifier)
                        await Send(Commands.RunActivity, new JObject { ["async"] = "true", ["timestamp"] = 0, ["args"] = new JObject { ["rule"] = "start" }, ["activityId"] = on ? data.Identifier : PowerOffActivity }, cancellationToken);
                    break;
                case AlveMex.Data.HarmonyAttribute.function:
                    JToken function = GetFunctions(data).FirstOrDefault(x => (string)x["name"] == value);
                    if (function == null)
                        throw new Exception($"The hub has no function '{value}' for {data.Category} {data.Identifier}.");
                    foreach (string status in new[] { "press", "release" })
                        await Send(Commands.HoldAction, new JObject { ["status"] = status, ["timestamp"] = "0", ["verb"] = "render", ["action"] = function["action"] }, cancellationToken);
                    break;
                default:
                    throw new NotSupportedException(data.Attribute.ToString());
            }
        }

        /// <summary>
        /// Every activity but power off, and every device.
        /// </summary>
        internal override Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var config = ((HarmonyHub)source)._config;
            var devices = new List<AlveMex.Data.Device>();
            foreach (JObject activity in (config?["activity"] as JArray)?.OfType<JObject>().Where(x => (string)x["id"] != PowerOffActivity) ?? Enumerable.Empty<JObject>())
                devices.Add(new DeviceBuilder("activity:" + (string)activity["id"]) { Name = (string)activity["label"], IsSwitch = true, IsMediaControl = true }.Build());
            foreach (JObject device in (config?["device"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                devices.Add(new DeviceBuilder("device:" + (string)device["id"]) { Name = (string)device["label"], IsMediaControl = true }.Build());
            return Task.FromResult<IEnumerable<AlveMex.Data.Device>>(devices);
        }

        async Task Send(string command, JObject parameters, CancellationToken cancellationToken)
        {
            var message = new JObject
            {
                ["hubId"] = _remoteId,
                ["timeout"] = 30,
                ["hbus"] = new JObject { ["cmd"] = command, ["id"] = Interlocked.Increment(ref _messageId).ToString(), ["params"] = parameters }
            };
            await _sendLock.WaitAsync(cancellationToken);
            try
            {
                await _socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message.ToString(Formatting.None))), WebSocketMessageType.Text, true, cancellationToken);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        async Task Receive(ClientWebSocket socket, TaskCompletionSource<bool> configured)
        {
            try
            {
                var buffer = new byte[8192];
                while (socket.State == WebSocketState.Open)
                {
                    var message = new MemoryStream();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        message.Write(buffer, 0, result.Count);
                    } while (!result.EndOfMessage);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    OnMessage(JObject.Parse(Encoding.UTF8.GetString(message.ToArray())), configured);
                }
            }
            finally
            {
                configured.TrySetException(new Exception("The hub closed the connection."));
            }
        }

        /// <summary>
        /// Replies carry "cmd" (with a code), pushed messages "type"; the command names are
        /// compared without case.
        /// </summary>
        void OnMessage(JObject message, TaskCompletionSource<bool> configured)
        {
            string command = (string)message["cmd"] ?? (string)message["type"];
            var data = message["data"] as JObject;
            if (string.Equals(command, Commands.Config, StringComparison.OrdinalIgnoreCase))
            {
                if ((int?)message["code"] != 200)
                {
                    configured.TrySetException(new Exception((string)message["msg"] ?? "The hub refused its config."));
                    return;
                }
                _config = data;
                configured.TrySetResult(true);
            }
            else if (new[] { Commands.State, Commands.StateNotifyResponse, Commands.StartActivityFinishedResponse }.Any(x => string.Equals(command, x, StringComparison.OrdinalIgnoreCase)) && data?["activityId"] != null)
            {
                _currentActivity = (string)data["activityId"];
            }
            UpdateVariables();
        }

        IEnumerable<JToken> GetFunctions(AlveMex.Data.HarmonyVariable data)
        {
            var item = (_config?[data.Category.ToString()] as JArray)?.FirstOrDefault(x => (string)x["id"] == data.Identifier);
            return item?["controlGroup"]?.SelectMany(x => x["function"] ?? Enumerable.Empty<JToken>()) ?? Enumerable.Empty<JToken>();
        }

        /// <summary>
        /// on: whether the activity runs; state: the label of the running activity;
        /// supported_functions: the function names of the activity or device.
        /// </summary>
        void UpdateVariables()
        {
            string currentLabel = (string)(_config?["activity"] as JArray)?.FirstOrDefault(x => (string)x["id"] == _currentActivity)?["label"];
            foreach (HarmonyVariable variable in Variables.OfType<HarmonyVariable>())
            {
                var data = variable.Data;
                switch (data.Attribute)
                {
                    case AlveMex.Data.HarmonyAttribute.on when _currentActivity != null:
                        variable.SetVariable(_currentActivity == data.Identifier);
                        break;
                    case AlveMex.Data.HarmonyAttribute.state when currentLabel != null:
                        variable.SetVariable(currentLabel);
                        break;
                    case AlveMex.Data.HarmonyAttribute.supported_functions when _config != null:
                        variable.SetVariable(GetFunctions(data).Select(x => (string)x["name"]).ToArray());
                        break;
                }
            }
        }
    }

    internal class HarmonyVariable : BaseDeviceVariable
    {
        public HarmonyVariable(AlveMex.Data.HarmonyVariable data) : base(data)
        {
        }

        public new AlveMex.Data.HarmonyVariable Data => base.Data as AlveMex.Data.HarmonyVariable;
    }
}
