// Stand-in for Honeywell Home's cloud (api.honeywell.com, the Lyric API): the OAuth authorize page and token endpoint,
// and one location with a thermostat (Hallway) and a water leak detector, read and changed with the tokens it gave.
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Lyric : CloudVendor
    {
        const string LocationId = "123456";
        readonly JsonObject location = new JsonObject
        {
            ["locationID"] = int.Parse(LocationId),
            ["name"] = "Home",
            ["users"] = new JsonArray(new JsonObject { ["userID"] = 2345, ["username"] = "alvemex@example.com" }),
            ["geoFences"] = new JsonArray(new JsonObject { ["geoFenceID"] = 1, ["geoOccupancy"] = new JsonObject { ["withinFence"] = 1, ["outsideFence"] = 0 } }),
            ["devices"] = new JsonArray
            {
                new JsonObject
                {
                    ["deviceClass"] = "Thermostat", ["deviceID"] = "LCC-00D02DB6B5C1", ["userDefinedDeviceName"] = "Hallway", ["name"] = "T6 Pro",
                    ["indoorTemperature"] = 70.0, ["outdoorTemperature"] = 45.0, ["indoorHumidity"] = 40,
                    ["operationStatus"] = new JsonObject { ["mode"] = "EquipmentOff" },
                    ["currentSchedulePeriod"] = new JsonObject { ["day"] = "Monday", ["period"] = "Home" },
                    ["settings"] = new JsonObject { ["fan"] = new JsonObject { ["allowedModes"] = new JsonArray("On", "Auto", "Circulate"), ["changeableValues"] = new JsonObject { ["mode"] = "Auto" } } },
                    ["changeableValues"] = new JsonObject { ["mode"] = "Heat", ["autoChangeoverActive"] = false, ["heatSetpoint"] = 68.0, ["coolSetpoint"] = 76.0, ["thermostatSetpointStatus"] = "NoHold", ["nextPeriodTime"] = "18:00:00" },
                },
                new JsonObject { ["deviceClass"] = "LeakDetector", ["deviceID"] = "WLD-00D02D000001", ["userDefinedDeviceName"] = "Basement", ["waterPresent"] = false },
            },
        };

        public override string[] Hosts => new[] { "api.honeywell.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "GET" && request.Path == "/oauth2/authorize")
                return Task.FromResult(Authorize(request));
            if (request.Method == "POST" && request.Path == "/oauth2/token")
                return Task.FromResult(Token(request));
            if (!Valid(request.Bearer))
                return Task.FromResult(CloudReply.Json(new JsonObject { ["code"] = 401, ["message"] = "Unauthorized" }, 401));
            lock (Gate)
            {
                if (request.Method == "GET" && request.Path == "/v2/locations")
                    return Task.FromResult(CloudReply.Json(new JsonArray(location.DeepClone())));
                string[] path = request.Path.Trim('/').Split('/');
                var device = location["devices"].AsArray().Select(d => d.AsObject()).FirstOrDefault(d => path.Length >= 4 && path[1] == "devices" && path[2] == "thermostats" && (string)d["deviceID"] == path[3] && (string)d["deviceClass"] == "Thermostat");
                if (request.Method != "POST" || device == null || request.Arg("locationId") != LocationId)
                    return Task.FromResult<CloudReply>(null);
                var change = request.Json.AsObject();
                if (path.Length == 5 && path[4] == "fan")
                    device["settings"]["fan"]["changeableValues"]["mode"] = (string)change["mode"];
                else if (path.Length == 4)
                {
                    var values = device["changeableValues"].AsObject();
                    foreach (var field in change.Select(f => f.Key).ToList())
                        values[field] = change[field].DeepClone();
                    // The equipment runs while the room is below the heat setpoint or above the cool one.
                    double room = (double)device["indoorTemperature"];
                    string mode = (string)values["mode"];
                    device["operationStatus"]["mode"] = (mode == "Heat" || mode == "Auto") && room < (double)values["heatSetpoint"] ? "Heat"
                        : (mode == "Cool" || mode == "Auto") && room > (double)values["coolSetpoint"] ? "Cool" : "EquipmentOff";
                }
                else
                    return Task.FromResult<CloudReply>(null);
                var reply = CloudReply.Text("", 200);
                reply.Note = string.Join("/", path.Skip(3)) + " " + change.ToJsonString();
                return Task.FromResult(reply);
            }
        }
    }
}
