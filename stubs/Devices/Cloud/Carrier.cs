// Stand-in for Carrier's and Bryant's cloud (sso.carrier.com, the sign-in; www.app-api.ing.carrier.com, the app API): one
// location with one system of two zones (Living Room, Bedroom), its status and configuration read and changed with the
// account's tokens (the cloud mode's user and password).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Carrier : CloudVendor
    {
        const string Serial = "4521A000123";
        readonly JsonObject status = new JsonObject
        {
            ["mode"] = "Heat",
            ["zones"] = new JsonArray
            {
                new JsonObject { ["id"] = "1", ["rt"] = "70", ["rh"] = "40", ["htsp"] = "68", ["clsp"] = "76", ["fan"] = "off", ["hold"] = "off", ["otmr"] = "", ["currentActivity"] = "home" },
                new JsonObject { ["id"] = "2", ["rt"] = "66", ["rh"] = "45", ["htsp"] = "64", ["clsp"] = "78", ["fan"] = "off", ["hold"] = "off", ["otmr"] = "", ["currentActivity"] = "sleep" },
            },
        };
        readonly JsonObject config = new JsonObject
        {
            ["mode"] = "Heat",
            ["zones"] = new JsonArray
            {
                new JsonObject { ["id"] = "1", ["name"] = "Living Room", ["enabled"] = "on", ["activities"] = Activities() },
                new JsonObject { ["id"] = "2", ["name"] = "Bedroom", ["enabled"] = "on", ["activities"] = Activities() },
                new JsonObject { ["id"] = "3", ["name"] = "Zone 3", ["enabled"] = "off", ["activities"] = Activities() },
            },
        };

        static JsonArray Activities() => new JsonArray(new[] { "home", "away", "sleep", "wake", "manual" }.Select(a => (JsonNode)new JsonObject { ["id"] = a }).ToArray());

        public override string[] Hosts => new[] { "sso.carrier.com", "www.app-api.ing.carrier.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Host == "sso.carrier.com")
                return Task.FromResult(request.Method == "POST" && request.Path == "/oauth2/default/v1/token" ? Token(request) : null);
            if (!Valid(request.Bearer))
                return Task.FromResult(Unauthorized("Invalid access token"));
            lock (Gate)
            {
                string[] parts = request.Path.Trim('/').Split('/');
                if (request.Method == "GET" && parts.Length == 3 && parts[0] == "users" && parts[2] == "locations")
                {
                    if (!SignsIn(Uri.UnescapeDataString(parts[1]), Password))
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["message"] = "Access denied" }, 403));
                    return Task.FromResult(CloudReply.Json(new JsonArray(new JsonObject { ["locationId"] = "loc1", ["name"] = "Home",
                        ["systems"] = new JsonArray(new JsonObject { ["serial"] = Serial, ["name"] = "Home" }) })));
                }
                if (parts.Length < 3 || parts[0] != "systems" || parts[1] != Serial)
                    return Task.FromResult<CloudReply>(null);
                if (request.Method == "GET" && parts.Length == 3 && parts[2] == "status")
                    return Task.FromResult(CloudReply.Json(status.DeepClone()));
                if (request.Method == "GET" && parts.Length == 3 && parts[2] == "config")
                    return Task.FromResult(CloudReply.Json(config.DeepClone()));
                if (request.Method == "POST" && parts[2] == "config")
                {
                    var change = request.Json.AsObject();
                    if (parts.Length == 3 && change["mode"] != null)
                    {
                        status["mode"] = (string)change["mode"];
                        config["mode"] = (string)change["mode"];
                    }
                    else if (parts.Length == 5 && parts[3] == "zones" && Zone(status, parts[4]) is JsonObject zone)
                    {
                        // A setpoint or an activity holds the zone; hold "off" goes back to the program.
                        foreach (var field in new[] { "htsp", "clsp", "fan", "hold" }.Where(f => change[f] != null))
                            zone[field] = change[field].ToString();
                        if (change["holdActivity"] != null)
                            zone["currentActivity"] = (string)change["holdActivity"];
                        else if (change["htsp"] != null || change["clsp"] != null)
                            zone["currentActivity"] = "manual";
                    }
                    else
                        return Task.FromResult<CloudReply>(null);
                    var reply = CloudReply.Json(new JsonObject());
                    reply.Note = string.Join("/", parts.Skip(2)) + " " + change.ToJsonString();
                    return Task.FromResult(reply);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }

        static JsonObject Zone(JsonObject system, string id) => system["zones"].AsArray().Select(z => z.AsObject()).FirstOrDefault(z => (string)z["id"] == id);
    }
}
