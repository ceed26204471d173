// The parts the device stand-ins share: an HTTP server on 127.0.0.1, and for the UPnP devices their SSDP answers, SOAP replies and GENA events (sent to callbacks on 127.0.0.1 only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

// The tests run the modes in-process.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AlveMex.Tests")]

namespace AlveMex.Devices
{
    static class Http
    {
        /// <summary>Serves http://127.0.0.1:<port>/ until cancelled, each request on its own task.</summary>
        public static async Task Serve(int port, Func<HttpListenerContext, Task> handle, CancellationToken cancellationToken)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            using (cancellationToken.Register(() => listener.Stop()))
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch when (cancellationToken.IsCancellationRequested) { break; }
                    _ = Task.Run(async () =>
                    {
                        try { await handle(context); }
                        catch (Exception ex)
                        {
                            Console.WriteLine("error: " + ex.Message);
                            try { context.Response.StatusCode = 500; context.Response.Close(); } catch { }
                        }
                    });
                }
            }
        }

        public static async Task Reply(HttpListenerResponse response, int status, string text, string contentType = "text/xml; charset=\"utf-8\"")
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            await response.OutputStream.WriteAsync(bytes);
            response.Close();
        }
    }

    /// <summary>
    /// The UPnP side of a device: answers M-SEARCH on 127.0.0.1:<ssdp port>, keeps the GENA
    /// subscriptions of its event paths and sends their NOTIFY.
    /// </summary>
    sealed class Upnp
    {
        static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly HttpClient http = new HttpClient();
        readonly object gate = new object();
        // the last NOTIFY sending; the next waits for it
        Task sending = Task.CompletedTask;
        // event path -> subscriptions (sid, callback)
        readonly Dictionary<string, List<(string Sid, string Callback)>> subscriptions = new Dictionary<string, List<(string, string)>>();

        /// <summary>
        /// Answers every M-SEARCH (ssdp:all, upnp:rootdevice, the device type or the UDN) with the
        /// description's address. A port already taken is reported and left unanswered.
        /// </summary>
        public static async Task AnswerSearches(int ssdpPort, string udn, string deviceType, string location, CancellationToken cancellationToken)
        {
            UdpClient udp;
            try { udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, ssdpPort)); }
            catch (SocketException ex)
            {
                Console.WriteLine($"ssdp on 127.0.0.1:{ssdpPort} not answered: {ex.Message}");
                return;
            }
            Console.WriteLine($"ssdp on 127.0.0.1:{ssdpPort}: {location}");
            using (udp)
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    UdpReceiveResult request;
                    try { request = await udp.ReceiveAsync(cancellationToken); }
                    catch (OperationCanceledException) { break; }
                    string[] lines = Encoding.UTF8.GetString(request.Buffer).Split("\r\n");
                    string st = lines.Where(l => l.StartsWith("ST:", StringComparison.OrdinalIgnoreCase)).Select(l => l.Substring(3).Trim()).FirstOrDefault();
                    if (!lines[0].StartsWith("M-SEARCH") || !new[] { "ssdp:all", "upnp:rootdevice", deviceType, udn }.Contains(st))
                        continue;
                    string usn = st == udn ? udn : udn + "::" + st;
                    byte[] reply = Encoding.UTF8.GetBytes($"HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\nLOCATION: {location}\r\nSERVER: Linux/5.0 UPnP/1.0 AlveMex-Devices/1.0\r\nST: {st}\r\nUSN: {usn}\r\n\r\n");
                    await udp.SendAsync(reply, request.RemoteEndPoint, cancellationToken);
                    Console.WriteLine($"ssdp {st} -> {request.RemoteEndPoint}");
                }
            }
        }

        /// <summary>
        /// SUBSCRIBE (a new one, or a renewal with its SID) and UNSUBSCRIBE of an event path; a new
        /// subscription gets the current state (initial) shortly after the reply.
        /// </summary>
        public void Subscription(HttpListenerContext context, string path, Func<XElement[]> initial)
        {
            string sid = context.Request.Headers["SID"];
            lock (gate)
            {
                if (!subscriptions.TryGetValue(path, out var list))
                    subscriptions[path] = list = new List<(string, string)>();
                if (context.Request.HttpMethod == "UNSUBSCRIBE")
                    list.RemoveAll(s => s.Sid == sid);
                else if (sid == null)
                {
                    sid = "uuid:" + Guid.NewGuid();
                    list.Add((sid, (context.Request.Headers["CALLBACK"] ?? "").Trim('<', '>', ' ')));
                    _ = Task.Run(async () => { await Task.Delay(200); await Notify(path, initial()); });
                }
            }
            context.Response.Headers["SID"] = sid;
            context.Response.Headers["TIMEOUT"] = "Second-180";
            context.Response.StatusCode = 200;
            context.Response.Close();
        }

        /// <summary>
        /// Sends the properties to the subscribers of the path whose callback is on 127.0.0.1. As a device does, one
        /// NOTIFY at a time, in the order of the calls, each on a connection of its own (Connection: close): an event
        /// receiver may answer one request a connection and close it.
        /// </summary>
        public async Task Notify(string path, params XElement[] properties)
        {
            if (properties.Length == 0)
                return;
            XNamespace e = "urn:schemas-upnp-org:event-1-0";
            string body = new XElement(e + "propertyset", new XAttribute(XNamespace.Xmlns + "e", e.NamespaceName),
                properties.Select(p => new XElement(e + "property", p))).ToString(SaveOptions.DisableFormatting);
            List<(string Sid, string Callback)> targets;
            Task previous;
            var sent = new TaskCompletionSource();
            lock (gate)
            {
                targets = subscriptions.TryGetValue(path, out var list) ? list.ToList() : new List<(string, string)>();
                previous = sending;
                sending = sent.Task;
            }
            await previous;
            try { await Send(path, body, targets); }
            finally { sent.SetResult(); }
        }

        async Task Send(string path, string body, List<(string Sid, string Callback)> targets)
        {
            foreach (var target in targets)
            {
                if (!Uri.TryCreate(target.Callback, UriKind.Absolute, out var callback) || callback.Host != "127.0.0.1")
                {
                    Console.WriteLine($"notify {path} -> {target.Callback}: not on 127.0.0.1, not sent");
                    continue;
                }
                try
                {
                    using var notify = new HttpRequestMessage(new HttpMethod("NOTIFY"), callback) { Content = new StringContent(body, Encoding.UTF8, "text/xml") };
                    notify.Headers.TryAddWithoutValidation("NT", "upnp:event");
                    notify.Headers.TryAddWithoutValidation("NTS", "upnp:propchange");
                    notify.Headers.TryAddWithoutValidation("SID", target.Sid);
                    notify.Headers.ConnectionClose = true;
                    using var reply = await http.SendAsync(notify);
                    Console.WriteLine($"notify {path} -> {target.Callback}: {(int)reply.StatusCode}");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"notify {path} -> {target.Callback} failed: {ex.Message}");
                }
            }
        }

        /// <summary>The action and its arguments of a SOAP request.</summary>
        public static (string ServiceType, string Action, XElement Arguments) Action(string soapAction, string body)
        {
            string[] parts = (soapAction ?? "").Trim('"').Split('#');
            if (parts.Length != 2)
                return (null, null, null);
            return (parts[0], parts[1], XDocument.Parse(body).Descendants(SoapNs + "Body").Elements().First());
        }

        public static Task Result(HttpListenerResponse response, string serviceType, string action, IEnumerable<(string Name, object Value)> output)
        {
            XNamespace u = serviceType;
            return Http.Reply(response, 200, Envelope(new XElement(u + (action + "Response"), new XAttribute(XNamespace.Xmlns + "u", serviceType),
                output.Select(o => new XElement(o.Name, o.Value)))));
        }

        public static Task Fault(HttpListenerResponse response, int code, string description)
        {
            XNamespace c = "urn:schemas-upnp-org:control-1-0";
            return Http.Reply(response, 500, Envelope(new XElement(SoapNs + "Fault",
                new XElement("faultcode", "s:Client"), new XElement("faultstring", "UPnPError"),
                new XElement("detail", new XElement(c + "UPnPError", new XElement(c + "errorCode", code), new XElement(c + "errorDescription", description))))));
        }

        static string Envelope(XElement content) =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "s", SoapNs.NamespaceName),
                new XAttribute(SoapNs + "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/"),
                new XElement(SoapNs + "Body", content)).ToString(SaveOptions.DisableFormatting);
    }
}
