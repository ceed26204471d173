// Stand-in for an LG webOS TV on 127.0.0.1: its SSAP websocket (registration with a client key, the ssap:// requests the source sends), the pointer input socket, and wake-on-LAN; state in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    /// <summary>
    /// `webos &lt;port&gt; [wakePort]` (the source connects to port 3000 of its HostName, so run it on
    /// 3000): the TV pairs a client without a known key at once (as if the prompt were accepted) and
    /// hands it a new key; it lists the inputs HDMI 1, HDMI 2 and AV, shows Live TV (two channels),
    /// keeps volume and mute, turns off on ssap://system/turnOff (closing its sockets and refusing
    /// new ones) and on again on a magic packet for its MAC on UDP 127.0.0.1:wakePort (default 7).
    /// </summary>
    sealed class WebOSTV
    {
        public const string WiredMac = "a8:23:fe:00:00:01";
        public const string WifiMac = "a8:23:fe:00:00:02";
        const string LiveTv = "com.webos.app.livetv";

        static readonly (string Id, string Label, string AppId)[] inputs =
        {
            ("HDMI_1", "HDMI 1", "com.webos.app.hdmi1"), ("HDMI_2", "HDMI 2", "com.webos.app.hdmi2"), ("AV_1", "AV", "com.webos.app.externalinput.av1"),
        };
        static readonly (string Number, string Name)[] channels = { ("1", "News One"), ("2", "Movie Two") };

        readonly object gate = new object();
        readonly int port;
        readonly HashSet<string> clientKeys = new HashSet<string>();
        readonly List<WebSocket> sockets = new List<WebSocket>();
        bool on = true, muted;
        int volume = 10, channel;
        string foreground = LiveTv;

        WebOSTV(int port)
        {
            this.port = port;
        }

        public static Task RunAsync(int port, int wakePort, CancellationToken cancellationToken)
        {
            Console.WriteLine($"webOS TV on ws://127.0.0.1:{port}/ (MAC {WiredMac}, wake on UDP 127.0.0.1:{wakePort})");
            var tv = new WebOSTV(port);
            return Task.WhenAll(Http.Serve(port, context => tv.Handle(context, cancellationToken), cancellationToken), tv.Wake(wakePort, cancellationToken));
        }

        async Task Handle(HttpListenerContext context, CancellationToken cancellationToken)
        {
            bool isOn;
            lock (gate)
                isOn = on;
            if (!context.Request.IsWebSocketRequest || !isOn)
            {
                await Http.Reply(context.Response, 503, "", "text/plain");
                return;
            }
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            lock (gate)
                sockets.Add(socket);
            try
            {
                if (context.Request.Url.AbsolutePath.EndsWith("netinput.pointer.sock"))
                    await Pointer(socket, cancellationToken);
                else
                    await Serve(socket, cancellationToken);
            }
            finally
            {
                lock (gate)
                    sockets.Remove(socket);
            }
        }

        /// <summary>The text messages of a socket until it closes.</summary>
        static async IAsyncEnumerable<string> Messages(WebSocket socket, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            var buffer = new byte[65536];
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult received;
                try { received = await socket.ReceiveAsync(buffer, cancellationToken); }
                catch (Exception) { yield break; }
                if (received.MessageType == WebSocketMessageType.Close)
                    yield break;
                yield return Encoding.UTF8.GetString(buffer, 0, received.Count);
            }
        }

        /// <summary>The pointer input socket: "type:button\nname:&lt;button&gt;\n\n" messages.</summary>
        static async Task Pointer(WebSocket socket, CancellationToken cancellationToken)
        {
            await foreach (var text in Messages(socket, cancellationToken))
            {
                var fields = text.Split('\n').Where(x => x.Contains(':')).ToDictionary(x => x.Split(':')[0], x => x.Substring(x.IndexOf(':') + 1));
                if (fields.TryGetValue("type", out var type) && type == "button")
                    Console.WriteLine("button " + fields["name"]);
            }
        }

        async Task Serve(WebSocket socket, CancellationToken cancellationToken)
        {
            Task Send(JsonObject message) => socket.SendAsync(Encoding.UTF8.GetBytes(message.ToJsonString()), WebSocketMessageType.Text, true, cancellationToken);
            bool registered = false;
            await foreach (var text in Messages(socket, cancellationToken))
            {
                var message = JsonNode.Parse(text).AsObject();
                string type = (string)message["type"], id = (string)message["id"], uri = (string)message["uri"];
                var payload = message["payload"] as JsonObject ?? new JsonObject();
                Console.WriteLine($"{type} {uri ?? ""} {payload.ToJsonString()}".Replace("  ", " "));

                if (type == "register")
                {
                    string key = (string)payload["client-key"];
                    lock (gate)
                    {
                        if (key == null || !clientKeys.Contains(key))
                        {
                            // The prompt on the screen, accepted: a new client key.
                            key = Guid.NewGuid().ToString("N");
                            clientKeys.Add(key);
                            Console.WriteLine("paired, client key " + key);
                        }
                    }
                    if ((string)payload["client-key"] != key)
                        await Send(new JsonObject { ["type"] = "response", ["id"] = id, ["payload"] = new JsonObject { ["pairingType"] = "PROMPT", ["returnValue"] = true } });
                    registered = true;
                    await Send(new JsonObject { ["type"] = "registered", ["id"] = id, ["payload"] = new JsonObject { ["client-key"] = key } });
                    continue;
                }
                if (type != "request" || !registered)
                {
                    await Send(new JsonObject { ["type"] = "error", ["id"] = id, ["error"] = "401 insufficient permissions (not registered)", ["payload"] = new JsonObject() });
                    continue;
                }

                JsonObject answer;
                string error = null;
                bool turnOff = false;
                lock (gate)
                {
                    answer = new JsonObject { ["returnValue"] = true };
                    switch (uri)
                    {
                        case "ssap://audio/getVolume":
                            answer["volumeStatus"] = new JsonObject { ["volume"] = volume, ["muteStatus"] = muted };
                            break;
                        case "ssap://audio/setVolume":
                            volume = Math.Clamp((int)payload["volume"], 0, 100);
                            break;
                        case "ssap://audio/volumeUp":
                        case "ssap://audio/volumeDown":
                            volume = Math.Clamp(volume + (uri.EndsWith("Up") ? 1 : -1), 0, 100);
                            break;
                        case "ssap://audio/setMute":
                            muted = (bool)payload["mute"];
                            break;
                        case "ssap://com.webos.applicationManager/getForegroundAppInfo":
                            answer["appId"] = foreground;
                            break;
                        case "ssap://tv/getExternalInputList":
                            answer["devices"] = new JsonArray(inputs.Select(x => (JsonNode)new JsonObject { ["id"] = x.Id, ["label"] = x.Label, ["appId"] = x.AppId, ["connected"] = true }).ToArray());
                            break;
                        case "ssap://system.launcher/launch":
                            string appId = (string)payload["id"];
                            if (appId == LiveTv || inputs.Any(x => x.AppId == appId))
                                foreground = appId;
                            else
                                error = "404 no such app";
                            break;
                        case "ssap://tv/getCurrentChannel":
                            if (foreground == LiveTv)
                            {
                                answer["channelNumber"] = channels[channel].Number;
                                answer["channelName"] = channels[channel].Name;
                            }
                            else
                                error = "500 Application error";
                            break;
                        case "ssap://tv/channelUp":
                        case "ssap://tv/channelDown":
                            channel = (channel + (uri.EndsWith("Up") ? 1 : channels.Length - 1)) % channels.Length;
                            break;
                        case "ssap://com.webos.service.networkinput/getPointerInputSocket":
                            answer["socketPath"] = $"ws://127.0.0.1:{port}/resources/{Guid.NewGuid():N}/netinput.pointer.sock";
                            break;
                        case "ssap://com.webos.service.connectionmanager/getinfo":
                            answer["wiredInfo"] = new JsonObject { ["macAddress"] = WiredMac };
                            answer["wifiInfo"] = new JsonObject { ["macAddress"] = WifiMac };
                            break;
                        case "ssap://media.controls/play":
                        case "ssap://media.controls/pause":
                        case "ssap://media.controls/stop":
                        case "ssap://media.controls/fastForward":
                        case "ssap://media.controls/rewind":
                            break;
                        case "ssap://system/turnOff":
                            turnOff = true;
                            break;
                        default:
                            error = "404 no such service or method";
                            break;
                    }
                }
                if (error != null)
                    await Send(new JsonObject { ["type"] = "error", ["id"] = id, ["error"] = error, ["payload"] = new JsonObject { ["returnValue"] = false } });
                else
                    await Send(new JsonObject { ["type"] = "response", ["id"] = id, ["payload"] = answer });
                if (turnOff)
                    await TurnOff();
            }
        }

        async Task TurnOff()
        {
            WebSocket[] open;
            lock (gate)
            {
                on = false;
                open = sockets.ToArray();
            }
            Console.WriteLine("off");
            foreach (var socket in open)
            {
                try { await socket.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, "off", CancellationToken.None); }
                catch (Exception) { socket.Abort(); }
            }
        }

        /// <summary>A magic packet (six 0xFF, then the MAC sixteen times) for one of the TV's MACs turns it on.</summary>
        async Task Wake(int wakePort, CancellationToken cancellationToken)
        {
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, wakePort));
            var macs = new[] { WiredMac, WifiMac }.Select(x => x.Split(':').Select(b => Convert.ToByte(b, 16)).ToArray()).ToArray();
            while (!cancellationToken.IsCancellationRequested)
            {
                UdpReceiveResult packet;
                try { packet = await udp.ReceiveAsync(cancellationToken); }
                catch (OperationCanceledException) { break; }
                var data = packet.Buffer;
                bool magic = data.Length >= 102 && data.Take(6).All(b => b == 0xFF)
                    && macs.Any(mac => Enumerable.Range(0, 16).All(i => data.Skip(6 + i * 6).Take(6).SequenceEqual(mac)));
                Console.WriteLine("wake packet from " + packet.RemoteEndPoint + (magic ? ": on" : ": not for this TV"));
                if (magic)
                    lock (gate)
                        on = true;
            }
        }
    }
}
