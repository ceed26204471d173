// Stand-in for KNXLib: a small KNXnet/IP client (tunnelling to a gateway, routing by multicast) for the members AlveMex calls, plus datapoint conversion.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using KNXLib.DPT;

namespace KNXLib
{
    public delegate void KnxEvent(string address, byte[] state);

    public delegate void KnxStatus(string address, byte[] state);

    public delegate void KnxDisconnected();

    /// <summary>
    /// A link to a KNX installation over KNXnet/IP (UDP). Telegrams are cEMI L_Data frames to
    /// group addresses "a/b/c": GroupValueRead for RequestStatus, GroupValueWrite for Action.
    /// An incoming GroupValueResponse raises KnxStatusDelegate, a GroupValueWrite
    /// KnxEventDelegate, each with the data bytes (a value of 6 bits or less as one byte).
    /// Datagrams are read on a receive task of its own; the tasks this class returns never
    /// resume their callers on it, so a caller may block on a status while it runs.
    /// </summary>
    public abstract class KnxConnection : IDisposable
    {
        protected const ushort ConnectRequest = 0x0205, ConnectResponse = 0x0206, ConnectionStateRequest = 0x0207, ConnectionStateResponse = 0x0208,
            DisconnectRequest = 0x0209, DisconnectResponse = 0x020A, TunnellingRequest = 0x0420, TunnellingAck = 0x0421, RoutingIndication = 0x0530;
        const byte LDataReq = 0x11, LDataInd = 0x29;
        const int GroupValueRead = 0, GroupValueResponse = 1, GroupValueWrite = 2;

        public event KnxEvent KnxEventDelegate;
        public event KnxStatus KnxStatusDelegate;
        public event KnxDisconnected KnxDisconnectedDelegate;

        protected UdpClient Udp;
        protected IPEndPoint Remote;
        protected readonly CancellationTokenSource Stopping = new CancellationTokenSource();

        protected KnxConnection(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; }

        public int Port { get; }

        public async Task Connect()
        {
            var address = IPAddress.TryParse(Host, out var ip) ? ip : (await Dns.GetHostAddressesAsync(Host)).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            Remote = new IPEndPoint(address, Port);
            Udp = Open();
            _ = Task.Run(ReceiveLoop);
            await Handshake();
        }

        public abstract Task Disconnect();

        /// <summary>
        /// A length of 1 or less sends the value in the 6 data bits of the APCI (data[0]); a
        /// greater length sends the data bytes after it.
        /// </summary>
        public Task Action(string address, byte[] data, int dataLength)
        {
            return Send(Telegram(address, GroupValueWrite, dataLength <= 1 ? (byte)(data.Length > 0 ? data[0] & 0x3F : 0) : (byte)0, dataLength <= 1 ? new byte[0] : data));
        }

        public Task RequestStatus(string address)
        {
            return Send(Telegram(address, GroupValueRead, 0, new byte[0]));
        }

        public void ToDataPoint(string type, string value, out byte[] data, out int dataLength)
        {
            data = DataPointTranslator.ToDataPoint(type, value, out dataLength);
        }

        public object FromDataPoint(string type, byte[] data)
        {
            return DataPointTranslator.FromDataPoint(type, data);
        }

        public void Dispose()
        {
            Stopping.Cancel();
            Udp?.Dispose();
        }

        protected abstract UdpClient Open();

        protected abstract Task Handshake();

        protected abstract Task Send(byte[] cemi);

        protected abstract void Received(ushort service, byte[] packet);

        protected void OnDisconnected()
        {
            Dispose();
            KnxDisconnectedDelegate?.Invoke();
        }

        async Task ReceiveLoop()
        {
            while (!Stopping.IsCancellationRequested)
            {
                UdpReceiveResult result;
                try
                {
                    result = await Udp.ReceiveAsync(Stopping.Token);
                }
                catch (SocketException ex)
                {
                    // An ICMP error from an earlier send (nothing listens there).
                    Unreachable(ex);
                    continue;
                }
                catch (Exception) when (Stopping.IsCancellationRequested)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                byte[] packet = result.Buffer;
                if (packet.Length < 6 || packet[0] != 0x06 || packet[1] != 0x10)
                    continue;
                try
                {
                    Received((ushort)(packet[2] << 8 | packet[3]), packet);
                }
                catch (IndexOutOfRangeException)
                {
                    // A truncated frame is dropped.
                }
            }
        }

        protected virtual void Unreachable(SocketException ex)
        {
        }

