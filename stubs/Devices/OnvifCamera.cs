// Stand-in for an ONVIF camera's WS-Discovery: answers a Probe on UDP 127.0.0.1:<port> with one ProbeMatch (its
// endpoint reference, its device service address on that port and its name scope).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    static class OnvifCamera
    {
        const string Urn = "urn:uuid:5f5a69c2-e0ae-504f-829b-00112233aabb";

        public static async Task RunAsync(int port, string name, CancellationToken cancellationToken)
        {
            using var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Console.WriteLine($"onvif camera \"{name}\" answers probes on udp 127.0.0.1:{port}");
            while (!cancellationToken.IsCancellationRequested)
            {
                UdpReceiveResult probe;
                try { probe = await socket.ReceiveAsync(cancellationToken); }
                catch (OperationCanceledException) { break; }
                string text = Encoding.UTF8.GetString(probe.Buffer);
                if (!text.Contains("Probe"))
                    continue;
                string relatesTo = Regex.Match(text, "<\\w*:?MessageID>([^<]*)<").Groups[1].Value;
                string match =
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" xmlns:d=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\">" +
                    "<s:Header><a:MessageID>uuid:" + Guid.NewGuid() + "</a:MessageID><a:RelatesTo>" + relatesTo + "</a:RelatesTo>" +
                    "<a:Action>http://schemas.xmlsoap.org/ws/2005/04/discovery/ProbeMatches</a:Action></s:Header>" +
                    "<s:Body><d:ProbeMatches><d:ProbeMatch><a:EndpointReference><a:Address>" + Urn + "</a:Address></a:EndpointReference>" +
                    "<d:Types>dn:NetworkVideoTransmitter</d:Types>" +
                    "<d:Scopes>onvif://www.onvif.org/name/" + Uri.EscapeDataString(name) + " onvif://www.onvif.org/hardware/Stand-in</d:Scopes>" +
                    $"<d:XAddrs>http://127.0.0.1:{port}/onvif/device_service</d:XAddrs><d:MetadataVersion>1</d:MetadataVersion>" +
                    "</d:ProbeMatch></d:ProbeMatches></s:Body></s:Envelope>";
                byte[] bytes = Encoding.UTF8.GetBytes(match);
                await socket.SendAsync(bytes, bytes.Length, probe.RemoteEndPoint);
                Console.WriteLine("probe from " + probe.RemoteEndPoint + " -> ProbeMatch " + Urn);
            }
        }
    }
}
