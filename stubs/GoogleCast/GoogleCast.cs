// Stand-in for the GoogleCast package: a Cast v2 sender (TLS, length-framed CastMessage protobuf, JSON payloads) with the receiver and media channels and models AlveMex calls.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using GoogleCast.Channels;
using GoogleCast.Models.Media;
using GoogleCast.Models.Receiver;

namespace GoogleCast
{
    public interface IReceiver
    {
        string Id { get; }
        IPEndPoint IPEndPoint { get; }
    }

    public class Receiver : IReceiver
    {
        public string Id { get; set; }
        public string FriendlyName { get; set; }
        public IPEndPoint IPEndPoint { get; set; }
    }

    /// <summary>
    /// The Cast v2 sender: a TLS connection to the device (port 8009; a cast device shows a
    /// certificate of its own, signed by no authority the sender knows, so any is taken), each
    /// message a CastMessage protobuf after its length (4 bytes, big-endian) with a JSON payload.
    /// "sender-0" opens a virtual connection to "receiver-0" and to each application's transport
    /// it talks to, pings on the heartbeat namespace, and gives each request an id that its
    /// answer carries. Messages are read on a task of their own; requests never resume their
    /// callers on it.
    /// </summary>
    public class Sender
    {
        internal const string SenderId = "sender-0", ReceiverId = "receiver-0";
        const string ConnectionNamespace = "urn:x-cast:com.google.cast.tp.connection", HeartbeatNamespace = "urn:x-cast:com.google.cast.tp.heartbeat";
        static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);
        static readonly string[] Errors = { "INVALID_REQUEST", "LAUNCH_ERROR", "LOAD_FAILED", "LOAD_CANCELLED", "INVALID_PLAYER_STATE" };

        private readonly Dictionary<Type, Channel> _channels = new Dictionary<Type, Channel>();
        private readonly ConcurrentDictionary<int, TaskCompletionSource<JsonObject>> _pending = new ConcurrentDictionary<int, TaskCompletionSource<JsonObject>>();
        private readonly HashSet<string> _destinations = new HashSet<string>();
        private readonly SemaphoreSlim _writing = new SemaphoreSlim(1, 1);
        private TcpClient _tcpClient;
        private SslStream _stream;
        private CancellationTokenSource _stop;
        private int _requestId;
        private DateTime _lastReceived;

        public Sender()
        {
            var receiverChannel = new ReceiverChannel(this);
            _channels[typeof(IReceiverChannel)] = receiverChannel;
            _channels[typeof(IMediaChannel)] = new MediaChannel(this, receiverChannel);
        }

        public bool IsConnected { get; private set; }

        public TChannel GetChannel<TChannel>() where TChannel : IChannel
        {
            return (TChannel)(IChannel)_channels[typeof(TChannel)];
        }

        public async Task ConnectAsync(IReceiver receiver)
        {
            Disconnect();
            var tcpClient = new TcpClient();
            SslStream stream;
            try
            {
                await tcpClient.ConnectAsync(receiver.IPEndPoint.Address, receiver.IPEndPoint.Port);
                stream = new SslStream(tcpClient.GetStream(), false, (sender, certificate, chain, errors) => true);
                await stream.AuthenticateAsClientAsync(receiver.IPEndPoint.Address.ToString());
            }
            catch
            {
                tcpClient.Dispose();
                throw;
            }
            _tcpClient = tcpClient;
            _stream = stream;
            _stop = new CancellationTokenSource();
            _lastReceived = DateTime.UtcNow;
            IsConnected = true;
            _ = Task.Run(() => ReadLoop(_stream, _stop.Token));
            await EnsureConnectionAsync(ReceiverId);
            _ = Heartbeat(_stop.Token);
        }

        public async Task<ReceiverStatus> LaunchAsync(IApplicationChannel applicationChannel)
        {
            var receiver = GetChannel<IReceiverChannel>();
            await RequestAsync(receiver.Namespace, ReceiverId, new JsonObject { ["type"] = "LAUNCH", ["appId"] = applicationChannel.ApplicationId });
            return await receiver.EnsureConnectionAsync(applicationChannel.Namespace);
        }