        protected static byte[] Frame(ushort service, params byte[][] parts)
        {
            int length = 6 + parts.Sum(p => p.Length);
            var frame = new List<byte> { 0x06, 0x10, (byte)(service >> 8), (byte)service, (byte)(length >> 8), (byte)length };
            foreach (var part in parts)
                frame.AddRange(part);
            return frame.ToArray();
        }

        protected static byte[] Hpai(IPEndPoint endPoint)
        {
            var address = endPoint.Address.MapToIPv4().GetAddressBytes();
            return new byte[] { 0x08, 0x01, address[0], address[1], address[2], address[3], (byte)(endPoint.Port >> 8), (byte)endPoint.Port };
        }

        /// <summary>
        /// A cEMI L_Data.req to a group address: standard frame, low priority, hop count 6,
        /// source 0.0.0 (the gateway fills in its own), TPCI unnumbered data.
        /// </summary>
        static byte[] Telegram(string address, int service, byte shortData, byte[] data)
        {
            ushort group = ParseGroupAddress(address);
            var frame = new List<byte> { LDataReq, 0x00, 0xBC, 0xE0, 0x00, 0x00, (byte)(group >> 8), (byte)group, (byte)(data.Length + 1),
                (byte)(service >> 2), (byte)((service & 0x03) << 6 | shortData) };
            frame.AddRange(data);
            return frame.ToArray();
        }

        /// <summary>
        /// Reads an L_Data.ind to a group address and raises the event of its service.
        /// </summary>
        protected void ReceivedTelegram(byte[] packet, int offset)
        {
            if (packet[offset] != LDataInd)
                return;
            int i = offset + 2 + packet[offset + 1];
            if ((packet[i + 1] & 0x80) == 0)
                return;
            string address = FormatGroupAddress((ushort)(packet[i + 4] << 8 | packet[i + 5]));
            int length = packet[i + 6];
            int service = (packet[i + 7] & 0x03) << 2 | packet[i + 8] >> 6;
            byte[] data = length <= 1 ? new[] { (byte)(packet[i + 8] & 0x3F) } : packet.Skip(i + 9).Take(length - 1).ToArray();
            if (service == GroupValueResponse)
                KnxStatusDelegate?.Invoke(address, data);
            else if (service == GroupValueWrite)
                KnxEventDelegate?.Invoke(address, data);
        }

        /// <summary>
        /// "a/b/c" (5/3/8 bits), "a/b" (5/11 bits) or a plain number.
        /// </summary>
        static ushort ParseGroupAddress(string address)
        {
            int[] parts = address.Split('/').Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            switch (parts.Length)
            {
                case 3:
                    return (ushort)(parts[0] << 11 | parts[1] << 8 | parts[2]);
                case 2:
                    return (ushort)(parts[0] << 11 | parts[1]);
                default:
                    return (ushort)parts[0];
            }
        }

        static string FormatGroupAddress(ushort group)
        {
            return (group >> 11) + "/" + (group >> 8 & 0x07) + "/" + (group & 0xFF);
        }

        protected static TaskCompletionSource<T> NewCompletion<T>()
        {
            // Completed on the receive task; the awaiting caller goes on elsewhere.
            return new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
    }

    /// <summary>
    /// Routing: each telegram goes out as a ROUTING_INDICATION to the multicast group (or to the
    /// router's own address when it is not a group address), and indications from it come in.
    /// </summary>
    public class KnxConnectionRouting : KnxConnection
    {
        public KnxConnectionRouting(string host, int port) : base(host, port)
        {
        }

        protected override UdpClient Open()
        {
            if (!IsMulticast(Remote.Address))
                return new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            var udp = new UdpClient { ExclusiveAddressUse = false, MulticastLoopback = false };
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, Port));
            udp.JoinMulticastGroup(Remote.Address);
            return udp;
        }

        static bool IsMulticast(IPAddress address) => (address.GetAddressBytes()[0] & 0xF0) == 0xE0;

        protected override Task Handshake() => Task.CompletedTask;

        protected override async Task Send(byte[] cemi)
        {
            // A routed telegram is an indication on the bus.
            cemi[0] = 0x29;
            byte[] frame = Frame(RoutingIndication, cemi);
            await Udp.SendAsync(frame, frame.Length, Remote);
        }

        protected override void Received(ushort service, byte[] packet)
        {
            if (service == RoutingIndication)
                ReceivedTelegram(packet, 6);
        }

