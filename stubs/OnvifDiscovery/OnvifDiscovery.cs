// Stand-in for the OnvifDiscovery package (its DiscoveryDevice model is AlveMex/src/Onvif/Models): a WS-Discovery probe over UDP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Onvif.Models;

// AlveMex calls the probe and reads the model, both internal as in the product's model file.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AlveMex")]

namespace Onvif
{
    /// <summary>
    /// Sends a WS-Discovery Probe for ONVIF network video transmitters to the app's preferences SsdpAddress
    /// (239.255.255.250) and OnvifPort (3702) and collects the ProbeMatches that arrive within timeout seconds.
    /// </summary>
    internal static class OnvifDiscovery
    {
        static readonly XNamespace WsDiscovery = "http://schemas.xmlsoap.org/ws/2005/04/discovery";
        static readonly XNamespace Addressing = "http://schemas.xmlsoap.org/ws/2004/08/addressing";

        // The preferences of the app (AppSettings) that point the probe at this machine.
        const string AddressKey = "SsdpAddress";
        const string PortKey = "OnvifPort";

        public static async Task<IEnumerable<DiscoveryDevice>> Discover(int timeout, CancellationToken cancellationToken)
        {
            var devices = new Dictionary<string, DiscoveryDevice>();
            string messageId = "uuid:" + Guid.NewGuid();
            string probe =
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<e:Envelope xmlns:e=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:w=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" " +
                "xmlns:d=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\" xmlns:dn=\"http://www.onvif.org/ver10/network/wsdl\">" +
                "<e:Header><w:MessageID>" + messageId + "</w:MessageID><w:To e:mustUnderstand=\"true\">urn:schemas-xmlsoap-org:ws:2005:04:discovery</w:To>" +
                "<w:Action e:mustUnderstand=\"true\">http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</w:Action></e:Header>" +
                "<e:Body><d:Probe><d:Types>dn:NetworkVideoTransmitter</d:Types></d:Probe></e:Body></e:Envelope>";

            using (var client = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(probe);
                await client.SendAsync(bytes, bytes.Length, new IPEndPoint(IPAddress.Parse(Xamarin.Essentials.Preferences.Get(AddressKey, "239.255.255.250")), Xamarin.Essentials.Preferences.Get(PortKey, 3702)));
                timeoutSource.CancelAfter(TimeSpan.FromSeconds(timeout));
                try
                {
                    while (true)
                    {
                        UdpReceiveResult result = await client.ReceiveAsync(timeoutSource.Token);
                        foreach (DiscoveryDevice device in ReadProbeMatches(Encoding.UTF8.GetString(result.Buffer), result.RemoteEndPoint))
                        {
                            devices[device.Urn ?? device.Address] = device;
                        }
                    }
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    // the timeout ends the collection
                }
            }
            return devices.Values.ToList();
        }

        static IEnumerable<DiscoveryDevice> ReadProbeMatches(string xml, IPEndPoint sender)
        {
            XDocument document;
            try
            {
                document = XDocument.Parse(xml);
            }
            catch
            {
                yield break;
            }
            foreach (XElement match in document.Descendants(WsDiscovery + "ProbeMatch"))
            {
                string[] scopes = Split(match.Element(WsDiscovery + "Scopes")?.Value);
                string[] xAddresses = Split(match.Element(WsDiscovery + "XAddrs")?.Value);
                yield return new DiscoveryDevice
                {
                    Types = Split(match.Element(WsDiscovery + "Types")?.Value),
                    XAdresses = xAddresses,
                    // The camera's address is the host of its service address; the sender when it gives none.
                    Address = xAddresses.Select(x => Uri.TryCreate(x, UriKind.Absolute, out Uri uri) ? uri.Host : null).FirstOrDefault(x => x != null) ?? sender.Address.ToString(),
                    Urn = match.Element(Addressing + "EndpointReference")?.Element(Addressing + "Address")?.Value,
                    Name = Scope(scopes, "name"),
                    Model = Scope(scopes, "hardware"),
                };
            }
        }

        static string[] Split(string value) => (value ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// The value of an "onvif://www.onvif.org/name/Front%20Door" style scope, unescaped.
        /// </summary>
        static string Scope(string[] scopes, string key)
        {
            string prefix = "onvif://www.onvif.org/" + key + "/";
            string scope = scopes.FirstOrDefault(s => s.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            return scope != null ? Uri.UnescapeDataString(scope.Substring(prefix.Length)) : null;
        }
    }
}