        public void Disconnect()
        {
            var stream = _stream;
            if (stream == null)
                return;
            _stream = null;
            IsConnected = false;
            _stop.Cancel();
            try
            {
                _writing.Wait();
                byte[] close = Frame(ConnectionNamespace, ReceiverId, new JsonObject { ["type"] = "CLOSE" });
                stream.Write(close, 0, close.Length);
            }
            catch (Exception)
            {
            }
            finally
            {
                _writing.Release();
                stream.Dispose();
                _tcpClient.Dispose();
                lock (_destinations)
                    _destinations.Clear();
            }
        }

        public void ClearPendingTasks()
        {
            foreach (var id in _pending.Keys)
            {
                if (_pending.TryRemove(id, out var pending))
                    pending.TrySetCanceled();
            }
        }

        internal async Task EnsureConnectionAsync(string destination)
        {
            bool added;
            lock (_destinations)
                added = _destinations.Add(destination);
            if (added)
                await SendAsync(ConnectionNamespace, destination, new JsonObject { ["type"] = "CONNECT" });
        }

        internal async Task<JsonObject> RequestAsync(string ns, string destination, JsonObject payload)
        {
            // Options the caller leaves out are not sent.
            foreach (var key in payload.Where(p => p.Value == null).Select(p => p.Key).ToList())
                payload.Remove(key);
            int id = Interlocked.Increment(ref _requestId);
            payload["requestId"] = id;
            var answer = new TaskCompletionSource<JsonObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending[id] = answer;
            try
            {
                await SendAsync(ns, destination, payload);
                JsonObject response;
                try
                {
                    response = await answer.Task.WaitAsync(RequestTimeout);
                }
                catch (TimeoutException)
                {
                    throw new TimeoutException("The cast device did not answer " + payload["type"]);
                }
                string type = (string)response["type"];
                if (Errors.Contains(type))
                    throw new InvalidOperationException(type + (response["reason"] != null ? ": " + response["reason"] : string.Empty));
                return response;
            }
            finally
            {
                _pending.TryRemove(id, out _);
            }
        }

        async Task SendAsync(string ns, string destination, JsonObject payload)
        {
            var stream = _stream ?? throw new InvalidOperationException("The cast device is not connected");
            byte[] frame = Frame(ns, destination, payload);
            await _writing.WaitAsync();
            try
            {
                await stream.WriteAsync(frame, 0, frame.Length);
            }
            finally
            {
                _writing.Release();
            }
        }