        public override Task Disconnect()
        {
            OnDisconnected();
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Tunnelling: CONNECT_REQUEST to the gateway for a link-layer tunnel, each telegram a
    /// TUNNELLING_REQUEST that the gateway acknowledges (sent twice at most, as the standard
    /// says, before the tunnel counts as lost), every incoming TUNNELLING_REQUEST acknowledged,
    /// a CONNECTIONSTATE_REQUEST each minute, and DISCONNECT_REQUEST to end.
    /// </summary>
    public class KnxConnectionTunneling : KnxConnection
    {
        static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(5), AckTimeout = TimeSpan.FromSeconds(1), StateTimeout = TimeSpan.FromSeconds(10);

        readonly SemaphoreSlim _sending = new SemaphoreSlim(1, 1);
        TaskCompletionSource<byte> _connected, _state, _disconnected;
        TaskCompletionSource<byte> _ack;
        byte _channel, _sendSequence, _receiveSequence;
        bool _open;

        public KnxConnectionTunneling(string host, int port) : base(host, port)
        {
        }

        protected override UdpClient Open()
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            // Connected, the socket knows the local address the gateway reaches it at.
            udp.Connect(Remote);
            return udp;
        }

        byte[] LocalHpai => Hpai((IPEndPoint)Udp.Client.LocalEndPoint);

        protected override async Task Handshake()
        {
            _connected = NewCompletion<byte>();
            // The control and data endpoints, and a tunnel connection on the link layer.
            await SendFrame(Frame(ConnectRequest, LocalHpai, LocalHpai, new byte[] { 0x04, 0x04, 0x02, 0x00 }));
            byte status;
            try
            {
                status = await _connected.Task.WaitAsync(ConnectTimeout);
            }
            catch (TimeoutException)
            {
                throw new TimeoutException($"The KNXnet/IP gateway at {Remote} did not answer");
            }
            if (status != 0)
                throw new InvalidOperationException($"The KNXnet/IP gateway at {Remote} refused the tunnel (status 0x{status:X2})");
            _open = true;
            _ = Heartbeat();
        }

        protected override void Unreachable(SocketException ex)
        {
            _connected?.TrySetException(new System.IO.IOException($"The KNXnet/IP gateway at {Remote} is not reachable: {ex.Message}", ex));
        }

        async Task SendFrame(byte[] frame)
        {
            await Udp.SendAsync(frame, frame.Length);
        }

        async Task Heartbeat()
        {
            while (!Stopping.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(60), Stopping.Token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                bool alive = false;
                for (int attempt = 0; attempt < 3 && !alive && !Stopping.IsCancellationRequested; attempt++)
                {
                    _state = NewCompletion<byte>();
                    await SendFrame(Frame(ConnectionStateRequest, new byte[] { _channel, 0x00 }, LocalHpai));
                    try
                    {
                        alive = await _state.Task.WaitAsync(StateTimeout) == 0;
                    }
                    catch (TimeoutException)
                    {
                    }
                }
                if (!alive && !Stopping.IsCancellationRequested)
                {
                    _open = false;
                    OnDisconnected();
                }
            }
        }

        protected override async Task Send(byte[] cemi)
        {
            if (!_open)
                throw new InvalidOperationException("The KNXnet/IP tunnel is not open");
            await _sending.WaitAsync();
            try
            {
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    _ack = NewCompletion<byte>();
                    await SendFrame(Frame(TunnellingRequest, new byte[] { 0x04, _channel, _sendSequence, 0x00 }, cemi));
                    try
                    {
                        byte status = await _ack.Task.WaitAsync(AckTimeout);
                        _sendSequence++;
                        if (status != 0)
                            throw new InvalidOperationException($"The KNXnet/IP gateway refused the telegram (status 0x{status:X2})");
                        return;
                    }
                    catch (TimeoutException)
                    {
                    }
                }
                _open = false;
                OnDisconnected();
                throw new TimeoutException("The KNXnet/IP gateway did not acknowledge the telegram");
            }
            finally
            {
                _sending.Release();
            }
        }

