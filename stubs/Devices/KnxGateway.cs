// Stand-in for a KNXnet/IP gateway (tunnelling and routing) with a KNX bus behind it, on 127.0.0.1: the group values of the bus are kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    /// <summary>
    /// `knx &lt;port&gt; [group=value ...]`: each value is a device on the bus, "1/1/1=1" a 6-bit
    /// value (0-63) and "1/1/3=0x0C33" data bytes. A GroupValueRead of a known address is answered
    /// by a GroupValueResponse to every tunnel and router; a GroupValueWrite is kept and passed on
    /// to the others, unless the address holds a value of another length (its device takes no
    /// other datapoint). Unknown addresses take any write and answer no read.
    /// </summary>
    public static class KnxGateway
    {
        const ushort ConnectRequest = 0x0205, ConnectResponse = 0x0206, ConnectionStateRequest = 0x0207, ConnectionStateResponse = 0x0208,
            DisconnectRequest = 0x0209, DisconnectResponse = 0x020A, TunnellingRequest = 0x0420, TunnellingAck = 0x0421, RoutingIndication = 0x0530;

        class Tunnel
        {
            public byte Channel, Send, Receive;
            public IPEndPoint Data;
        }

        public static async Task RunAsync(int port, string[] values, CancellationToken cancellationToken)
        {
            var bus = new Dictionary<string, (bool Short, byte[] Data)>();
            foreach (var value in values.Select(v => v.Split('=')))
            {
                bus[value[0]] = value[1].StartsWith("0x")
                    ? (false, Convert.FromHexString(value[1].Substring(2)))
                    : (true, new[] { byte.Parse(value[1], CultureInfo.InvariantCulture) });
            }
            var tunnels = new Dictionary<byte, Tunnel>();
            var routers = new HashSet<IPEndPoint>();
            byte nextChannel = 1;
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            var local = (IPEndPoint)udp.Client.LocalEndPoint;
            Console.WriteLine($"knx gateway on 127.0.0.1:{port}, {bus.Count} group values");

            void Send(IPEndPoint to, ushort service, params byte[][] parts)
            {
                var frame = new List<byte> { 0x06, 0x10, (byte)(service >> 8), (byte)service, 0, 0 };
                foreach (var part in parts)
                    frame.AddRange(part);
                frame[4] = (byte)(frame.Count >> 8);
                frame[5] = (byte)frame.Count;
                udp.Send(frame.ToArray(), frame.Count, to);
            }

            void ToTunnel(Tunnel tunnel, byte[] cemi) => Send(tunnel.Data, TunnellingRequest, new byte[] { 0x04, tunnel.Channel, tunnel.Send++, 0x00 }, cemi);

            // An L_Data.ind from device 1.1.1 to the whole bus but the one it came from.
            void Indicate(ushort group, int service, (bool Short, byte[] Data) value, object origin)
            {
                var cemi = new List<byte> { 0x29, 0x00, 0xBC, 0xE0, 0x11, 0x01, (byte)(group >> 8), (byte)group, (byte)(value.Short ? 1 : value.Data.Length + 1),
                    (byte)(service >> 2), (byte)((service & 0x03) << 6 | (value.Short ? value.Data[0] & 0x3F : 0)) };
                if (!value.Short)
                    cemi.AddRange(value.Data);
                foreach (var tunnel in tunnels.Values.Where(t => t != origin))
                    ToTunnel(tunnel, cemi.ToArray());
                foreach (var router in routers.Where(r => !r.Equals(origin)))
                    Send(router, RoutingIndication, cemi.ToArray());
            }

            void OnBus(byte[] p, int c, object origin)
            {
                int i = c + 2 + p[c + 1];
                if ((p[i + 1] & 0x80) == 0)
                    return;
                ushort group = (ushort)(p[i + 4] << 8 | p[i + 5]);
                string address = (group >> 11) + "/" + (group >> 8 & 0x07) + "/" + (group & 0xFF);
                int length = p[i + 6];
                int service = (p[i + 7] & 0x03) << 2 | p[i + 8] >> 6;
                if (service == 0 && bus.TryGetValue(address, out var known))
                {
                    Console.WriteLine($"read {address}: {Format(known)}");
                    Indicate(group, 1, known, null);
                }
                else if (service == 2)
                {
                    var value = length <= 1 ? (true, new[] { (byte)(p[i + 8] & 0x3F) }) : (false, p.Skip(i + 9).Take(length - 1).ToArray());
                    if (bus.TryGetValue(address, out known) && (known.Short != value.Item1 || known.Data.Length != value.Item2.Length))
                    {
                        Console.WriteLine($"write {address}: {Format(value)} ignored, the device takes {Format(known)}");
                        return;
                    }
                    bus[address] = value;
                    Console.WriteLine($"write {address}: {Format(value)}");
                    Indicate(group, 2, value, origin);
                }
            }

            while (!cancellationToken.IsCancellationRequested)
            {
                UdpReceiveResult received;
                try
                {
                    received = await udp.ReceiveAsync(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (SocketException)
                {
                    continue;
                }
                byte[] p = received.Buffer;
                if (p.Length < 8 || p[0] != 0x06 || p[1] != 0x10)
                    continue;
                try
                {
                    switch ((ushort)(p[2] << 8 | p[3]))
                    {
                        case ConnectRequest:
                            var control = Endpoint(p, 6, received.RemoteEndPoint);
                            if (p[23] != 0x04)
                            {
                                // Only tunnel connections (E_CONNECTION_TYPE).
                                Send(control, ConnectResponse, new byte[] { 0x00, 0x22 });
                                break;
                            }
                            var tunnel = new Tunnel { Channel = nextChannel++, Data = Endpoint(p, 14, received.RemoteEndPoint) };
                            tunnels[tunnel.Channel] = tunnel;
                            Console.WriteLine($"tunnel {tunnel.Channel} to {tunnel.Data}");
                            Send(control, ConnectResponse, new byte[] { tunnel.Channel, 0x00 }, Hpai(local), new byte[] { 0x04, 0x04, 0x11, 0xFF });
                            break;
                        case ConnectionStateRequest:
                            // E_CONNECTION_ID for a channel that is not open.
                            Send(Endpoint(p, 8, received.RemoteEndPoint), ConnectionStateResponse, new byte[] { p[6], (byte)(tunnels.ContainsKey(p[6]) ? 0x00 : 0x21) });
                            break;
                        case DisconnectRequest:
                            tunnels.Remove(p[6]);
                            Console.WriteLine($"tunnel {p[6]} closed");
                            Send(Endpoint(p, 8, received.RemoteEndPoint), DisconnectResponse, new byte[] { p[6], 0x00 });
                            break;
                        case TunnellingRequest:
                            if (!tunnels.TryGetValue(p[7], out tunnel))
                                break;
                            Send(tunnel.Data, TunnellingAck, new byte[] { 0x04, tunnel.Channel, p[8], 0x00 });
                            // A repeat of the last request is acknowledged again, not carried out again.
                            if (p[8] != tunnel.Receive)
                                break;
                            tunnel.Receive++;
                            int c = 6 + p[6];
                            // The request is confirmed to its sender (L_Data.con), then goes on the bus.
                            var confirmation = p.Skip(c).ToArray();
                            confirmation[0] = 0x2E;
                            ToTunnel(tunnel, confirmation);
                            OnBus(p, c, tunnel);
                            break;
                        case RoutingIndication:
                            routers.Add(received.RemoteEndPoint);
                            OnBus(p, 6, received.RemoteEndPoint);
                            break;
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    Console.WriteLine("dropped a short frame");
                }
            }
        }

        static string Format((bool Short, byte[] Data) value) => (value.Short ? "6-bit " : "bytes ") + BitConverter.ToString(value.Data);

        /// <summary>
        /// The endpoint of an HPAI; 0.0.0.0:0 (behind NAT) means where the frame came from.
        /// </summary>
        static IPEndPoint Endpoint(byte[] p, int offset, IPEndPoint sender)
        {
            var address = new IPAddress(p.Skip(offset + 2).Take(4).ToArray());
            int port = p[offset + 6] << 8 | p[offset + 7];
            return address.Equals(IPAddress.Any) || port == 0 ? sender : new IPEndPoint(address, port);
        }

        static byte[] Hpai(IPEndPoint endPoint)
        {
            var a = endPoint.Address.GetAddressBytes();
            return new byte[] { 0x08, 0x01, a[0], a[1], a[2], a[3], (byte)(endPoint.Port >> 8), (byte)endPoint.Port };
        }
    }
}
