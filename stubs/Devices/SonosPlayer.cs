// Stand-in for a Sonos player: SSDP answers, UPnP description, SOAP control (AVTransport, RenderingControl, MusicServices, SystemProperties), GENA events and /status/accounts on 127.0.0.1.
// Its music services are TuneIn (answered here) and Spotify, YouTube Music, Sonos Radio and Pandora, whose SecureUri and
// manifest name their vendors' hosts (the cloud mode answers them), each with an account of the household.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlveMex.Devices
{
    static class SonosPlayer
    {
        public const string Udn = "uuid:RINCON_000E58A0B1C201400";
        const string ZonePlayerType = "urn:schemas-upnp-org:device:ZonePlayer:1";
        static readonly Upnp upnp = new Upnp();
        static readonly object gate = new object();

        static int port;
        static string transportState = "STOPPED";
        static string playMode = "NORMAL";
        static string transportUri = "";
        static int volume = 20;
        static bool mute;
        static int track = 1;
        static readonly string[] titles = { "Morning Light", "Second Song", "Third Song" };

        static readonly (string Type, string Id, string Path, bool Renderer)[] services =
        {
            ("urn:schemas-upnp-org:service:MusicServices:1", "urn:upnp-org:serviceId:MusicServices", "/MusicServices", false),
            ("urn:schemas-upnp-org:service:SystemProperties:1", "urn:upnp-org:serviceId:SystemProperties", "/SystemProperties", false),
            ("urn:schemas-upnp-org:service:ZoneGroupTopology:1", "urn:upnp-org:serviceId:ZoneGroupTopology", "/ZoneGroupTopology", false),
            ("urn:schemas-upnp-org:service:RenderingControl:1", "urn:upnp-org:serviceId:RenderingControl", "/MediaRenderer/RenderingControl", true),
            ("urn:schemas-upnp-org:service:AVTransport:1", "urn:upnp-org:serviceId:AVTransport", "/MediaRenderer/AVTransport", true),
        };

        /// <summary>A search (M-SEARCH) sent to 127.0.0.1:<ssdpPort> finds the player.</summary>
        public static async Task RunAsync(int listenPort, CancellationToken cancellationToken, int ssdpPort = 1900)
        {
            port = listenPort;
            Console.WriteLine($"sonos player on 127.0.0.1:{port} ({Udn})");
            await Task.WhenAll(Http.Serve(port, Handle, cancellationToken),
                Upnp.AnswerSearches(ssdpPort, Udn, ZonePlayerType, $"http://127.0.0.1:{port}/xml/device_description.xml", cancellationToken));
        }

        static async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string path = request.Url.AbsolutePath;
            string body = await new StreamReader(request.InputStream, Encoding.UTF8).ReadToEndAsync();
            switch (request.HttpMethod)
            {
                case "GET" when path == "/xml/device_description.xml":
                    await Http.Reply(response, 200, Description());
                    break;
                case "GET" when path == "/status/accounts":
                    // Type is the service id * 256 + 7. Spotify's and YouTube Music's accounts are linked (they hold a key;
                    // YouTube Music's is the cloud mode's default password), Sonos Radio's is anonymous; Pandora's
                    // (service 236) is browsed on the service's host with a session id.
                    await Http.Reply(response, 200, "<ZPSupportInfo type=\"User\"><Accounts LastUpdateDevice=\"\" Version=\"4\" NextSerialNum=\"5\">" +
                        "<Account Type=\"3079\" SerialNum=\"1\"><UN>alvemex</UN><MD>1</MD><NN>alvemex</NN><OADevID></OADevID><Key>linked</Key></Account>" +
                        "<Account Type=\"72711\" SerialNum=\"2\"><UN></UN><MD>1</MD><NN>alvemex</NN><OADevID>RINCON_000E58A0B1C201400</OADevID><Key>secret</Key></Account>" +
                        "<Account Type=\"77575\" SerialNum=\"3\"><UN></UN><MD>1</MD><NN>Sonos Radio</NN><OADevID>RINCON_000E58A0B1C201400</OADevID><Key></Key></Account>" +
                        "<Account Type=\"60423\" SerialNum=\"4\"><UN>alvemex@example.com</UN><MD>1</MD><NN>Pandora</NN><OADevID></OADevID><Key></Key></Account>" +
                        "</Accounts></ZPSupportInfo>");
                    break;
                case "SUBSCRIBE":
                case "UNSUBSCRIBE":
                    upnp.Subscription(context, path, () => Properties(path));
                    break;
                case "POST":
                    await Control(response, path, request.Headers["SOAPACTION"], body);
                    break;
                default:
                    response.StatusCode = 404;
                    response.Close();
                    break;
            }
        }

        static string Description()
        {
            XNamespace d = "urn:schemas-upnp-org:device-1-0";
            XElement ServiceList(bool renderer) => new XElement(d + "serviceList", services.Where(s => s.Renderer == renderer).Select(s =>
                new XElement(d + "service",
                    new XElement(d + "serviceType", s.Type), new XElement(d + "serviceId", s.Id),
                    new XElement(d + "controlURL", s.Path + "/Control"), new XElement(d + "eventSubURL", s.Path + "/Event"),
                    new XElement(d + "SCPDURL", "/xml" + s.Path + ".xml"))));
            var root = new XElement(d + "root",
                new XElement(d + "specVersion", new XElement(d + "major", 1), new XElement(d + "minor", 0)),
                new XElement(d + "device",
                    new XElement(d + "deviceType", ZonePlayerType),
                    new XElement(d + "friendlyName", "127.0.0.1 - Sonos One"),
                    new XElement(d + "manufacturer", "Sonos, Inc."),
                    new XElement(d + "modelName", "Sonos One"),
                    new XElement(d + "serialNumber", "00-0E-58-A0-B1-C2:1"),
                    new XElement(d + "softwareVersion", "70.3-35220"),
                    new XElement(d + "roomName", "Living Room"),
                    new XElement(d + "UDN", Udn),
                    ServiceList(false),
                    new XElement(d + "deviceList",
                        new XElement(d + "device",
                            new XElement(d + "deviceType", "urn:schemas-upnp-org:device:MediaRenderer:1"),
                            new XElement(d + "friendlyName", "Living Room - Sonos One Media Renderer"),
                            new XElement(d + "UDN", Udn + "_MR"),
                            ServiceList(true)))));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + root.ToString(SaveOptions.DisableFormatting);
        }

        static string LastChange(string path)
        {
            lock (gate)
            {
                if (path.StartsWith("/MediaRenderer/AVTransport"))
                {
                    XNamespace avt = "urn:schemas-upnp-org:metadata-1-0/AVT/";
                    XNamespace r = "urn:schemas-rinconnetworks-com:metadata-1-0/";
                    XElement V(XName name, object value) => new XElement(name, new XAttribute("val", value));
                    return new XElement(avt + "Event", new XAttribute(XNamespace.Xmlns + "r", r.NamespaceName),
                        new XElement(avt + "InstanceID", new XAttribute("val", 0),
                            V(avt + "TransportState", transportState),
                            V(avt + "CurrentPlayMode", playMode),
                            V(avt + "NumberOfTracks", titles.Length),
                            V(avt + "CurrentTrack", track),
                            V(avt + "CurrentTrackDuration", "0:03:30"),
                            V(avt + "CurrentTrackMetaData", TrackMetaData()),
                            V(r + "CurrentValidPlayModes", "SHUFFLE,REPEAT,REPEATONE"),
                            V(avt + "CurrentTransportActions", "Set, Stop, Pause, Play, Next, Previous, Seek"),
                            V(avt + "AVTransportURI", transportUri))).ToString(SaveOptions.DisableFormatting);
                }
                XNamespace rcs = "urn:schemas-upnp-org:metadata-1-0/RCS/";
                return new XElement(rcs + "Event",
                    new XElement(rcs + "InstanceID", new XAttribute("val", 0),
                        new XElement(rcs + "Volume", new XAttribute("channel", "Master"), new XAttribute("val", volume)),
                        new XElement(rcs + "Mute", new XAttribute("channel", "Master"), new XAttribute("val", mute ? 1 : 0)))).ToString(SaveOptions.DisableFormatting);
            }
        }

        /// <summary>
        /// The playing track; on a music service's radio station (x-sonosapi-radio:<station>?sid=…&sn=…) a track of the
        /// service (its sid and sn) whose track id (r:tiid) names the station and the track.
        /// </summary>
        static string TrackMetaData()
        {
            XNamespace didl = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
            XNamespace dc = "http://purl.org/dc/elements/1.1/";
            XNamespace upnp = "urn:schemas-upnp-org:metadata-1-0/upnp/";
            XNamespace r = "urn:schemas-rinconnetworks-com:metadata-1-0/";
            bool radio = transportUri.StartsWith("x-sonosapi-radio:");
            string station = radio ? transportUri.Substring(17).Split('?')[0] : null;
            return new XElement(didl + "DIDL-Lite",
                new XAttribute(XNamespace.Xmlns + "dc", dc.NamespaceName), new XAttribute(XNamespace.Xmlns + "upnp", upnp.NamespaceName), new XAttribute(XNamespace.Xmlns + "r", r.NamespaceName),
                new XElement(didl + "item", new XAttribute("id", "-1"), new XAttribute("parentID", "-1"), new XAttribute("restricted", "true"),
                    new XElement(didl + "res", new XAttribute("protocolInfo", "http-get:*:audio/mpeg:*"), new XAttribute("duration", "0:03:30"),
                        radio ? $"x-sonos-http:track{track}.mp4?{transportUri.Split('?').Last()}" : $"http://127.0.0.1:{port}/track{track}.mp3"),
                    radio ? new XElement(r + "tiid", station + "-" + track) : null,
                    new XElement(dc + "title", titles[track - 1]),
                    new XElement(dc + "creator", "The Stand-ins"),
                    new XElement(upnp + "album", "Local Album"),
                    new XElement(upnp + "class", "object.item.audioItem.musicTrack"))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The current state of the service of an event path, as its event carries it.</summary>
        static XElement[] Properties(string eventPath)
        {
            if (eventPath.StartsWith("/ZoneGroupTopology"))
                return new[] { new XElement("ThirdPartyMediaServersX", "<MediaServers></MediaServers>") };
            return eventPath.StartsWith("/MediaRenderer") ? new[] { new XElement("LastChange", LastChange(eventPath)) } : new XElement[0];
        }

        static async Task Control(HttpListenerResponse response, string path, string soapAction, string body)
        {
            var (serviceType, action, arguments) = Upnp.Action(soapAction, body);
            if (action == null)
            {
                await Http.Reply(response, 400, "");
                return;
            }
            string Arg(string name) => (string)arguments.Element(name);
            var output = new List<(string, object)>();
            string eventPath = path.Replace("/Control", "/Event");
            bool changed = false;
            int faultCode = 0;
            string faultText = null;
            Console.WriteLine($"soap {action} {string.Join(" ", arguments.Elements().Select(x => x.Name.LocalName + "=" + x.Value))}");

            lock (gate)
            {
                switch (action)
                {
                    case "Play": transportState = "PLAYING"; changed = true; break;
                    case "Pause": transportState = "PAUSED_PLAYBACK"; changed = true; break;
                    case "Stop": transportState = "STOPPED"; changed = true; break;
                    case "Next": track = track % titles.Length + 1; changed = true; break;
                    case "Previous": track = track == 1 ? titles.Length : track - 1; changed = true; break;
                    case "Seek": break;
                    case "SetPlayMode": playMode = Arg("NewPlayMode"); changed = true; break;
                    case "SetAVTransportURI": transportUri = Arg("CurrentURI"); changed = true; break;
                    case "BecomeCoordinatorOfStandaloneGroup": transportUri = ""; changed = true; break;
                    case "GetTransportInfo":
                        output.Add(("CurrentTransportState", transportState));
                        output.Add(("CurrentTransportStatus", "OK"));
                        output.Add(("CurrentSpeed", 1));
                        break;
                    case "GetPositionInfo":
                        output.Add(("Track", track));
                        output.Add(("TrackDuration", "0:03:30"));
                        output.Add(("TrackMetaData", TrackMetaData()));
                        output.Add(("TrackURI", $"http://127.0.0.1:{port}/track{track}.mp3"));
                        // A playing position carries a seven-digit fraction of a second, as some renderers write it.
                        output.Add(("RelTime", transportState == "STOPPED" ? "0:00:00" : "0:00:42.5000000"));
                        output.Add(("AbsTime", "NOT_IMPLEMENTED"));
                        output.Add(("RelCount", 2147483647));
                        output.Add(("AbsCount", 2147483647));
                        break;
                    case "GetMediaInfo":
                        output.Add(("NrTracks", titles.Length));
                        output.Add(("MediaDuration", "NOT_IMPLEMENTED"));
                        output.Add(("CurrentURI", transportUri));
                        output.Add(("CurrentURIMetaData", ""));
                        break;
                    case "GetVolume": output.Add(("CurrentVolume", volume)); break;
                    case "SetVolume": volume = int.Parse(Arg("DesiredVolume")); changed = true; break;
                    case "GetMute": output.Add(("CurrentMute", mute ? 1 : 0)); break;
                    case "SetMute": mute = Arg("DesiredMute") == "1" || Arg("DesiredMute") == "true"; changed = true; break;
                    case "ListAvailableServices":
                        output.Add(("AvailableServiceDescriptorList",
                            $"<Services><Service Capabilities=\"0\" Id=\"254\" Name=\"TuneIn\" Version=\"1.1\" Uri=\"http://127.0.0.1:{port}/smapi\" SecureUri=\"http://127.0.0.1:{port}/smapi\" ContainerType=\"MService\"><Policy Auth=\"Anonymous\" PollInterval=\"0\"/><Presentation/></Service>" +
                            "<Service Capabilities=\"2563\" Id=\"12\" Name=\"Spotify\" Version=\"1.1\" Uri=\"https://spotify-v5.ws.sonos.com/smapi\" SecureUri=\"https://spotify-v5.ws.sonos.com/smapi\" ContainerType=\"MService\"><Policy Auth=\"AppLink\" PollInterval=\"0\"/><Presentation/></Service>" +
                            "<Service Capabilities=\"3072\" Id=\"284\" Name=\"YouTube Music\" Version=\"1.1\" Uri=\"https://music.googleapis.com/v1:sendRequest\" SecureUri=\"https://music.googleapis.com/v1:sendRequest\" ContainerType=\"MService\"><Policy Auth=\"AppLink\" PollInterval=\"0\"/><Presentation/></Service>" +
                            "<Service Capabilities=\"0\" Id=\"303\" Name=\"Sonos Radio\" Version=\"1.1\" Uri=\"https://sali.sonos.radio/smapi\" SecureUri=\"https://sali.sonos.radio/smapi\" ContainerType=\"MService\"><Policy Auth=\"Anonymous\" PollInterval=\"0\"/><Manifest Uri=\"https://sali.sonos.radio/manifest\" Version=\"1\"/><Presentation/></Service>" +
                            "<Service Capabilities=\"0\" Id=\"236\" Name=\"Pandora\" Version=\"1.1\" Uri=\"https://tuner.pandora.com/services/sonos/smapi\" SecureUri=\"https://tuner.pandora.com/services/sonos/smapi\" ContainerType=\"MService\"><Policy Auth=\"UserId\" PollInterval=\"0\"/><Presentation/></Service></Services>"));
                        output.Add(("AvailableServiceTypeList", "65031,3079,72711,77575,60423"));
                        output.Add(("AvailableServiceListVersion", "RINCON_000E58A0B1C201400:1"));
                        break;
                    case "GetSessionId": output.Add(("SessionId", "session-" + Arg("Username"))); break;
                    case "GetString":
                        // No stored strings: UPnP error 800 (unknown variable name).
                        faultCode = 800; faultText = "Invalid variable";
                        break;
                    default:
                        faultCode = 401; faultText = "Invalid Action";
                        break;
                }
            }
            if (faultCode != 0)
            {
                await Upnp.Fault(response, faultCode, faultText);
                return;
            }

            await Upnp.Result(response, serviceType, action, output);
            if (changed)
                await upnp.Notify(eventPath, Properties(eventPath));
        }
    }
}
