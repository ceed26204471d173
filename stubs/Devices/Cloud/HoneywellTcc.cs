// Stand-in for Honeywell's Total Connect Comfort cloud (tccna.honeywell.com), both its APIs on the one host: the North
// American one (/WebApi/api: one location with two thermostats, Downstairs and Upstairs, and their fans) and the
// international one (/WebAPI/emea/api/v1: one location with one heating system of two zones, Living and Kitchen, and hot
// water, each zone and the hot water with a weekly schedule). Signed in at /Auth/OAuth/Token with the cloud mode's user
// and password.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class HoneywellTcc : CloudVendor
    {
        const string UserId = "1234567", LocationId = "2738909", SystemId = "3432522", DhwId = "3933910";
        const string Na = "/WebApi/api/", Emea = "/WebAPI/emea/api/v1/";
        static readonly string[] Days = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };

        readonly JsonArray thermostats = new JsonArray { Thermostat(111, "Downstairs", 71, 68, 40), Thermostat(112, "Upstairs", 69, 66, 43) };
        // The international system: its mode, each zone's temperature and setpoint, the hot water.
        string systemMode = "Auto";
        readonly JsonArray zones = new JsonArray
        {
            new JsonObject { ["zoneId"] = "3432521", ["name"] = "Living", ["temperature"] = 20.5, ["setpoint"] = 21.0, ["mode"] = "FollowSchedule", ["until"] = null },
            new JsonObject { ["zoneId"] = "3432579", ["name"] = "Kitchen", ["temperature"] = 19.0, ["setpoint"] = 21.0, ["mode"] = "FollowSchedule", ["until"] = null },
        };
        string dhwState = "On", dhwMode = "FollowSchedule", dhwUntil;

        static JsonObject Thermostat(int id, string name, double temperature, double heat, int humidity) => new JsonObject
        {
            ["deviceID"] = id,
            ["name"] = name,
            ["thermostat"] = new JsonObject
            {
                ["units"] = "Fahrenheit",
                ["indoorTemperature"] = temperature,
                ["outdoorTemperature"] = 45.0,
                ["equipmentOutputStatus"] = "Heating",
                ["currentSchedulePeriod"] = new JsonObject { ["day"] = "Monday", ["period"] = "Home" },
                ["changeableValues"] = new JsonObject
                {
                    ["mode"] = "Heat",
                    ["heatSetpoint"] = new JsonObject { ["value"] = heat, ["status"] = "Scheduled", ["nextTime"] = null },
                    ["coolSetpoint"] = new JsonObject { ["value"] = 76.0, ["status"] = "Scheduled", ["nextTime"] = null },
                },
            },
            ["fan"] = new JsonObject { ["changeableValues"] = new JsonObject { ["mode"] = "Auto" } },
            ["humidity"] = new JsonObject { ["indoorHumidity"] = humidity, ["outdoorHumidity"] = 60 },
        };

        public override string[] Hosts => new[] { "tccna.honeywell.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "POST" && request.Path == "/Auth/OAuth/Token")
                return Task.FromResult(Token(request, "Username", "Password"));
            if (!Valid(request.Bearer))
                return Task.FromResult(CloudReply.Json(new JsonObject { ["message"] = "Authorization has been denied for this request." }, 401));
            lock (Gate)
                return Task.FromResult(request.Path.StartsWith(Na) ? NorthAmerica(request, request.Path.Substring(Na.Length).Split('/'))
                    : request.Path.StartsWith(Emea) ? International(request, request.Path.Substring(Emea.Length).Split('/')) : null);
        }

        CloudReply NorthAmerica(CloudRequest request, string[] path)
        {
            if (request.Method == "GET" && path[0] == "accountInfo")
                return CloudReply.Json(new JsonObject { ["userID"] = int.Parse(UserId), ["username"] = User, ["firstname"] = "Alve", ["lastname"] = "Mex" });
            if (request.Method == "GET" && path[0] == "locations")
                return request.Arg("userId") != UserId ? CloudReply.Json(new JsonObject { ["message"] = "The user is not authorized for this location." }, 401)
                    : CloudReply.Json(new JsonArray(new JsonObject { ["locationID"] = 98765, ["name"] = "Home", ["devices"] = thermostats.DeepClone() }));
            // PUT devices/{id}/thermostat/changeableValues or devices/{id}/fan/changeableValues
            var device = thermostats.Select(t => t.AsObject()).FirstOrDefault(t => path.Length == 4 && path[0] == "devices" && t["deviceID"].ToString() == path[1]);
            if (request.Method != "PUT" || device == null || path[3] != "changeableValues")
                return null;
            var change = request.Json.AsObject();
            var values = (path[2] == "fan" ? device["fan"] : device["thermostat"])["changeableValues"].AsObject();
            if (change["mode"] != null)
                values["mode"] = (string)change["mode"];
            foreach (var setpoint in new[] { "heatSetpoint", "coolSetpoint" }.Where(s => path[2] == "thermostat" && change[s] != null))
            {
                if (change[setpoint]["value"] != null)
                    values[setpoint]["value"] = (double)change[setpoint]["value"];
                if (change[setpoint]["status"] != null)
                    values[setpoint]["status"] = (string)change[setpoint]["status"];
                // A temporary setpoint holds until the next period.
                values[setpoint]["nextTime"] = (string)values[setpoint]["status"] == "Temporary" ? "18:00:00" : null;
            }
            return Done(path[1] + " " + path[2] + " " + change.ToJsonString());
        }

        CloudReply International(CloudRequest request, string[] path)
        {
            if (request.Method == "GET" && path[0] == "userAccount")
                return CloudReply.Json(new JsonObject { ["userId"] = UserId, ["username"] = User, ["firstname"] = "Alve", ["lastname"] = "Mex", ["country"] = "UnitedKingdom" });
            if (request.Method == "GET" && path[0] == "location" && path[1] == "installationInfo")
                return request.Arg("userId") != UserId ? CloudReply.Json(new JsonArray { new JsonObject { ["code"] = "Unauthorized", ["message"] = "Unauthorized" } }, 401)
                    : CloudReply.Json(new JsonArray(new JsonObject
                    {
                        ["locationInfo"] = new JsonObject { ["locationId"] = LocationId, ["name"] = "My Home" },
                        ["gateways"] = new JsonArray(new JsonObject { ["gatewayInfo"] = new JsonObject { ["gatewayId"] = "2499896" }, ["temperatureControlSystems"] = new JsonArray(new JsonObject
                        {
                            ["systemId"] = SystemId,
                            ["modelType"] = "EvoTouch",
                            ["zones"] = new JsonArray(zones.Select(z => (JsonNode)new JsonObject { ["zoneId"] = (string)z["zoneId"], ["name"] = (string)z["name"], ["zoneType"] = "RadiatorZone" }).ToArray()),
                            ["dhw"] = new JsonObject { ["dhwId"] = DhwId },
                        }) }),
                    }));
            if (request.Method == "GET" && path[0] == "location" && path[1] == LocationId && path[2] == "status")
                return CloudReply.Json(Status());
            if (request.Method == "GET" && path.Length == 3 && path[2] == "schedule" && (path[0] == "temperatureZone" && Zone(path[1]) != null || path[0] == "domesticHotWater" && path[1] == DhwId))
                return CloudReply.Json(new JsonObject { ["dailySchedules"] = new JsonArray(Days.Select(d => (JsonNode)new JsonObject { ["dayOfWeek"] = d, ["switchpoints"] = Switchpoints(path[0] == "domesticHotWater") }).ToArray()) });
            if (request.Method != "PUT" || path.Length != 3)
                return null;
            var change = request.Json.AsObject();
            if (path[0] == "temperatureControlSystem" && path[1] == SystemId && path[2] == "mode")
                systemMode = (string)change["SystemMode"];
            else if (path[0] == "temperatureZone" && Zone(path[1]) is JsonObject zone && path[2] == "heatSetpoint")
            {
                zone["mode"] = (string)change["SetpointMode"];
                zone["until"] = (string)change["TimeUntil"];
                // Back to the schedule: the setpoint of the schedule's present period.
                zone["setpoint"] = zone["mode"].ToString() == "FollowSchedule" ? (double)Now(false)["heatSetpoint"] : (double)change["HeatSetpointValue"];
            }
            else if (path[0] == "domesticHotWater" && path[1] == DhwId && path[2] == "state")
            {
                dhwMode = (string)change["Mode"];
                dhwUntil = (string)change["UntilTime"];
                dhwState = dhwMode == "FollowSchedule" ? (string)Now(true)["dhwState"] : (string)change["State"];
            }
            else
                return null;
            return Done(path[0] + " " + path[1] + " " + change.ToJsonString());
        }

        JsonObject Status() => new JsonObject
        {
            ["locationId"] = LocationId,
            ["gateways"] = new JsonArray(new JsonObject
            {
                ["gatewayId"] = "2499896",
                ["temperatureControlSystems"] = new JsonArray(new JsonObject
                {
                    ["systemId"] = SystemId,
                    ["zones"] = new JsonArray(zones.Select(z => (JsonNode)new JsonObject
                    {
                        ["zoneId"] = (string)z["zoneId"],
                        ["name"] = (string)z["name"],
                        ["temperatureStatus"] = new JsonObject { ["temperature"] = (double)z["temperature"], ["isAvailable"] = true },
                        ["setpointStatus"] = new JsonObject { ["targetHeatTemperature"] = (double)z["setpoint"], ["setpointMode"] = (string)z["mode"], ["until"] = (string)z["until"] },
                    }).ToArray()),
                    ["dhw"] = new JsonObject
                    {
                        ["dhwId"] = DhwId,
                        ["temperatureStatus"] = new JsonObject { ["temperature"] = 48.0, ["isAvailable"] = true },
                        ["stateStatus"] = new JsonObject { ["state"] = dhwState, ["mode"] = dhwMode, ["until"] = dhwUntil },
                    },
                    ["systemModeStatus"] = new JsonObject { ["mode"] = systemMode, ["isPermanent"] = true },
                }),
            }),
        };

        JsonObject Zone(string id) => zones.Select(z => z.AsObject()).FirstOrDefault(z => (string)z["zoneId"] == id);

        /// <summary>Every day: 21 °C (hot water on) from 06:30, 16 °C (off) from 22:00.</summary>
        static JsonArray Switchpoints(bool hotWater) => new JsonArray(new[] { ("06:30:00", 21.0, "On"), ("22:00:00", 16.0, "Off") }
            .Select(p => (JsonNode)(hotWater ? new JsonObject { ["timeOfDay"] = p.Item1, ["dhwState"] = p.Item3 } : new JsonObject { ["timeOfDay"] = p.Item1, ["heatSetpoint"] = p.Item2 })).ToArray());

        /// <summary>The switchpoint of the schedule in force now (local time).</summary>
        static JsonNode Now(bool hotWater)
        {
            var points = Switchpoints(hotWater);
            string time = DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            return points.LastOrDefault(p => string.CompareOrdinal((string)p["timeOfDay"], time) <= 0) ?? points.Last();
        }

        static CloudReply Done(string note)
        {
            var reply = CloudReply.Json(new JsonObject { ["id"] = Guid.NewGuid().ToString("N").Substring(0, 8) });
            reply.Note = note;
            return reply;
        }
    }
}
