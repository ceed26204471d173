// Stand-in for Philips Hue's bridge discovery (discovery.meethue.com) and for the bridge it names: the discovery answers one
// bridge whose LAN address is this proxy (127.0.0.1:<the cloud mode's port>; the app asks it directly, NO_PROXY), and the
// bridge's API on host 127.0.0.1 answers the link request (the link button counts as pressed) with a new username, then,
// for that username, its lights (a colour light, a dimmable light, a white-ambiance lamp), its room and the room's scene,
// and sets a light's state, a group's action and a scene's recall on the lights kept in memory.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Hue : CloudVendor
    {
        readonly Dictionary<string, JsonObject> lights = new Dictionary<string, JsonObject>
        {
            ["1"] = new JsonObject { ["name"] = "Hall Light", ["type"] = "Extended color light",
                ["state"] = new JsonObject { ["on"] = false, ["bri"] = 127, ["hue"] = 8418, ["sat"] = 140, ["ct"] = 366, ["effect"] = "none", ["reachable"] = true } },
            ["2"] = new JsonObject { ["name"] = "Porch Light", ["type"] = "Dimmable light",
                ["state"] = new JsonObject { ["on"] = true, ["bri"] = 254, ["reachable"] = true } },
            ["3"] = new JsonObject { ["name"] = "Desk Lamp", ["type"] = "Color temperature light",
                ["state"] = new JsonObject { ["on"] = false, ["bri"] = 200, ["ct"] = 233, ["reachable"] = true } },
        };

        readonly Dictionary<string, JsonObject> groups = new Dictionary<string, JsonObject>
        {
            ["1"] = new JsonObject { ["name"] = "Living Room", ["type"] = "Room", ["lights"] = new JsonArray("1", "3"),
                ["action"] = new JsonObject { ["on"] = false, ["bri"] = 127, ["hue"] = 8418, ["sat"] = 140, ["ct"] = 366, ["effect"] = "none" } },
        };

        // The states a scene recalls; the bridge lists scenes without them.
        readonly Dictionary<string, JsonObject> scenes = new Dictionary<string, JsonObject>
        {
            ["Xq3pLw9vTz1bKc2"] = new JsonObject { ["name"] = "Relax", ["type"] = "GroupScene", ["group"] = "1", ["lights"] = new JsonArray("1", "3"), ["version"] = 2,
                ["lightstates"] = new JsonObject { ["1"] = new JsonObject { ["on"] = true, ["bri"] = 144, ["ct"] = 447 }, ["3"] = new JsonObject { ["on"] = true, ["bri"] = 144, ["ct"] = 447 } } },
        };

        public override string[] Hosts => new[] { "discovery.meethue.com", "127.0.0.1" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Host == "discovery.meethue.com")
            {
                if (request.Method != "GET" || request.Path != "/")
                    return Task.FromResult<CloudReply>(null);
                return Task.FromResult(CloudReply.Json(new JsonArray(new JsonObject { ["id"] = "001788fffe4a5b6c", ["internalipaddress"] = "127.0.0.1:" + Cloud.Port, ["port"] = 443 })));
            }
            string[] parts = request.Path.Trim('/').Split('/');
            if (parts[0] != "api")
                return Task.FromResult<CloudReply>(null);
            if (parts.Length == 1)
            {
                if (request.Method != "POST")
                    return Task.FromResult<CloudReply>(null);
                string username = Issue("");
                var linked = CloudReply.Json(new JsonArray(new JsonObject { ["success"] = new JsonObject { ["username"] = username } }));
                linked.Note = "linked " + (string)request.Json?["devicetype"];
                return Task.FromResult(linked);
            }
            string address = "/" + string.Join("/", parts.Skip(2));
            if (!Valid(parts[1]))
                return Task.FromResult(CloudReply.Json(new JsonArray(Error(1, address, "unauthorized user"))));
            lock (Gate)
            {
                if (request.Method == "GET" && parts.Length == 3)
                {
                    switch (parts[2])
                    {
                        case "lights":
                            return Task.FromResult(CloudReply.Json(List(lights)));
                        case "groups":
                            return Task.FromResult(CloudReply.Json(List(groups)));
                        case "scenes":
                            var listed = List(scenes);
                            foreach (var scene in listed)
                                scene.Value.AsObject().Remove("lightstates");
                            return Task.FromResult(CloudReply.Json(listed));
                    }
                }
                if (request.Method == "PUT" && parts.Length == 5 && request.Json is JsonObject body)
                {
                    JsonArray results;
                    string name;
                    if (parts[2] == "lights" && parts[4] == "state" && lights.TryGetValue(parts[3], out var light))
                    {
                        name = (string)light["name"];
                        results = Set(address, body, new[] { light["state"].AsObject() }, true);
                    }
                    else if (parts[2] == "groups" && parts[4] == "action" && (parts[3] == "0" || groups.ContainsKey(parts[3])))
                    {
                        // Group 0 is every light of the bridge.
                        var group = parts[3] == "0" ? null : groups[parts[3]];
                        name = group != null ? (string)group["name"] : "all lights";
                        var members = group != null ? group["lights"].AsArray().Select(l => (string)l) : lights.Keys;
                        if (body["scene"] is JsonNode scene)
                        {
                            if (!scenes.TryGetValue((string)scene, out var recalled))
                                return Task.FromResult(CloudReply.Json(new JsonArray(Error(7, address + "/scene", $"invalid value, {scene}, for parameter, scene"))));
                            foreach (var state in recalled["lightstates"].AsObject())
                                Set(address, state.Value.AsObject(), new[] { lights[state.Key]["state"].AsObject() }, false);
                            name += " scene " + (string)recalled["name"];
                        }
                        results = Set(address, body, members.Select(l => lights[l]["state"].AsObject()).Concat(group != null ? new[] { group["action"].AsObject() } : new JsonObject[0]), false);
                    }
                    else
                        return Task.FromResult(CloudReply.Json(new JsonArray(Error(3, address, $"resource, {address}, not available"))));
                    var reply = CloudReply.Json(results);
                    reply.Note = name + " " + body.ToJsonString();
                    return Task.FromResult(reply);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }

        static JsonObject List(Dictionary<string, JsonObject> items) => new JsonObject(items.Select(i => KeyValuePair.Create(i.Key, i.Value.DeepClone())));

        static JsonObject Error(int type, string address, string description) =>
            new JsonObject { ["error"] = new JsonObject { ["type"] = type, ["address"] = address, ["description"] = description } };

        /// <summary>
        /// Sets each field of the body on the states that have it; one result a field: success, or (for a light, which has
        /// one state) the bridge's error when the light has no such field.
        /// </summary>
        static JsonArray Set(string address, JsonObject body, IEnumerable<JsonObject> states, bool light)
        {
            var results = new JsonArray();
            states = states.ToList();
            foreach (var field in body.Where(f => f.Key != "scene"))
            {
                if (light && states.All(s => s[field.Key] == null))
                {
                    results.Add(Error(6, address + "/" + field.Key, $"parameter, {field.Key}, not available"));
                    continue;
                }
                foreach (var state in states.Where(s => s[field.Key] != null))
                    state[field.Key] = field.Value.DeepClone();
                results.Add(new JsonObject { ["success"] = new JsonObject { [address + "/" + field.Key] = field.Value.DeepClone() } });
            }
            if (body["scene"] != null)
                results.Add(new JsonObject { ["success"] = new JsonObject { [address + "/scene"] = body["scene"].DeepClone() } });
            return results;
        }
    }
}
