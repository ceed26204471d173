// Stand-in for LIFX's cloud (api.lifx.com): the lights of one account (a colour bulb and a white bulb in one group) and a
// scene, read and set with the account's token (the cloud mode's password).
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Lifx : CloudVendor
    {
        readonly JsonArray lights = new JsonArray
        {
            new JsonObject { ["id"] = "d073d5000001", ["label"] = "Desk Lamp", ["connected"] = true, ["power"] = "off", ["brightness"] = 0.5,
                ["color"] = new JsonObject { ["hue"] = 120.0, ["saturation"] = 1.0, ["kelvin"] = 3500 },
                ["group"] = new JsonObject { ["id"] = "g1", ["name"] = "Office" },
                ["product"] = new JsonObject { ["capabilities"] = new JsonObject { ["has_color"] = true, ["has_variable_color_temp"] = true } } },
            new JsonObject { ["id"] = "d073d5000002", ["label"] = "Ceiling", ["connected"] = true, ["power"] = "on", ["brightness"] = 1.0,
                ["color"] = new JsonObject { ["hue"] = 0.0, ["saturation"] = 0.0, ["kelvin"] = 2700 },
                ["group"] = new JsonObject { ["id"] = "g1", ["name"] = "Office" },
                ["product"] = new JsonObject { ["capabilities"] = new JsonObject { ["has_color"] = false, ["has_variable_color_temp"] = true } } },
        };

        public override string[] Hosts => new[] { "api.lifx.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Bearer != Password)
                return Task.FromResult(Unauthorized("Invalid token"));
            lock (Gate)
            {
                if (request.Method == "GET" && request.Path == "/v1/lights/all")
                    return Task.FromResult(CloudReply.Json(lights.DeepClone()));
                if (request.Method == "GET" && request.Path == "/v1/scenes")
                    return Task.FromResult(CloudReply.Json(new JsonArray { new JsonObject { ["uuid"] = "s1", ["name"] = "Evening" } }));
                if (request.Method == "PUT" && request.Path.StartsWith("/v1/scenes/scene_id:"))
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["results"] = new JsonArray(new JsonObject { ["id"] = "s1", ["status"] = "ok" }) }));
                if (request.Method == "PUT" && request.Path.StartsWith("/v1/lights/") && request.Path.EndsWith("/state"))
                {
                    // The selector is id:<id>, group_id:<id> or all.
                    string selector = request.Path.Split('/')[3];
                    var state = request.Json.AsObject();
                    var chosen = lights.Select(l => l.AsObject()).Where(l => selector == "all" || selector == "id:" + (string)l["id"] || selector == "group_id:" + (string)l["group"]["id"]).ToList();
                    foreach (var light in chosen)
                        foreach (var field in new[] { "power", "brightness" }.Where(f => state[f] != null))
                            light[field] = state[field].DeepClone();
                    var reply = CloudReply.Json(new JsonObject { ["results"] = new JsonArray(chosen.Select(l => (JsonNode)new JsonObject { ["id"] = (string)l["id"], ["status"] = "ok" }).ToArray()) });
                    reply.Note = selector + " " + state.ToJsonString();
                    return Task.FromResult(reply);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }
    }
}
