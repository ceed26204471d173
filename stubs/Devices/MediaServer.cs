// Stand-in for a UPnP/DLNA media server: device description, ContentDirectory Browse of a music folder with two tracks, event subscriptions and the tracks themselves on 127.0.0.1; answers SSDP M-SEARCH on 127.0.0.1:<ssdp port>.
using System;
using System.IO;
using System.Linq;
using System.Net;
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
        static readonly XNamespace Didl = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
        static readonly XNamespace Dc = "http://purl.org/dc/elements/1.1/";
        static readonly XNamespace UpnpNs = "urn:schemas-upnp-org:metadata-1-0/upnp/";
        // object id -> (parent id, title, container); the root "0" holds the folder "1" with two tracks.
        static readonly (string Id, string Parent, string Title, bool Container)[] objects =
        {
            ("0", "-1", "Root", true),
            ("1", "0", "Music", true),
            ("11", "1", "First Track", false),
            ("12", "1", "Second Track", false),
        };

        static readonly Upnp upnp = new Upnp();
        static int port;

        public static Task RunAsync(int listenPort, int ssdpPort, CancellationToken cancellationToken)
        {
            port = listenPort;
            Console.WriteLine($"media server on 127.0.0.1:{port} ({Udn}), ssdp on 127.0.0.1:{ssdpPort}");
            return Task.WhenAll(Http.Serve(port, Handle, cancellationToken),
                Upnp.AnswerSearches(ssdpPort, Udn, DeviceType, $"http://127.0.0.1:{port}/description.xml", cancellationToken));
        }

        static async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "GET" && path == "/description.xml")
                await Http.Reply(context.Response, 200, Description());
            else if (request.HttpMethod == "GET" && path.StartsWith("/media/"))
                await Http.Reply(context.Response, 200, "ID3 " + path, "audio/mpeg");
            else if (request.HttpMethod == "POST" && path == "/ContentDirectory/Control")
                await Browse(context.Response, request.Headers["SOAPACTION"], await new StreamReader(request.InputStream, Encoding.UTF8).ReadToEndAsync());
            else if (request.HttpMethod == "SUBSCRIBE" || request.HttpMethod == "UNSUBSCRIBE")
                // No state to send: the subscription is only acknowledged.
                upnp.Subscription(context, path, () => new XElement[0]);
            else
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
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
        static Task Browse(HttpListenerResponse response, string soapAction, string body)
        {
            var (serviceType, action, arguments) = Upnp.Action(soapAction, body);
            string id = (string)arguments.Element("ObjectID");
            string flag = (string)arguments.Element("BrowseFlag");
            Console.WriteLine($"soap {action} ObjectID={id} BrowseFlag={flag}");
            var found = flag == "BrowseMetadata" ? objects.Where(o => o.Id == id) : objects.Where(o => o.Parent == id);
            var didl = new XElement(Didl + "DIDL-Lite",
                new XAttribute(XNamespace.Xmlns + "dc", Dc.NamespaceName), new XAttribute(XNamespace.Xmlns + "upnp", UpnpNs.NamespaceName),
                found.Select(o => new XElement(Didl + (o.Container ? "container" : "item"), new XAttribute("id", o.Id), new XAttribute("parentID", o.Parent), new XAttribute("restricted", "1"),
                    new XElement(Dc + "title", o.Title),
                    new XElement(UpnpNs + "class", o.Container ? "object.container.storageFolder" : "object.item.audioItem.musicTrack"),
                    o.Container ? null : new XElement(Didl + "res", new XAttribute("protocolInfo", "http-get:*:audio/mpeg:*"), $"http://127.0.0.1:{port}/media/{o.Id}.mp3"))));
            return Upnp.Result(response, ServiceType, "Browse", new (string, object)[]
            {
                ("Result", didl.ToString(SaveOptions.DisableFormatting)), ("NumberReturned", found.Count()), ("TotalMatches", found.Count()), ("UpdateID", 1),
            });
        }
    }
}
