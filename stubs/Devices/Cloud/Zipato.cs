// Stand-in for Zipato's cloud (my3.zipato.com for V3 boxes, my.zipato.com for V2, path /zipato-web/v2/): a session kept
// in a JSESSIONID cookie, started by user/init (a nonce) and signed in by user/login with sha1(nonce + sha1(password));
// the account's one box (on my3) with a lamp (STATE) and a sensor (TEMPERATURE_C, HUMIDITY), its attributes read and set
// by uuid, and a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Zipato : CloudVendor
    {
        const string Serial = "ZB0000A1B2C3";

        sealed class Session
        {
            public string Nonce, Box;
            public bool SignedIn;
        }

        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        // uuid, attribute name, endpoint uuid, endpoint name, value
        readonly List<(string Uuid, string Name, string Endpoint, string EndpointName, JsonNode Value)> attributes = new List<(string, string, string, string, JsonNode)>
        {
            ("a-0001", "STATE", "e-lamp", "Living Room Lamp", false),
            ("a-0002", "TEMPERATURE_C", "e-sensor", "Hall Sensor", 21.5),
            ("a-0003", "HUMIDITY", "e-sensor", "Hall Sensor", 45.0),
        };

        public override string[] Hosts => new[] { "my3.zipato.com", "my.zipato.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            const string prefix = "/zipato-web/v2/";
            if (!request.Path.StartsWith(prefix))
                return Task.FromResult<CloudReply>(null);
            string path = request.Path.Substring(prefix.Length);
            string cookie = (request.Header("Cookie") ?? "").Split(';').Select(c => c.Trim()).FirstOrDefault(c => c.StartsWith("JSESSIONID="))?.Substring(11);
            lock (Gate)
            {
                sessions.TryGetValue(cookie ?? "", out var session);
                if (path == "user/init")
                {
                    string id = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
                    sessions[id] = session = new Session { Nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant() };
                    var init = CloudReply.Json(new JsonObject { ["success"] = true, ["jsessionid"] = id, ["nonce"] = session.Nonce });
                    init.Headers["Set-Cookie"] = "JSESSIONID=" + id + "; Path=/zipato-web";
                    return Task.FromResult(init);
                }
                if (session == null)
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = false, ["error"] = "No session" }, 401));
                if (path == "user/login")
                {
                    session.SignedIn = string.Equals(request.Arg("username"), User, StringComparison.OrdinalIgnoreCase) && request.Arg("token") == Sha1(session.Nonce + Sha1(Password));
                    return Task.FromResult(session.SignedIn
                        ? CloudReply.Json(new JsonObject { ["success"] = true })
                        : CloudReply.Json(new JsonObject { ["success"] = false, ["error"] = "Wrong username or password" }));
                }
                if (!session.SignedIn)
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = false, ["error"] = "Not logged in" }, 401));
                if (path == "user/logout")
                {
                    sessions.Remove(cookie);
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = true }));
                }
                if (path == "box/list")
                {
                    // The account's box is a V3 box: the V2 host lists none.
                    var boxes = request.Host == "my3.zipato.com" ? new JsonArray(new JsonObject { ["serial"] = Serial, ["name"] = "Zipabox Home" }) : new JsonArray();
                    return Task.FromResult(CloudReply.Json(boxes));
                }
                if (path == "box/select")
                {
                    if (request.Arg("serial") != Serial || request.Host != "my3.zipato.com")
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = false, ["error"] = "No such box" }, 404));
                    session.Box = Serial;
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = true }));
                }
                if (session.Box == null)
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = false, ["error"] = "No box selected" }, 400));
                if (path == "attributes/full")
                    return Task.FromResult(CloudReply.Json(new JsonArray(attributes.Select(a => (JsonNode)new JsonObject
                    {
                        ["uuid"] = a.Uuid,
                        ["name"] = a.Name,
                        ["definition"] = new JsonObject { ["name"] = a.Name },
                        ["endpoint"] = new JsonObject { ["uuid"] = a.Endpoint, ["name"] = a.EndpointName },
                        ["value"] = new JsonObject { ["value"] = a.Value?.DeepClone() },
                    }).ToArray())));
                if (path == "attributes/values")
                    return Task.FromResult(CloudReply.Json(new JsonArray(attributes.Select(a => (JsonNode)new JsonObject { ["uuid"] = a.Uuid, ["value"] = new JsonObject { ["value"] = a.Value?.DeepClone() } }).ToArray())));
                if (request.Method == "PUT" && path.StartsWith("attributes/") && path.EndsWith("/value"))
                {
                    string uuid = path.Split('/')[1];
                    int index = attributes.FindIndex(a => a.Uuid == uuid);
                    if (index < 0)
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = false, ["error"] = "No such attribute" }, 404));
                    // A value comes as text; a boolean attribute keeps a boolean.
                    var value = request.Json?["value"]?.DeepClone();
                    var attribute = attributes[index];
                    if (attribute.Value is JsonValue old && old.TryGetValue(out bool _) && bool.TryParse((string)value, out bool flag))
                        value = flag;
                    attributes[index] = (attribute.Uuid, attribute.Name, attribute.Endpoint, attribute.EndpointName, value);
                    var reply = CloudReply.Text("", 200, "application/json");
                    reply.Note = attribute.EndpointName + " " + attribute.Name + "=" + value?.ToJsonString();
                    return Task.FromResult(reply);
                }
                if (path.StartsWith("scenes/") && path.EndsWith("/run"))
                {
                    var reply = CloudReply.Json(new JsonObject { ["success"] = true });
                    reply.Note = "scene " + path.Split('/')[1] + " run";
                    return Task.FromResult(reply);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }

        static string Sha1(string text) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }
}