        protected override void Received(ushort service, byte[] packet)
        {
            switch (service)
            {
                case ConnectResponse:
                    _channel = packet[6];
                    _connected?.TrySetResult(packet[7]);
                    break;
                case ConnectionStateResponse:
                    if (packet[6] == _channel)
                        _state?.TrySetResult(packet[7]);
                    break;
                case DisconnectResponse:
                    _disconnected?.TrySetResult(packet[7]);
                    break;
                case DisconnectRequest:
                    if (packet[6] != _channel)
                        break;
                    _ = SendFrame(Frame(DisconnectResponse, new byte[] { _channel, 0x00 }));
                    _open = false;
                    OnDisconnected();
                    break;
                case TunnellingAck:
                    if (packet[7] == _channel && packet[8] == _sendSequence)
                        _ack?.TrySetResult(packet[9]);
                    break;
                case TunnellingRequest:
                    if (packet[7] != _channel)
                        break;
                    byte sequence = packet[8];
                    // Each request is acknowledged; a repeat of the last one is not read again.
                    _ = SendFrame(Frame(TunnellingAck, new byte[] { 0x04, _channel, sequence, 0x00 }));
                    if (sequence != _receiveSequence)
                        break;
                    _receiveSequence++;
                    ReceivedTelegram(packet, 6 + packet[6]);
                    break;
            }
        }

        public override async Task Disconnect()
        {
            if (_open)
            {
                _open = false;
                _disconnected = NewCompletion<byte>();
                await SendFrame(Frame(DisconnectRequest, new byte[] { _channel, 0x00 }, LocalHpai));
                try
                {
                    await _disconnected.Task.WaitAsync(AckTimeout);
                }
                catch (TimeoutException)
                {
                }
            }
            OnDisconnected();
        }
    }
}

namespace KNXLib.DPT
{
    /// <summary>
    /// Converts values of the common datapoint types: 1.001 switch (0/1), 5.001 scaling (0-100 %),
    /// 5.010 counter (0-255) and 9.001 temperature (2-byte float).
    /// </summary>
    public static class DataPointTranslator
    {
        static readonly Dictionary<string, string> Datapoints = new Dictionary<string, string>
        {
            { "1.001", "Switch" },
            { "5.001", "Scaling (%)" },
            { "5.010", "Counter (0-255)" },
            { "9.001", "Temperature (°C)" },
        };

        public static IDictionary<string, string> GetDatapoints()
        {
            return Datapoints;
        }

        /// <summary>
        /// dataLength is 0 for a value of 6 bits or less (it travels in the APCI) and the number
        /// of data bytes otherwise; a telegram is one byte longer.
        /// </summary>
        public static byte[] ToDataPoint(string type, string value, out int dataLength)
        {
            switch (type)
            {
                case "1.001":
                    dataLength = 0;
                    bool on = value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "on", StringComparison.OrdinalIgnoreCase);
                    return new[] { (byte)(on ? 1 : 0) };
                case "5.001":
                    dataLength = 1;
                    return new[] { (byte)Math.Round(Math.Max(0, Math.Min(100, double.Parse(value, CultureInfo.InvariantCulture))) * 255 / 100) };
                case "5.010":
                    dataLength = 1;
                    return new[] { byte.Parse(value, CultureInfo.InvariantCulture) };
                case "9.001":
                    dataLength = 2;
                    return EncodeFloat16(double.Parse(value, CultureInfo.InvariantCulture));
                default:
                    throw new NotSupportedException("Datapoint type " + type + " is not supported");
            }
        }

        public static object FromDataPoint(string type, byte[] data)
        {
            switch (type)
            {
                case "1.001":
                    return (data[data.Length - 1] & 1) == 1 ? 1 : 0;
                case "5.001":
                    return Math.Round(data[data.Length - 1] * 100 / 255d);
                case "5.010":
                    return (int)data[data.Length - 1];
                case "9.001":
                    return DecodeFloat16(data[data.Length - 2], data[data.Length - 1]);
                default:
                    throw new NotSupportedException("Datapoint type " + type + " is not supported");
            }
        }

        // KNX 2-byte float: sign, 4-bit exponent, 11-bit mantissa, value = 0.01 * m * 2^e.
        static byte[] EncodeFloat16(double value)
        {
            int mantissa = (int)Math.Round(value * 100);
            int exponent = 0;
            while (mantissa < -2048 || mantissa > 2047)
            {
                mantissa >>= 1;
                exponent++;
            }
            int bits = (mantissa < 0 ? 0x8000 : 0) | (exponent << 11) | (mantissa & 0x07FF);
            return new[] { (byte)(bits >> 8), (byte)bits };
        }

        static double DecodeFloat16(byte high, byte low)
        {
            int bits = (high << 8) | low;
            int mantissa = bits & 0x07FF;
            if ((bits & 0x8000) != 0)
                mantissa -= 2048;
            int exponent = (bits >> 11) & 0x0F;
            return Math.Round(0.01 * mantissa * (1 << exponent), 2);
        }
    }
}
