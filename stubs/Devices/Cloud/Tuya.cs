// Stand-in for Tuya's and Smart Life's cloud (px1.tuya{us,eu,cn,in}.com/homeassistant): the sign-in of the account (the
// cloud mode's user and password), whose token names the EU region, and the skill API: discovery of a light and a switch
// and their control (turnOnOff, brightnessSet), which changes the state the next discovery reads.
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Tuya : CloudVendor
    {
        readonly JsonArray devices = new JsonArray
        {
            new JsonObject { ["id"] = "tuya-light-1", ["name"] = "Desk Lamp", ["dev_type"] = "light", ["data"] = new JsonObject { ["state"] = "false", ["brightness"] = 128 } },
            new JsonObject { ["id"] = "tuya-plug-2", ["name"] = "Heater Plug", ["dev_type"] = "switch", ["data"] = new JsonObject { ["state"] = "true" } },
        };

        public override string[] Hosts => new[] { "px1.tuyaus.com", "px1.tuyaeu.com", "px1.tuyacn.com", "px1.tuyain.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "POST" && request.Path == "/homeassistant/auth.do")
            {
                if (!SignsIn(request.Form("userName"), request.Form("password")))
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["responseStatus"] = "error", ["errorMsg"] = "Get accesstoken failed. Username or password error!" }));
                return Task.FromResult(CloudReply.Json(new JsonObject { ["access_token"] = Issue("EU"), ["refresh_token"] = Issue("EU"), ["token_type"] = "bearer", ["expires_in"] = 864000 }));
            }
            if (request.Method != "POST" || request.Path != "/homeassistant/skill")
                return Task.FromResult<CloudReply>(null);
            var json = request.Json;
            var header = json?["header"];
            var payload = json?["payload"]?.AsObject();
            if (!Valid((string)payload?["accessToken"]))
                return Task.FromResult(Skill("FrequentlyInvoke", null, "token invalid"));
            string name = (string)header["name"];
            lock (Gate)
            {
                if ((string)header["namespace"] == "discovery")
                    return Task.FromResult(Skill("SUCCESS", new JsonObject { ["devices"] = devices.DeepClone() }));
                var device = devices.FirstOrDefault(d => (string)d["id"] == (string)payload["devId"]);
                if (device == null)
                    return Task.FromResult(Skill("TargetOffline", null, "device not found"));
                if (name == "turnOnOff")
                    device["data"]["state"] = (int)payload["value"] == 1 ? "true" : "false";
                else if (name == "brightnessSet")
                    device["data"]["brightness"] = (int)payload["value"];
                else
                    return Task.FromResult(Skill("UnsupportedOperation", null, name + " is not supported"));
                var reply = Skill("SUCCESS", new JsonObject());
                reply.Note = (string)device["id"] + " " + name + " " + payload["value"].ToJsonString();
                return Task.FromResult(reply);
            }
        }

        static CloudReply Skill(string code, JsonObject payload, string message = null) =>
            CloudReply.Json(new JsonObject { ["header"] = new JsonObject { ["code"] = code, ["payloadVersion"] = 1, ["msg"] = message }, ["payload"] = payload });
    }
}