        async Task Heartbeat(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    await Task.Delay(5000, cancellationToken);
                    // Nothing heard for three pings: the device is gone.
                    if (DateTime.UtcNow - _lastReceived > TimeSpan.FromSeconds(15))
                    {
                        _stream?.Dispose();
                        return;
                    }
                    await SendAsync(HeartbeatNamespace, ReceiverId, new JsonObject { ["type"] = "PING" });
                }
            }
            catch (Exception)
            {
            }
        }

        async Task ReadLoop(SslStream stream, CancellationToken cancellationToken)
        {
            try
            {
                byte[] length = new byte[4];
                while (!cancellationToken.IsCancellationRequested)
                {
                    await stream.ReadExactlyAsync(length, cancellationToken);
                    byte[] message = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
                    await stream.ReadExactlyAsync(message, cancellationToken);
                    _lastReceived = DateTime.UtcNow;
                    var (source, ns, payload) = CastMessage.Decode(message);
                    var json = payload != null ? JsonNode.Parse(payload) as JsonObject : null;
                    if (json != null)
                        await Received(source, ns, json);
                }
            }
            catch (Exception)
            {
            }
            if (stream == _stream)
                IsConnected = false;
            foreach (var id in _pending.Keys)
            {
                if (_pending.TryRemove(id, out var pending))
                    pending.TrySetException(new IOException("The connection to the cast device was closed"));
            }
        }

        async Task Received(string source, string ns, JsonObject json)
        {
            string type = (string)json["type"];
            if (ns == HeartbeatNamespace && type == "PING")
            {
                await SendAsync(HeartbeatNamespace, source, new JsonObject { ["type"] = "PONG" });
            }
            else if (ns == ConnectionNamespace && type == "CLOSE")
            {
                if (source == ReceiverId)
                    _stream?.Dispose();
                lock (_destinations)
                    _destinations.Remove(source);
            }
            else
            {
                // The status is taken first, so the request it answers returns with it in place.
                _channels.Values.FirstOrDefault(c => c.Namespace == ns)?.Received(type, json);
                int id = (int?)json["requestId"] ?? 0;
                if (id != 0 && _pending.TryGetValue(id, out var pending))
                    pending.TrySetResult(json);
            }
        }

        static byte[] Frame(string ns, string destination, JsonObject payload)
        {
            byte[] message = CastMessage.Encode(SenderId, destination, ns, payload.ToJsonString());
            byte[] frame = new byte[4 + message.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, message.Length);
            message.CopyTo(frame, 4);
            return frame;
        }
    }

    /// <summary>
    /// The CastMessage protobuf: protocol_version (1, varint, 0), source_id (2), destination_id
    /// (3), namespace (4), payload_type (5, varint, 0 for a string) and payload_utf8 (6).
    /// </summary>
    static class CastMessage
    {
        public static byte[] Encode(string source, string destination, string ns, string payload)
        {
            var message = new MemoryStream();
            message.Write(new byte[] { 0x08, 0x00 });
            WriteString(message, 2, source);
            WriteString(message, 3, destination);
            WriteString(message, 4, ns);
            message.Write(new byte[] { 0x28, 0x00 });
            WriteString(message, 6, payload);
            return message.ToArray();
        }

        static void WriteString(Stream message, int field, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            message.WriteByte((byte)(field << 3 | 2));
            for (uint length = (uint)bytes.Length; ; length >>= 7)
            {
                message.WriteByte((byte)(length > 0x7F ? length & 0x7F | 0x80 : length));
                if (length <= 0x7F)
                    break;
            }
            message.Write(bytes);
        }

        public static (string Source, string Namespace, string Payload) Decode(byte[] message)
        {
            string source = null, ns = null, payload = null;
            int i = 0;
            while (i < message.Length)
            {
                ulong key = ReadVarint(message, ref i);
                switch (key & 0x07)
                {
                    case 0:
                        ReadVarint(message, ref i);
                        break;
                    case 1:
                        i += 8;
                        break;
                    case 5:
                        i += 4;
                        break;
                    case 2:
                        int length = (int)ReadVarint(message, ref i);
                        string text = Encoding.UTF8.GetString(message, i, length);
                        i += length;
                        if (key >> 3 == 2)
                            source = text;
                        else if (key >> 3 == 4)
                            ns = text;
                        else if (key >> 3 == 6)
                            payload = text;
                        break;
                    default:
                        throw new InvalidDataException("Not a CastMessage");
                }
            }
            return (source, ns, payload);
        }

        static ulong ReadVarint(byte[] message, ref int i)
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

namespace GoogleCast.Channels
{
    public interface IChannel
    {
        string Namespace { get; }
    }

    public interface IApplicationChannel : IChannel
    {
        string ApplicationId { get; }
    }

    public interface IStatusChannel<TStatus> : IChannel
    {
        event EventHandler StatusChanged;

        TStatus Status { get; }
    }

    public interface IReceiverChannel : IStatusChannel<ReceiverStatus>
    {
        Task<ReceiverStatus> GetStatusAsync();
        Task<ReceiverStatus> EnsureConnectionAsync(string ns);
        Task<ReceiverStatus> StopAsync();
        Task<ReceiverStatus> SetIsMutedAsync(bool isMuted);
        Task<ReceiverStatus> SetVolumeAsync(float level);
    }

    public interface IMediaChannel : IStatusChannel<IEnumerable<MediaStatus>>, IApplicationChannel
    {
        Task<MediaStatus> GetStatusAsync();
        Task<MediaStatus> LoadAsync(MediaInformation media, bool autoPlay = true, params int[] activeTrackIds);
        Task<MediaStatus> QueueLoadAsync(string repeatMode, int startIndex, params QueueItem[] items);
        Task<MediaStatus> QueueUpdateAsync(int? currentItemId = null, int? jump = null, bool? shuffle = null, string repeatMode = null);
        Task<int[]> QueueGetItemIdsMessage();
        Task<QueueItem[]> QueueGetItemsMessage(int[] itemIds);
        Task<MediaStatus> PlayAsync();
        Task<MediaStatus> PauseAsync();
        Task<MediaStatus> StopAsync();
        Task<MediaStatus> SeekAsync(double seconds);
    }

    /// <summary>
    /// A namespace of the sender; a status message in it becomes Status and raises StatusChanged.
    /// </summary>
    abstract class Channel : IChannel
    {
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

        protected Channel(Sender sender, string ns)
        {
            Sender = sender;
            Namespace = ns;
        }

        protected Sender Sender { get; }

        public string Namespace { get; }

        public event EventHandler StatusChanged;

        internal abstract void Received(string type, JsonObject message);

        protected void OnStatusChanged() => StatusChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// "receiver-0": RECEIVER_STATUS (running applications, volume) for GET_STATUS, LAUNCH, STOP
    /// and SET_VOLUME.
    /// </summary>
    class ReceiverChannel : Channel, IReceiverChannel
    {
        public ReceiverChannel(Sender sender) : base(sender, "urn:x-cast:com.google.cast.receiver")
        {
        }

        public ReceiverStatus Status { get; private set; }

        internal override void Received(string type, JsonObject message)
        {
            if (type == "RECEIVER_STATUS")
            {
                Status = message["status"].Deserialize<ReceiverStatus>(Json);
                OnStatusChanged();
            }
        }

        async Task<ReceiverStatus> Request(JsonObject payload)
        {
            await Sender.RequestAsync(Namespace, Sender.ReceiverId, payload);
            return Status;
        }

        public Task<ReceiverStatus> GetStatusAsync() => Request(new JsonObject { ["type"] = "GET_STATUS" });

        /// <summary>
        /// Opens the virtual connection to the running application that speaks the namespace.
        /// </summary>
        public async Task<ReceiverStatus> EnsureConnectionAsync(string ns)
        {
            var status = Status ?? await GetStatusAsync();
            var application = status?.Applications?.FirstOrDefault(a => a.Namespaces?.Any(n => n.Name == ns) == true);
            if (application != null)
                await Sender.EnsureConnectionAsync(application.TransportId);
            return status;
        }

        public Task<ReceiverStatus> StopAsync() => Request(new JsonObject { ["type"] = "STOP", ["sessionId"] = Status?.Applications?.FirstOrDefault()?.SessionId });

        public Task<ReceiverStatus> SetIsMutedAsync(bool isMuted) => Request(new JsonObject { ["type"] = "SET_VOLUME", ["volume"] = new JsonObject { ["muted"] = isMuted } });

        public Task<ReceiverStatus> SetVolumeAsync(float level) => Request(new JsonObject { ["type"] = "SET_VOLUME", ["volume"] = new JsonObject { ["level"] = level } });
    }

    /// <summary>
    /// The media namespace of the running application that speaks it (the default media
    /// receiver is launched for it): MEDIA_STATUS for each command of the current media session.
    /// </summary>
    class MediaChannel : Channel, IMediaChannel
    {
        readonly ReceiverChannel _receiver;

        public MediaChannel(Sender sender, ReceiverChannel receiver) : base(sender, "urn:x-cast:com.google.cast.media")
        {
            _receiver = receiver;
        }

        public string ApplicationId => "CC1AD845";

        public IEnumerable<MediaStatus> Status { get; private set; }

        internal override void Received(string type, JsonObject message)
        {
            if (type == "MEDIA_STATUS")
            {
                Status = message["status"].Deserialize<MediaStatus[]>(Json);
                OnStatusChanged();
            }
        }

        async Task<JsonObject> Request(string type, JsonObject payload = null, bool session = true)
        {
            payload = payload ?? new JsonObject();
            payload["type"] = type;
            if (session)
                payload["mediaSessionId"] = Status?.FirstOrDefault()?.MediaSessionId;
            var application = _receiver.Status?.Applications?.FirstOrDefault(a => a.Namespaces?.Any(n => n.Name == Namespace) == true)
                ?? throw new InvalidOperationException("No application for " + Namespace + " is running");
            await Sender.EnsureConnectionAsync(application.TransportId);
            return await Sender.RequestAsync(Namespace, application.TransportId, payload);
        }

        async Task<MediaStatus> StatusRequest(string type, JsonObject payload = null, bool session = true)
        {
            await Request(type, payload, session);
            return Status?.FirstOrDefault();
        }

        public Task<MediaStatus> GetStatusAsync() => StatusRequest("GET_STATUS", session: false);

        public Task<MediaStatus> LoadAsync(MediaInformation media, bool autoPlay = true, params int[] activeTrackIds) => StatusRequest("LOAD", new JsonObject
        {
            ["media"] = JsonSerializer.SerializeToNode(media, Json),
            ["autoplay"] = autoPlay,
            ["activeTrackIds"] = activeTrackIds.Length > 0 ? JsonSerializer.SerializeToNode(activeTrackIds) : null,
        }, false);

        public Task<MediaStatus> QueueLoadAsync(string repeatMode, int startIndex, params QueueItem[] items) => StatusRequest("QUEUE_LOAD", new JsonObject
        {
            ["items"] = JsonSerializer.SerializeToNode(items, Json),
            ["startIndex"] = startIndex,
            ["repeatMode"] = repeatMode ?? "REPEAT_OFF",
        }, false);

        public Task<MediaStatus> QueueUpdateAsync(int? currentItemId = null, int? jump = null, bool? shuffle = null, string repeatMode = null) => StatusRequest("QUEUE_UPDATE", new JsonObject
        {
            ["currentItemId"] = currentItemId,
            ["jump"] = jump,
            ["shuffle"] = shuffle,
            ["repeatMode"] = repeatMode,
        });

        public async Task<int[]> QueueGetItemIdsMessage() => (await Request("QUEUE_GET_ITEM_IDS"))["itemIds"].Deserialize<int[]>();

        public async Task<QueueItem[]> QueueGetItemsMessage(int[] itemIds) => (await Request("QUEUE_GET_ITEMS", new JsonObject { ["itemIds"] = JsonSerializer.SerializeToNode(itemIds) }))["items"].Deserialize<QueueItem[]>(Json);

        public Task<MediaStatus> PlayAsync() => StatusRequest("PLAY");

        public Task<MediaStatus> PauseAsync() => StatusRequest("PAUSE");

        public Task<MediaStatus> StopAsync() => StatusRequest("STOP");

        public Task<MediaStatus> SeekAsync(double seconds) => StatusRequest("SEEK", new JsonObject { ["currentTime"] = seconds });
    }
}

namespace GoogleCast.Models.Receiver
{
    public class Application
    {
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string StatusText { get; set; }
        public string TransportId { get; set; }
        public string SessionId { get; set; }
        public IEnumerable<Namespace> Namespaces { get; set; }
    }

    public class Namespace
    {
        public string Name { get; set; }
    }

    public class Volume
    {
        public float? Level { get; set; }
        [JsonPropertyName("muted")]
        public bool? IsMuted { get; set; }
    }

    public class ReceiverStatus
    {
        public IEnumerable<Application> Applications { get; set; }
        public Volume Volume { get; set; }
    }
}

namespace GoogleCast.Models.Media
{
    public enum MetadataType
    {
        GENERIC = 0,
        MOVIE = 1,
        TV_SHOW = 2,
        MUSIC_TRACK = 3,
        PHOTO = 4
    }

    public class Image
    {
        public string Url { get; set; }
    }

    /// <summary>
    /// Metadata of a media item; the music fields are used for every type.
    /// </summary>
    public class MusicTrackMediaMetadata
    {
        public MetadataType MetadataType { get; set; }
        public string Title { get; set; }
        public string SongName { get; set; }
        public string AlbumName { get; set; }
        public string Artist { get; set; }
        public string AlbumArtist { get; set; }
        public string Composer { get; set; }
        public Image[] Images { get; set; }
    }

    public class MediaInformation
    {
        public string ContentId { get; set; }
        public string ContentType { get; set; }
        public double? Duration { get; set; }
        public MusicTrackMediaMetadata Metadata { get; set; }
    }

    public class QueueItem
    {
        public int? ItemId { get; set; }
        public MediaInformation Media { get; set; }
    }

    public class QueueData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string RepeatMode { get; set; }
        public bool? Shuffle { get; set; }
    }

    public class ExtendedMediaStatus
    {
        public string PlayerState { get; set; }
        public MediaInformation Media { get; set; }
    }

    public class MediaStatus
    {
        public long MediaSessionId { get; set; }
        public MediaInformation Media { get; set; }
        public QueueData QueueData { get; set; }
        [JsonPropertyName("items")]
        public QueueItem[] QueueItems { get; set; }
        public int? CurrentItemId { get; set; }
        public double CurrentTime { get; set; }
        public ExtendedMediaStatus ExtendedStatus { get; set; }
        public string IdleReason { get; set; }
        public double PlaybackRate { get; set; }
        public string PlayerState { get; set; }
        public string RepeatMode { get; set; }
        public int SupportedMediaCommands { get; set; }
        public GoogleCast.Models.Receiver.Volume Volume { get; set; }
    }
}
