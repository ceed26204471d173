// Stand-in for Nexia's cloud (www.mynexia.com/mobile): a phone's activation (the activation code is the cloud mode's
// password) gives its mobile id and API key (the same at every start); the session lists one house, whose devices (a
// thermostat with one zone) and automations are read from its page; the hrefs of the zone's actions set its setpoints,
// mode and fan mode.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Nexia : CloudVendor
    {
        const string Api = "https://www.mynexia.com/mobile";
        const string House = Api + "/houses/2581";

        readonly JsonObject zone = new JsonObject
        {
            ["id"] = "83", ["name"] = "Main Floor", ["temperature"] = 71, ["setpoints"] = new JsonObject { ["heat"] = 68, ["cool"] = 76 },
            ["current_zone_mode"] = "AUTO", ["operating_state"] = "Idle",
            ["features"] = new JsonArray(new JsonObject { ["name"] = "thermostat_fan_mode", ["value"] = "auto" },
                new JsonObject { ["name"] = "thermostat", ["actions"] = new JsonObject {
                    ["set_heat_setpoint"] = new JsonObject { ["href"] = Api + "/xxl_zones/83/setpoints/heat" },
                    ["set_cool_setpoint"] = new JsonObject { ["href"] = Api + "/xxl_zones/83/setpoints/cool" },
                    ["update_thermostat_mode"] = new JsonObject { ["href"] = Api + "/xxl_zones/83/zone_mode" },
                    ["update_thermostat_fan_mode"] = new JsonObject { ["href"] = Api + "/xxl_thermostats/31/fan_mode" } } }),
        };
        const string MobileId = "5120";

        // The phone's key, the same for the account at every start of the stand-in (a saved source goes on working).
        string ApiKey => "key-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(User + ":" + Password))).Substring(0, 16).ToLowerInvariant();

        public override string[] Hosts => new[] { "www.mynexia.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "POST" && request.Path == "/mobile/activate")
            {
                if ((string)request.Json?["activation_code"] != Password)
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = false, ["error"] = "Invalid activation code" }, 400));
                return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = true, ["result"] = new JsonObject { ["mobile_id"] = MobileId, ["api_key"] = ApiKey } }));
            }
            lock (Gate)
            {
                if (request.Header("X-MobileId") != MobileId || request.Header("X-ApiKey") != ApiKey)
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["success"] = false, ["error"] = "Login is invalid" }, 401));
                switch (request.Method + " " + request.Path)
                {
                    case "POST /mobile/session":
                        return Task.FromResult(Result(new JsonObject { ["_links"] = new JsonObject { ["child"] = new JsonArray(new JsonObject { ["href"] = House, ["type"] = "application/vnd.nexia.house+json", ["data"] = new JsonObject { ["id"] = "2581", ["name"] = "Home" } }) } }));
                    case "GET /mobile/houses/2581":
                        return Task.FromResult(Result(new JsonObject
                        {
                            ["id"] = "2581", ["name"] = "Home",
                            ["_links"] = new JsonObject { ["child"] = new JsonArray(
                                new JsonObject { ["href"] = House + "/devices", ["data"] = new JsonObject { ["items"] = new JsonArray(new JsonObject { ["id"] = "31", ["name"] = "Hallway", ["zones"] = new JsonArray(zone.DeepClone()) }) } },
                                new JsonObject { ["href"] = House + "/automations", ["data"] = new JsonObject { ["items"] = new JsonArray(new JsonObject { ["id"] = "5", ["name"] = "Leave",
                                    ["_links"] = new JsonObject { ["activate"] = new JsonObject { ["href"] = Api + "/automations/5/activate" } } }) } }) },
                        }));
                    case "POST /mobile/automations/5/activate":
                        return Task.FromResult(Noted(Result(new JsonObject()), "automation 5 activated"));
                }
                // The zone's actions: the value posted is read at once.
                var value = request.Json?["value"]?.DeepClone();
                if (request.Method != "POST" || value == null)
                    return Task.FromResult<CloudReply>(null);
                switch (request.Path)
                {
                    case "/mobile/xxl_zones/83/setpoints/heat": zone["setpoints"]["heat"] = value; break;
                    case "/mobile/xxl_zones/83/setpoints/cool": zone["setpoints"]["cool"] = value; break;
                    case "/mobile/xxl_zones/83/zone_mode": zone["current_zone_mode"] = value; break;
                    case "/mobile/xxl_thermostats/31/fan_mode": zone["features"][0]["value"] = value; break;
                    default: return Task.FromResult<CloudReply>(null);
                }
                return Task.FromResult(Noted(Result(zone.DeepClone().AsObject()), request.Path + " " + value.ToJsonString()));
            }
        }

        static CloudReply Result(JsonObject result) => CloudReply.Json(new JsonObject { ["success"] = true, ["result"] = result });

        static CloudReply Noted(CloudReply reply, string note)
        {
            reply.Note = note;
            return reply;
        }
    }
}
