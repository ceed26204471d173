// Stand-in for Hubitat's cloud (cloud.hubitat.com): a hub's Maker API app reached through the cloud,
// /api/<hubId>/apps/<appId>/devices[/all|/<id>[/events|/<command>[/<argument>]]]?access_token=<token>, with a porch
// light and a garage door kept in memory; the access token is the cloud mode's password.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Hubitat : CloudVendor
    {
        sealed class Thing
        {
            public string Id, Label, Driver;
            public string[] Capabilities;
            public Dictionary<string, Func<string, (string, JsonNode)>> Commands;
            public JsonObject Attributes;
            public List<(string Name, string Value, DateTime Date)> Events = new List<(string, string, DateTime)>();
        }

        readonly List<Thing> things;

        public Hubitat()
        {
            things = new List<Thing>
            {
                new Thing { Id = "11", Label = "Porch", Driver = "Generic Z-Wave Dimmer", Capabilities = new[] { "Switch", "SwitchLevel" },
                    Attributes = new JsonObject { ["switch"] = "off", ["level"] = 40 },
                    Commands = new Dictionary<string, Func<string, (string, JsonNode)>>
                    {
                        ["on"] = _ => ("switch", "on"),
                        ["off"] = _ => ("switch", "off"),
                        ["setLevel"] = a => ("level", int.Parse(a)),
                    } },
                new Thing { Id = "12", Label = "Garage", Driver = "Generic Z-Wave Garage Door Opener", Capabilities = new[] { "DoorControl", "ContactSensor" },
                    Attributes = new JsonObject { ["door"] = "closed", ["contact"] = "closed" },
                    Commands = new Dictionary<string, Func<string, (string, JsonNode)>>
                    {
                        ["open"] = _ => ("door", "open"),
                        ["close"] = _ => ("door", "closed"),
                    } },
            };
        }

        public override string[] Hosts => new[] { "cloud.hubitat.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            // /api/<hubId>/apps/<appId>/<rest>
            string[] parts = request.Path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (request.Method != "GET" || parts.Length < 5 || parts[0] != "api" || parts[2] != "apps")
                return Task.FromResult<CloudReply>(null);
            if (request.Arg("access_token") != Password)
                return Task.FromResult(CloudReply.Json(new JsonObject { ["error"] = true, ["type"] = "AccessDenied", ["message"] = "Invalid access token" }, 401));
            string[] rest = parts.Skip(4).ToArray();
            lock (Gate)
            {
                if (rest.Length == 1 && rest[0] == "devices")
                    return Task.FromResult(CloudReply.Json(new JsonArray(things.Select(t => (JsonNode)new JsonObject { ["id"] = t.Id, ["name"] = t.Driver, ["label"] = t.Label }).ToArray())));
                if (rest.Length == 2 && rest[1] == "all")
                    return Task.FromResult(CloudReply.Json(new JsonArray(things.Select(t => Describe(t)).ToArray())));
                var thing = rest.Length >= 2 && rest[0] == "devices" ? things.FirstOrDefault(t => t.Id == rest[1]) : null;
                if (thing == null)
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["error"] = true, ["type"] = "NotFound" }, 404));
                if (rest.Length == 3 && rest[2] == "events")
                    return Task.FromResult(CloudReply.Json(new JsonArray(thing.Events.AsEnumerable().Reverse()
                        .Select(e => (JsonNode)new JsonObject { ["name"] = e.Name, ["value"] = e.Value, ["date"] = e.Date.ToString("o") }).ToArray())));
                string note = null;
                if (rest.Length >= 3)
                {
                    if (!thing.Commands.TryGetValue(rest[2], out var command))
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["error"] = true, ["type"] = "UnknownCommand" }, 400));
                    var (attribute, value) = command(rest.Length > 3 ? rest[3] : null);
                    thing.Attributes[attribute] = value;
                    thing.Events.Add((attribute, value.ToString(), DateTime.UtcNow));
                    note = $"{thing.Label}: {string.Join("/", rest.Skip(2))} ({attribute} {value})";
                }
                var reply = CloudReply.Json(Describe(thing, true));
                reply.Note = note;
                return Task.FromResult(reply);
            }
        }

        /// <summary>A device as devices/all lists it, or with its attributes as name/currentValue pairs (devices/{id}).</summary>
        static JsonObject Describe(Thing thing, bool current = false) => new JsonObject
        {
            ["id"] = thing.Id,
            ["name"] = thing.Driver,
            ["label"] = thing.Label,
            ["type"] = thing.Driver,
            ["capabilities"] = new JsonArray(thing.Capabilities.Select(c => (JsonNode)c).ToArray()),
            ["attributes"] = current
                ? new JsonArray(thing.Attributes.Select(a => (JsonNode)new JsonObject { ["name"] = a.Key, ["currentValue"] = a.Value.DeepClone() }).ToArray())
                : thing.Attributes.DeepClone(),
            ["commands"] = new JsonArray(thing.Commands.Keys.Select(c => (JsonNode)c).ToArray()),
        };
    }
}
