/*
 * Sends a Wake-on-LAN packet over UDP. Send parses a colon-separated hex MAC string into bytes and
 * passes them to SendMagicPacket, which builds the packet and sends it once to the given address
 * and port, or to the configured ones.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace AlveMex.Net.Udp
{

internal static class WakeOnLan
{
    internal static readonly IPAddress BroadcastAddress = new IPAddress(4294967295L);

    internal const int Port = 7;

    public static async Task Send(string macAddress, string address, int? port)
    {
        // Each colon-separated pair is parsed as base 16, so "01:0A:FF" gives the bytes 1, 10 and
        // 255.
        await SendMagicPacket(macAddress.Split(':').Select(s => Convert.ToByte(s, 16)).ToArray(), address, port);
    }

    public static async Task SendMagicPacket(byte[] magicPacket, string address, int? port)
    {
        // A null address or port falls back to the app settings.
        var ipAddress = IPAddress.Parse(address ?? AlveMex.Settings.AppSettings.WakeOnLanAddress);
        var targetPort = port.HasValue ? port.Value : AlveMex.Settings.AppSettings.WakeOnLanPort;

        using (var client = new UdpClient())
        {
            client.EnableBroadcast = true;

            // Length is 6 + 16 × 6 = 102: six 255 bytes, then the 6-byte address repeated 16
            // times.
            var packet = new byte[102];

            for (int i = 0; i < 6; i++)
            {
                packet[i] = 255;
            }

            int offset = 6;

            for (int i = 0; i < 16; i++)
            {
                magicPacket.CopyTo(packet, offset);
                offset += 6;
            }

            await client.SendAsync(packet, 102, new IPEndPoint(ipAddress, targetPort));
        }
    }
}
}
