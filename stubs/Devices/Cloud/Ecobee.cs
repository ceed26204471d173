// Stand-in for ecobee's cloud (api.ecobee.com): the authorization page, the token endpoint and the thermostats of one
// account (a thermostat with a remote sensor), read with the registered selection and changed by a settings update or
// the setHold and resumeProgram functions. Temperatures are in tenths of a degree Fahrenheit, as ecobee's.
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Ecobee : CloudVendor
    {
        readonly JsonObject thermostat = new JsonObject
        {
            ["identifier"] = "411900000001",
            ["name"] = "Hallway",
            ["runtime"] = new JsonObject { ["actualTemperature"] = 712, ["actualHumidity"] = 45, ["desiredHeat"] = 680, ["desiredCool"] = 760, ["desiredFanMode"] = "auto" },
            ["settings"] = new JsonObject { ["hvacMode"] = "heat" },
            ["equipmentStatus"] = "heatPump,fan",
            ["events"] = new JsonArray(),
            ["program"] = new JsonObject
            {
                ["currentClimateRef"] = "home",
                ["climates"] = new JsonArray
                {
                    new JsonObject { ["climateRef"] = "home", ["heatTemp"] = 680, ["coolTemp"] = 760 },
                    new JsonObject { ["climateRef"] = "away", ["heatTemp"] = 620, ["coolTemp"] = 820 },
                    new JsonObject { ["climateRef"] = "sleep", ["heatTemp"] = 640, ["coolTemp"] = 780 },
                },
            },
            ["remoteSensors"] = new JsonArray
            {
                new JsonObject { ["id"] = "ei:0", ["name"] = "Hallway", ["type"] = "thermostat", ["capability"] = new JsonArray
                    { new JsonObject { ["type"] = "temperature", ["value"] = "712" }, new JsonObject { ["type"] = "occupancy", ["value"] = "true" } } },
                new JsonObject { ["id"] = "rs:100", ["name"] = "Bedroom", ["type"] = "ecobee3_remote_sensor", ["capability"] = new JsonArray
                    { new JsonObject { ["type"] = "temperature", ["value"] = "688" }, new JsonObject { ["type"] = "occupancy", ["value"] = "false" } } },
            },
        };

        public override string[] Hosts => new[] { "api.ecobee.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Path == "/authorize")
                return Task.FromResult(Authorize(request));
            if (request.Path == "/token")
                return Task.FromResult(Token(request));
            if (request.Path != "/1/thermostat")
                return Task.FromResult<CloudReply>(null);
            if (!Valid(request.Bearer))
                return Task.FromResult(Unauthorized("Authentication token has expired. Refresh your tokens."));
            lock (Gate)
            {
                if (request.Method == "GET")
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["thermostatList"] = new JsonArray(thermostat.DeepClone()), ["status"] = Status() }));
                var body = request.Json;
                if (body["thermostat"]?["settings"]?["hvacMode"] is JsonNode mode)
                    thermostat["settings"]["hvacMode"] = (string)mode;
                foreach (var function in body["functions"]?.AsArray() ?? new JsonArray())
                    Run((string)function["type"], function["params"]);
                var reply = CloudReply.Json(new JsonObject { ["status"] = Status() });
                reply.Note = body.ToJsonString();
                return Task.FromResult(reply);
            }
        }

        static JsonObject Status() => new JsonObject { ["code"] = 0, ["message"] = "" };

        /// <summary>A hold sets the desired setpoints and fan (a climate's own when it names one); resumeProgram drops it.</summary>
        void Run(string type, JsonNode parameters)
        {
            var runtime = thermostat["runtime"];
            var program = thermostat["program"];
            string climateRef = type == "setHold" ? (string)parameters["holdClimateRef"] : null;
            var climate = program["climates"].AsArray().FirstOrDefault(c => (string)c["climateRef"] == (climateRef ?? (string)program["currentClimateRef"]));
            if (type == "resumeProgram" || climateRef != null)
            {
                runtime["desiredHeat"] = (int)climate["heatTemp"];
                runtime["desiredCool"] = (int)climate["coolTemp"];
            }
            if (type == "resumeProgram")
            {
                runtime["desiredFanMode"] = "auto";
                thermostat["events"] = new JsonArray();
                return;
            }
            foreach (var (field, value) in new[] { ("desiredHeat", "heatHoldTemp"), ("desiredCool", "coolHoldTemp"), ("desiredFanMode", "fan") })
                if (parameters[value] != null)
                    runtime[field] = parameters[value].DeepClone();
            thermostat["events"] = new JsonArray(new JsonObject
            {
                ["type"] = "hold", ["running"] = true, ["endDate"] = "2026-12-31", ["endTime"] = "23:59:59",
                ["holdClimateRef"] = climateRef, ["heatHoldTemp"] = runtime["desiredHeat"].DeepClone(), ["coolHoldTemp"] = runtime["desiredCool"].DeepClone(),
            });
        }
    }
}
