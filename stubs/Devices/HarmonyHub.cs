// Stand-in for a Harmony hub on 127.0.0.1: the provisioning POST (the remote id) and the websocket (?hubId=<remote id>) with its config, state digest, activity start and held actions; state in memory.
using System;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    static class HarmonyHub
    {
        public const string RemoteId = "12345678";
        static readonly object gate = new object();
        static string currentActivity = "-1";

        static JsonObject Function(string deviceId, string name, string label) => new JsonObject
        {
            ["name"] = name,
            ["label"] = label,
            ["action"] = $"{{\"command\":\"{name}\",\"type\":\"IRCommand\",\"deviceId\":\"{deviceId}\"}}"
        };

        static JsonObject Config() => new JsonObject
        {
            ["activity"] = new JsonArray(
                new JsonObject { ["id"] = "-1", ["label"] = "PowerOff", ["controlGroup"] = new JsonArray() },
                new JsonObject { ["id"] = "30001", ["label"] = "Watch TV", ["controlGroup"] = new JsonArray(
                    new JsonObject { ["name"] = "Volume", ["function"] = new JsonArray(Function("40001", "VolumeUp", "Volume Up"), Function("40001", "VolumeDown", "Volume Down"), Function("40001", "Mute", "Mute")) }) }),
            ["device"] = new JsonArray(
                new JsonObject { ["id"] = "40001", ["label"] = "Television", ["controlGroup"] = new JsonArray(
                    new JsonObject { ["name"] = "Power", ["function"] = new JsonArray(Function("40001", "PowerOn", "Power On"), Function("40001", "PowerOff", "Power Off")) },
                    new JsonObject { ["name"] = "Volume", ["function"] = new JsonArray(Function("40001", "VolumeUp", "Volume Up"), Function("40001", "VolumeDown", "Volume Down")) }) })
        };

        public static Task RunAsync(int port, CancellationToken cancellationToken)
        {
            Console.WriteLine($"harmony hub on 127.0.0.1:{port} (remote id {RemoteId})");
            return Http.Serve(port, context => Handle(context, cancellationToken), cancellationToken);
        }

        static async Task Handle(HttpListenerContext context, CancellationToken cancellationToken)
        {
            if (context.Request.IsWebSocketRequest && context.Request.QueryString["hubId"] == RemoteId)
                await Serve((await context.AcceptWebSocketAsync(null)).WebSocket, cancellationToken);
            else if (context.Request.HttpMethod == "POST")
                await Http.Reply(context.Response, 200, new JsonObject { ["cmd"] = "setup.account?getProvisionInfo", ["code"] = 200, ["msg"] = "OK", ["data"] = new JsonObject { ["activeRemoteId"] = RemoteId } }.ToJsonString(), "application/json");
            else
                await Http.Reply(context.Response, context.Request.IsWebSocketRequest ? 403 : 404, "", "text/plain");
        }

        static async Task Serve(WebSocket socket, CancellationToken cancellationToken)
        {
            var sendLock = new SemaphoreSlim(1);
            async Task Send(JsonObject message)
            {
                await sendLock.WaitAsync();
                try { await socket.SendAsync(Encoding.UTF8.GetBytes(message.ToJsonString()), WebSocketMessageType.Text, true, cancellationToken); }
                finally { sendLock.Release(); }
            }
            JsonObject State()
            {
                lock (gate)
                    return new JsonObject { ["activityId"] = currentActivity, ["activityStatus"] = currentActivity == "-1" ? 0 : 2 };
            }
            var buffer = new byte[65536];
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult received;
                try { received = await socket.ReceiveAsync(buffer, cancellationToken); }
                catch (WebSocketException) { break; }
                if (received.MessageType == WebSocketMessageType.Close)
                    break;
                var hbus = JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, received.Count))["hbus"];
                string command = (string)hbus["cmd"], id = (string)hbus["id"];
                var parameters = hbus["params"];
                Console.WriteLine($"{command} {parameters?.ToJsonString()}");
                JsonObject Reply(int code, JsonNode data) => new JsonObject { ["cmd"] = command, ["code"] = code, ["id"] = id, ["msg"] = code == 200 ? "OK" : "Unknown command", ["data"] = data };
                switch (command)
                {
                    case "vnd.logitech.harmony/vnd.logitech.harmony.engine?config":
                        await Send(Reply(200, Config()));
                        break;
                    case "connect.statedigest?get":
                        await Send(Reply(200, State()));
                        break;
                    case "harmony.activityengine?runactivity":
                        string activity = (string)parameters["activityId"];
                        if (!Config()["activity"].AsArray().Any(a => (string)a["id"] == activity))
                        {
                            await Send(Reply(404, null));
                            break;
                        }
                        lock (gate)
                            currentActivity = activity;
                        await Send(Reply(200, null));
                        await Send(new JsonObject { ["type"] = "connect.stateDigest?notify", ["data"] = State() });
                        await Send(new JsonObject { ["type"] = "harmony.engine?startActivityFinished", ["data"] = State() });
                        break;
                    case "vnd.logitech.harmony/vnd.logitech.harmony.engine?holdAction":
                        await Send(Reply(200, null));
                        break;
                    default:
                        await Send(Reply(404, null));
                        break;
                }
            }
        }
    }
}
