// Stand-in for a WeMo switch on 127.0.0.1: SSDP answers, its description /setup.xml (urn:Belkin:device-1-0) and its basic-event service (GetBinaryState, SetBinaryState, GENA events); state in memory.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlveMex.Devices
{
    static class WemoSwitch
    {
        public const string Udn = "uuid:Socket-1_0-221517K0101769";
        const string DeviceType = "urn:Belkin:device:controllee:1";
        const string ServiceType = "urn:Belkin:service:basicevent:1";
        const string EventPath = "/upnp/event/basicevent1";
        static readonly Upnp upnp = new Upnp();
        static string binaryState = "0";

        /// <summary>A search (M-SEARCH) sent to 127.0.0.1:<ssdpPort> finds the switch.</summary>
        public static Task RunAsync(int port, int ssdpPort, CancellationToken cancellationToken)
        {
            Console.WriteLine($"wemo switch on 127.0.0.1:{port} ({Udn})");
            return Task.WhenAll(Http.Serve(port, Handle, cancellationToken),
                Upnp.AnswerSearches(ssdpPort, Udn, DeviceType, $"http://127.0.0.1:{port}/setup.xml", cancellationToken));
        }

        static XElement BinaryState() => new XElement("BinaryState", binaryState);

        static async Task Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            switch (context.Request.HttpMethod)
            {
                case "GET" when path == "/setup.xml":
                    await Http.Reply(context.Response, 200, Description());
                    break;
                case "SUBSCRIBE" when path == EventPath:
                case "UNSUBSCRIBE" when path == EventPath:
                    upnp.Subscription(context, path, () => new[] { BinaryState() });
                    break;
                case "POST" when path == "/upnp/control/basicevent1":
                    var (serviceType, action, arguments) = Upnp.Action(context.Request.Headers["SOAPACTION"], await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                    Console.WriteLine($"soap {action} {string.Join(" ", arguments?.Elements().Select(x => x.Name.LocalName + "=" + x.Value) ?? new string[0])}");
                    if (serviceType != ServiceType || (action != "GetBinaryState" && action != "SetBinaryState"))
                    {
                        await Upnp.Fault(context.Response, 401, "Invalid Action");
                        break;
                    }
                    string state = (string)arguments.Element("BinaryState");
                    bool changed = action == "SetBinaryState" && state != null && state != binaryState;
                    if (changed)
                        binaryState = state == "0" ? "0" : "1";
                    await Upnp.Result(context.Response, ServiceType, action, new (string, object)[] { ("BinaryState", binaryState) });
                    if (changed)
                        await upnp.Notify(EventPath, BinaryState());
                    break;
                default:
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    break;
            }
        }

        static string Description()
        {
            XNamespace d = "urn:Belkin:device-1-0";
            return "<?xml version=\"1.0\"?>" + new XElement(d + "root",
                new XElement(d + "specVersion", new XElement(d + "major", 1), new XElement(d + "minor", 0)),
                new XElement(d + "device",
                    new XElement(d + "deviceType", DeviceType),
                    new XElement(d + "friendlyName", "Wemo Switch"),
                    new XElement(d + "manufacturer", "Belkin International Inc."),
                    new XElement(d + "modelName", "Socket"),
                    new XElement(d + "modelNumber", "1.0"),
                    new XElement(d + "serialNumber", "221517K0101769"),
                    new XElement(d + "UDN", Udn),
                    new XElement(d + "serviceList",
                        new XElement(d + "service",
                            new XElement(d + "serviceType", ServiceType),
                            new XElement(d + "serviceId", "urn:Belkin:serviceId:basicevent1"),
                            new XElement(d + "controlURL", "/upnp/control/basicevent1"),
                            new XElement(d + "eventSubURL", EventPath),
                            new XElement(d + "SCPDURL", "/eventservice.xml"))))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
