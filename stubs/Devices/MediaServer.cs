// Stand-in for a UPnP/DLNA media server: device description, ContentDirectory Browse of a music folder with two tracks, event subscriptions and the tracks themselves on 127.0.0.1; answers SSDP M-SEARCH on 127.0.0.1:<ssdp port>.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlveMex.Devices
{
    static class MediaServer
    {
        public const string Udn = "uuid:4d696e69-444c-164e-9d41-b827eb000001";
        const string DeviceType = "urn:schemas-upnp-org:device:MediaServer:1";
        const string ServiceType = "urn:schemas-upnp-org:service:ContentDirectory:1";
        static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Didl = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
        static readonly XNamespace Dc = "http://purl.org/dc/elements/1.1/";
        static readonly XNamespace UpnpNs = "urn:schemas-upnp-org:metadata-1-0/upnp/";
        // object id -> (parent id, title, container); the root "0" holds the folder "1" with two tracks.
        static readonly (string Id, string Parent, string Title, bool Container)[] objects =
        {
            ("1", "0", "Music", true),
            ("11", "1", "First Track", false),
            ("12", "1", "Second Track", false),
        };

        static int port;

        public static async Task RunAsync(int listenPort, int ssdpPort, CancellationToken cancellationToken)
        {
            port = listenPort;
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"media server on 127.0.0.1:{port} ({Udn}), ssdp on 127.0.0.1:{ssdpPort}");
            _ = AnswerSearches(ssdpPort, cancellationToken);
            using (cancellationToken.Register(() => listener.Stop()))
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch when (cancellationToken.IsCancellationRequested) { break; }
                    _ = Task.Run(() => Handle(context));
                }
            }
        }

        /// <summary>Answers each M-SEARCH for all devices, root devices, media servers or this UDN with the description's address.</summary>
        static async Task AnswerSearches(int ssdpPort, CancellationToken cancellationToken)
        {
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, ssdpPort));
            while (!cancellationToken.IsCancellationRequested)
            {
                var request = await udp.ReceiveAsync(cancellationToken);
                string[] lines = Encoding.UTF8.GetString(request.Buffer).Split("\r\n");
                string st = lines.Where(l => l.StartsWith("ST:", StringComparison.OrdinalIgnoreCase)).Select(l => l.Substring(3).Trim()).FirstOrDefault();
                if (!lines[0].StartsWith("M-SEARCH") || !new[] { "ssdp:all", "upnp:rootdevice", DeviceType, Udn }.Contains(st))
                    continue;
                string reply = $"HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\nLOCATION: http://127.0.0.1:{port}/description.xml\r\nST: {st}\r\nUSN: {(st == Udn ? Udn : Udn + "::" + st)}\r\n\r\n";
                await udp.SendAsync(Encoding.UTF8.GetBytes(reply), request.RemoteEndPoint, cancellationToken);
                Console.WriteLine($"ssdp {st} -> {request.RemoteEndPoint}");
            }
        }

        static async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string path = request.Url.AbsolutePath;
            try
            {
                if (request.HttpMethod == "GET" && path == "/description.xml")
                    await Send(response, 200, Description(), "text/xml; charset=\"utf-8\"");
                else if (request.HttpMethod == "GET" && path.StartsWith("/media/"))
                    await Send(response, 200, "ID3 " + path, "audio/mpeg");
                else if (request.HttpMethod == "POST" && path == "/ContentDirectory/Control")
                    await Browse(response, await new StreamReader(request.InputStream, Encoding.UTF8).ReadToEndAsync());
                else if (request.HttpMethod == "SUBSCRIBE" || request.HttpMethod == "UNSUBSCRIBE")
                {
                    // No state to send: the subscription is only acknowledged.
                    response.Headers["SID"] = request.Headers["SID"] ?? "uuid:" + Guid.NewGuid();
                    response.Headers["TIMEOUT"] = "Second-180";
                    response.Close();
                }
                else
                {
                    response.StatusCode = 404;
                    response.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message);
                try { response.StatusCode = 500; response.Close(); } catch { }
            }
        }

        static string Description()
        {
            XNamespace d = "urn:schemas-upnp-org:device-1-0";
            var root = new XElement(d + "root",
                new XElement(d + "specVersion", new XElement(d + "major", 1), new XElement(d + "minor", 0)),
                new XElement(d + "device",
                    new XElement(d + "deviceType", DeviceType),
                    new XElement(d + "friendlyName", "Stand-in Media Server"),
                    new XElement(d + "manufacturer", "AlveMex stand-ins"),
                    new XElement(d + "UDN", Udn),
                    new XElement(d + "serviceList", new XElement(d + "service",
                        new XElement(d + "serviceType", ServiceType),
                        new XElement(d + "serviceId", "urn:upnp-org:serviceId:ContentDirectory"),
                        new XElement(d + "controlURL", "/ContentDirectory/Control"),
                        new XElement(d + "eventSubURL", "/ContentDirectory/Event"),
                        new XElement(d + "SCPDURL", "/ContentDirectory.xml")))));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Browse: the object itself (BrowseMetadata) or its children (BrowseDirectChildren), as DIDL-Lite.</summary>
        static Task Browse(HttpListenerResponse response, string body)
        {
            XElement arguments = XDocument.Parse(body).Descendants(SoapNs + "Body").Elements().First();
            string id = (string)arguments.Element("ObjectID");
            string flag = (string)arguments.Element("BrowseFlag");
            Console.WriteLine($"soap Browse ObjectID={id} BrowseFlag={flag}");
            var found = flag == "BrowseMetadata" ? objects.Where(o => o.Id == id) : objects.Where(o => o.Parent == id);
            var didl = new XElement(Didl + "DIDL-Lite",
                new XAttribute(XNamespace.Xmlns + "dc", Dc.NamespaceName), new XAttribute(XNamespace.Xmlns + "upnp", UpnpNs.NamespaceName),
                found.Select(o => new XElement(Didl + (o.Container ? "container" : "item"), new XAttribute("id", o.Id), new XAttribute("parentID", o.Parent), new XAttribute("restricted", "1"),
                    new XElement(Dc + "title", o.Title),
                    new XElement(UpnpNs + "class", o.Container ? "object.container.storageFolder" : "object.item.audioItem.musicTrack"),
                    o.Container ? null : new XElement(Didl + "res", new XAttribute("protocolInfo", "http-get:*:audio/mpeg:*"), $"http://127.0.0.1:{port}/media/{o.Id}.mp3"))));
            XNamespace u = ServiceType;
            var result = new XElement(u + "BrowseResponse", new XAttribute(XNamespace.Xmlns + "u", ServiceType),
                new XElement("Result", didl.ToString(SaveOptions.DisableFormatting)),
                new XElement("NumberReturned", found.Count()), new XElement("TotalMatches", found.Count()), new XElement("UpdateID", 1));
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "s", SoapNs.NamespaceName),
                new XElement(SoapNs + "Body", result)).ToString(SaveOptions.DisableFormatting);
            return Send(response, 200, envelope, "text/xml; charset=\"utf-8\"");
        }

        static async Task Send(HttpListenerResponse response, int status, string text, string contentType)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            await response.OutputStream.WriteAsync(bytes);
            response.Close();
        }
    }
}
