// Stand-in for a Google Cast device on 127.0.0.1: Cast v2 over TLS (a self-signed certificate made at start) with its receiver and default media receiver kept in memory, announced by answering mDNS queries sent to it.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Makaretu.Dns;

namespace AlveMex.Devices
{
    /// <summary>
    /// `cast &lt;port&gt; [mdnsPort]` (mDNS on 5353 unless given): the device "cast-&lt;port&gt;"
    /// answers a PTR query for _googlecast._tcp.local with its service (port, TXT id and fn, A
    /// 127.0.0.1). Each TLS connection carries length-framed CastMessages: heartbeat PING/PONG,
    /// connection CLOSE, receiver GET_STATUS, SET_VOLUME, LAUNCH and STOP (RECEIVER_STATUS to
    /// every sender), and on the launched application's transport the media session: LOAD,
    /// QUEUE_LOAD, PLAY, PAUSE, STOP, SEEK, QUEUE_UPDATE, QUEUE_GET_ITEM_IDS, QUEUE_GET_ITEMS and
    /// GET_STATUS (MEDIA_STATUS).
    /// </summary>
    public sealed class CastDevice
    {
        const string ReceiverId = "receiver-0", ServiceName = "_googlecast._tcp.local";
        const string ConnectionNamespace = "urn:x-cast:com.google.cast.tp.connection", HeartbeatNamespace = "urn:x-cast:com.google.cast.tp.heartbeat",
            ReceiverNamespace = "urn:x-cast:com.google.cast.receiver", MediaNamespace = "urn:x-cast:com.google.cast.media";

        readonly object _gate = new object();
        readonly List<(SslStream Stream, SemaphoreSlim Writing)> _senders = new List<(SslStream, SemaphoreSlim)>();
        readonly string _id;
        double _level = 0.5;
        bool _muted;
        int _launches, _sessions;
        JsonObject _application;
        // The media session: its status fields, the queue and where playback stands.
        JsonObject _media;
        JsonArray _queue;
        double _position;
        DateTime _since;

        CastDevice(int port)
        {
            _id = "cast-" + port;
        }

        public static Task RunAsync(int port, int mdnsPort, CancellationToken cancellationToken) => new CastDevice(port).Run(port, mdnsPort, cancellationToken);

