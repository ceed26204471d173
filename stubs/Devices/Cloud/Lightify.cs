// Stand-in for OSRAM Lightify's cloud (na.lightify-api.com, eu.lightify-api.com): the OAuth sign-in (the authorize page
// sends the browser straight back with a code, which the token endpoint takes once) and the v4 API of one account: a
// colour bulb and a white bulb in one group with one scene, read and set with the tokens it gave.
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Lightify : CloudVendor
    {
        readonly JsonArray devices = new JsonArray
        {
            new JsonObject { ["id"] = "84182600000a0001", ["name"] = "Desk Lamp", ["online"] = true, ["onOff"] = "off", ["brightness"] = 40,
                ["colorTemperature"] = 3000, ["mode"] = "colorRGB", ["colorRGBW"] = new JsonObject { ["red"] = 255, ["green"] = 128, ["blue"] = 0, ["white"] = 255 } },
            new JsonObject { ["id"] = "84182600000a0002", ["name"] = "Hall Light", ["online"] = true, ["onOff"] = "on", ["brightness"] = 100, ["colorTemperature"] = 2700 },
        };

        readonly JsonArray groups = new JsonArray
        {
            new JsonObject { ["id"] = "1", ["name"] = "Office", ["devices"] = new JsonArray("84182600000a0001", "84182600000a0002"), ["scenes"] = new JsonArray("11") },
        };

        public override string[] Hosts => new[] { "na.lightify-api.com", "eu.lightify-api.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Path == "/oauth2/authorize")
                return Task.FromResult(Authorize(request));
            if (request.Method == "POST" && request.Path == "/oauth2/access_token")
                return Task.FromResult(Token(request));
            if (!Valid(request.Bearer))
                return Task.FromResult(Unauthorized("invalid_token"));
            lock (Gate)
            {
                if (request.Method == "GET" && request.Path == "/v4/scenes/")
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["scenes"] = new JsonArray(new JsonObject { ["id"] = "11", ["name"] = "Evening" }) }));
                if (request.Method == "GET" && request.Path == "/v4/groups/")
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["groups"] = groups.DeepClone() }));
                if (request.Method == "GET" && request.Path == "/v4/devices/")
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["devices"] = devices.DeepClone() }));
                if (request.Method == "PATCH" && request.Path.StartsWith("/v4/scenes/"))
                    return Task.FromResult(new CloudReply { Body = System.Text.Encoding.UTF8.GetBytes("{}"), Note = "scene " + request.Path.Substring(11) + " applied" });
                if (request.Method == "PATCH" && (request.Path.StartsWith("/v4/devices/") || request.Path.StartsWith("/v4/groups/")))
                {
                    // A device is set by its id, a group sets each of its devices.
                    string id = request.Path.Split('/')[3];
                    var ids = request.Path.StartsWith("/v4/groups/")
                        ? groups.Where(g => (string)g["id"] == id).SelectMany(g => g["devices"].AsArray().Select(d => (string)d)).ToList()
                        : new[] { id }.ToList();
                    var chosen = devices.Select(d => d.AsObject()).Where(d => ids.Contains((string)d["id"])).ToList();
                    if (chosen.Count == 0)
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["error"] = "not_found", ["error_description"] = "No such device" }, 404));
                    var state = request.Json.AsObject();
                    foreach (var device in chosen)
                        foreach (var field in state)
                            device[field.Key] = field.Value.DeepClone();
                    var reply = CloudReply.Json(chosen[0].DeepClone());
                    reply.Note = id + " " + state.ToJsonString();
                    return Task.FromResult(reply);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }
    }
}