        async Task Run(int port, int mdnsPort, CancellationToken cancellationToken)
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + _id, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            using var certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var mdns = Announce(port, mdnsPort, cancellationToken);
            Console.WriteLine($"cast device {_id} on 127.0.0.1:{port}, mDNS on 127.0.0.1:{mdnsPort}");
            using (cancellationToken.Register(listener.Stop))
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(cancellationToken); }
                    catch (Exception) when (cancellationToken.IsCancellationRequested) { break; }
                    _ = Serve(client, certificate, cancellationToken);
                }
            }
            await mdns;
        }

        async Task Announce(int port, int mdnsPort, CancellationToken cancellationToken)
        {
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, mdnsPort));
            string instance = _id + "." + ServiceName, host = _id + ".local";
            while (!cancellationToken.IsCancellationRequested)
            {
                UdpReceiveResult received;
                try { received = await udp.ReceiveAsync(cancellationToken); }
                catch (OperationCanceledException) { break; }
                catch (SocketException) { continue; }
                var query = new Message();
                try { query.Read(received.Buffer, 0, received.Buffer.Length); }
                catch (Exception) { continue; }
                if (!query.IsQuery || !query.Questions.Any(q => q.Name == new DomainName(ServiceName)))
                    continue;
                var answer = query.CreateResponse();
                answer.AA = true;
                answer.Answers.Add(new PTRRecord { Name = ServiceName, DomainName = instance });
                answer.AdditionalRecords.Add(new SRVRecord { Name = instance, Target = host, Port = (ushort)port });
                answer.AdditionalRecords.Add(new TXTRecord { Name = instance, Strings = { "id=" + _id, "fn=Cast " + port, "md=AlveMex Cast" } });
                answer.AdditionalRecords.Add(new ARecord { Name = host, Address = IPAddress.Loopback });
                byte[] bytes = answer.ToByteArray();
                await udp.SendAsync(bytes, bytes.Length, received.RemoteEndPoint);
                Console.WriteLine($"mDNS: announced {instance} to {received.RemoteEndPoint}");
            }
        }

        async Task Serve(TcpClient client, X509Certificate2 certificate, CancellationToken cancellationToken)
        {
            using var stream = new SslStream(client.GetStream());
            var sender = (Stream: stream, Writing: new SemaphoreSlim(1, 1));
            try
            {
                await stream.AuthenticateAsServerAsync(certificate);
                lock (_gate)
                    _senders.Add(sender);
                byte[] length = new byte[4];
                while (!cancellationToken.IsCancellationRequested)
                {
                    await stream.ReadExactlyAsync(length, cancellationToken);
                    byte[] message = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
                    await stream.ReadExactlyAsync(message, cancellationToken);
                    var (source, destination, ns, payload) = Decode(message);
                    if (!await Handle(sender, source, destination, ns, JsonNode.Parse(payload).AsObject()))
                        break;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is OperationCanceledException || ex is System.Security.Authentication.AuthenticationException)
            {
            }
            finally
            {
                lock (_gate)
                    _senders.Remove(sender);
                client.Dispose();
            }
        }

        /// <summary>
        /// Answers one message; false when the sender closes its connection to the receiver.
        /// </summary>
        async Task<bool> Handle((SslStream Stream, SemaphoreSlim Writing) sender, string source, string destination, string ns, JsonObject message)
        {
            string type = (string)message["type"];
            JsonObject answer;
            lock (_gate)
            {
                switch (ns)
                {
                    case HeartbeatNamespace:
                        answer = type == "PING" ? new JsonObject { ["type"] = "PONG" } : null;
                        break;
                    case ConnectionNamespace:
                        if (type == "CLOSE" && destination == ReceiverId)
                            return false;
                        answer = null;
                        break;
                    case ReceiverNamespace:
                        answer = Receiver(type, message);
                        break;
                    case MediaNamespace when _application != null && destination == (string)_application["transportId"]:
                        answer = Media(type, message);
                        break;
                    default:
                        answer = null;
                        break;
                }
            }
            if (answer == null)
                return true;
            Console.WriteLine($"{type} -> {answer["type"]}");
            answer["requestId"] = (int?)message["requestId"] ?? 0;
            await Send(sender, destination, source, ns, answer);
            if (answer["type"]?.ToString().EndsWith("_STATUS") == true)
            {
                // Every other sender hears of the change without a request id.
                answer["requestId"] = 0;
                (SslStream, SemaphoreSlim)[] others;
                lock (_gate)
                    others = _senders.Where(s => s.Stream != sender.Stream).ToArray();
                foreach (var other in others)
                    await Send(other, destination, "*", ns, answer);
            }
            return true;
        }

        JsonObject Receiver(string type, JsonObject message)
        {
            switch (type)
            {
                case "GET_STATUS":
                    break;
                case "SET_VOLUME":
                    var volume = message["volume"];
                    if (volume?["level"] != null)
                        _level = Math.Clamp((double)volume["level"], 0, 1);
                    if (volume?["muted"] != null)
                        _muted = (bool)volume["muted"];
                    break;
                case "LAUNCH":
                    string appId = (string)message["appId"];
                    _application = new JsonObject
                    {
                        ["appId"] = appId,
                        ["displayName"] = appId == "CC1AD845" ? "Default Media Receiver" : appId,
                        ["namespaces"] = new JsonArray(new JsonObject { ["name"] = MediaNamespace }),
                        ["sessionId"] = Guid.NewGuid().ToString(),
                        ["statusText"] = "Ready To Cast",
                        ["transportId"] = "web-" + ++_launches,
                    };
                    _media = null;
                    break;
                case "STOP":
                    if (_application == null || message["sessionId"] != null && (string)message["sessionId"] != (string)_application["sessionId"])
                        return Error("INVALID_REQUEST", "INVALID_SESSION_ID");
                    _application = null;
                    _media = null;
                    break;
                default:
                    return Error("INVALID_REQUEST", "INVALID_COMMAND");
            }
            return new JsonObject
            {
                ["type"] = "RECEIVER_STATUS",
                ["status"] = new JsonObject
                {
                    ["applications"] = _application != null ? new JsonArray(_application.DeepClone()) : new JsonArray(),
                    ["volume"] = new JsonObject { ["level"] = _level, ["muted"] = _muted },
                },
            };
        }

        JsonObject Media(string type, JsonObject message)
        {
            if (type == "LOAD" || type == "QUEUE_LOAD")
            {
                var items = type == "LOAD" ? new JsonArray(new JsonObject { ["media"] = message["media"]?.DeepClone() }) : (JsonArray)message["items"].DeepClone();
                for (int i = 0; i < items.Count; i++)
                    items[i]["itemId"] = i + 1;
                _queue = items;
                _media = new JsonObject
                {
                    ["mediaSessionId"] = ++_sessions,
                    ["playerState"] = (bool?)message["autoplay"] == false ? "PAUSED" : "PLAYING",
                    ["currentItemId"] = (int?)message["startIndex"] + 1 ?? 1,
                    ["repeatMode"] = (string)message["repeatMode"] ?? "REPEAT_OFF",
                    ["shuffle"] = false,
                };
                Seek(0);
                return MediaStatus();
            }
            if (type == "GET_STATUS")
                return MediaStatus();
            if (_media == null || (int?)message["mediaSessionId"] != (int)_media["mediaSessionId"])
                return Error("INVALID_REQUEST", "INVALID_MEDIA_SESSION_ID");
            switch (type)
            {
                case "PLAY":
                case "PAUSE":
                    Seek(Position);
                    _media["playerState"] = type == "PLAY" ? "PLAYING" : "PAUSED";
                    break;
                case "STOP":
                    _media["playerState"] = "IDLE";
                    _media["idleReason"] = "CANCELLED";
                    var last = MediaStatus();
                    _media = null;
                    return last;
                case "SEEK":
                    Seek((double?)message["currentTime"] ?? Position);
                    break;
                case "QUEUE_UPDATE":
                    int index = _queue.Select(i => (int)i["itemId"]).ToList().IndexOf((int?)message["currentItemId"] ?? (int)_media["currentItemId"]) + ((int?)message["jump"] ?? 0);
                    if (index < 0 || index >= _queue.Count)
                    {
                        if ((string)_media["repeatMode"] != "REPEAT_ALL")
                            return Error("INVALID_REQUEST", "INVALID_ITEM_ID");
                        index = (index + _queue.Count) % _queue.Count;
                    }
                    if ((int)_queue[index]["itemId"] != (int)_media["currentItemId"])
                    {
                        _media["currentItemId"] = (int)_queue[index]["itemId"];
                        Seek(0);
                    }
                    if (message["shuffle"] != null)
                        _media["shuffle"] = (bool)message["shuffle"];
                    if (message["repeatMode"] != null)
                        _media["repeatMode"] = (string)message["repeatMode"];
                    break;
                case "QUEUE_GET_ITEM_IDS":
                    return new JsonObject { ["type"] = "QUEUE_ITEM_IDS", ["itemIds"] = new JsonArray(_queue.Select(i => (JsonNode)(int)i["itemId"]).ToArray()) };
                case "QUEUE_GET_ITEMS":
                    var ids = message["itemIds"].AsArray().Select(i => (int)i).ToHashSet();
                    return new JsonObject { ["type"] = "QUEUE_ITEMS", ["items"] = new JsonArray(_queue.Where(i => ids.Contains((int)i["itemId"])).Select(i => i.DeepClone()).ToArray()) };
                default:
                    return Error("INVALID_REQUEST", "INVALID_COMMAND");
            }
            return MediaStatus();
        }

        double Position => _position + ((string)_media["playerState"] == "PLAYING" ? (DateTime.UtcNow - _since).TotalSeconds : 0);

        void Seek(double position)
        {
            _position = position;
            _since = DateTime.UtcNow;
        }

        JsonObject MediaStatus()
        {
            var status = new JsonArray();
            if (_media != null)
            {
                var current = _media.DeepClone().AsObject();
                current.Remove("shuffle");
                current["playbackRate"] = 1;
                current["currentTime"] = Math.Round(Position, 1);
                // Pause, seek, volume, mute, next and previous.
                current["supportedMediaCommands"] = 1 | 2 | 4 | 8 | 64 | 128;
                current["volume"] = new JsonObject { ["level"] = _level, ["muted"] = _muted };
                current["media"] = _queue.FirstOrDefault(i => (int)i["itemId"] == (int)_media["currentItemId"])?["media"]?.DeepClone();
                current["items"] = _queue.DeepClone();
                current["queueData"] = new JsonObject { ["repeatMode"] = _media["repeatMode"].DeepClone(), ["shuffle"] = _media["shuffle"].DeepClone() };
                status.Add(current);
            }
            return new JsonObject { ["type"] = "MEDIA_STATUS", ["status"] = status };
        }

        static JsonObject Error(string type, string reason) => new JsonObject { ["type"] = type, ["reason"] = reason };

        static async Task Send((SslStream Stream, SemaphoreSlim Writing) sender, string source, string destination, string ns, JsonObject payload)
        {
            var message = new MemoryStream();
            message.Write(new byte[] { 0x08, 0x00 });
            Write(message, 2, source);
            Write(message, 3, destination);
            Write(message, 4, ns);
            message.Write(new byte[] { 0x28, 0x00 });
            Write(message, 6, payload.ToJsonString());
            byte[] frame = new byte[4 + message.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, (int)message.Length);
            message.ToArray().CopyTo(frame, 4);
            await sender.Writing.WaitAsync();
            try
            {
                await sender.Stream.WriteAsync(frame);
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
            }
            finally
            {
                sender.Writing.Release();
            }
        }

        // A CastMessage protobuf field of wire type 2: key, varint length, UTF-8 bytes.
        static void Write(Stream message, int field, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            message.WriteByte((byte)(field << 3 | 2));
            uint length = (uint)bytes.Length;
            for (; length > 0x7F; length >>= 7)
                message.WriteByte((byte)(length & 0x7F | 0x80));
            message.WriteByte((byte)length);
            message.Write(bytes);
        }

        static (string Source, string Destination, string Namespace, string Payload) Decode(byte[] message)
        {
            var fields = new Dictionary<ulong, string>();
            int i = 0;
            while (i < message.Length)
            {
                ulong key = Varint(message, ref i);
                if ((key & 0x07) == 0)
                {
                    Varint(message, ref i);
                    continue;
                }
                if ((key & 0x07) != 2)
                    throw new IOException("not a CastMessage");
                int length = (int)Varint(message, ref i);
                fields[key >> 3] = Encoding.UTF8.GetString(message, i, length);
                i += length;
            }
            return (fields.GetValueOrDefault(2UL), fields.GetValueOrDefault(3UL), fields.GetValueOrDefault(4UL), fields.GetValueOrDefault(6UL) ?? "{}");
        }

        static ulong Varint(byte[] message, ref int i)
        {
            ulong value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = message[i++];
                value |= (ulong)(b & 0x7F) << shift;
                if (b < 0x80)
                    return value;
            }
        }
    }
}
