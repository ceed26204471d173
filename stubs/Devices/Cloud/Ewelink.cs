// Stand-in for eWeLink's cloud (CoolKit, <region>-apia.coolkit.cc and cn-apia.coolkit.cn): an account of the "eu"
// region (a sign-in sent to another region is answered with error 10004 and the region), signed in with the cloud mode's
// user (e-mail or phone number) and password, with a plug (Hall Lamp) and a two-gang switch (Kitchen), read and switched
// with the token it gave.
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Ewelink : CloudVendor
    {
        const string Region = "eu";
        readonly JsonArray things = new JsonArray
        {
            new JsonObject { ["deviceid"] = "1000a1b2c3", ["devicekey"] = "6d4b6f2e-1d5a-4c1e-9f6b-2a0c3e4d5f60", ["name"] = "Hall Lamp", ["online"] = true,
                ["extra"] = new JsonObject { ["uiid"] = 1 }, ["params"] = new JsonObject { ["switch"] = "off" } },
            new JsonObject { ["deviceid"] = "1000a1b2c4", ["devicekey"] = "0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0", ["name"] = "Kitchen", ["online"] = true,
                ["extra"] = new JsonObject { ["uiid"] = 7 }, ["params"] = new JsonObject { ["switches"] = new JsonArray(
                    new JsonObject { ["switch"] = "on", ["outlet"] = 0 }, new JsonObject { ["switch"] = "off", ["outlet"] = 1 }) } },
        };

        public override string[] Hosts => new[] { "*.coolkit.cc", "cn-apia.coolkit.cn" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            string region = request.Host.Split('-')[0];
            if (request.Method == "POST" && request.Path == "/v2/user/login")
            {
                var body = request.Json;
                if (region != Region)
                    return Answer(10004, "user is not in this region", new JsonObject { ["region"] = Region });
                if (!SignsIn((string)body?["email"] ?? (string)body?["phoneNumber"], (string)body?["password"]))
                    return Answer(10001, "Wrong account or password");
                return Answer(0, "", new JsonObject { ["at"] = Issue("at-"), ["rt"] = Issue("rt-"), ["region"] = Region,
                    ["user"] = new JsonObject { ["email"] = (string)body["email"], ["phoneNumber"] = (string)body["phoneNumber"] } });
            }
            if (region != Region || !Valid(request.Bearer))
                return Answer(401, "access token error");
            lock (Gate)
            {
                if (request.Method == "GET" && request.Path == "/v2/device/thing")
                    return Answer(0, "", new JsonObject { ["thingList"] = new JsonArray(things.Select(t => (JsonNode)new JsonObject { ["itemType"] = 1, ["itemData"] = t.DeepClone() }).ToArray()), ["total"] = things.Count });
                if (request.Method == "POST" && request.Path == "/v2/device/thing/status")
                {
                    var change = request.Json;
                    var thing = things.FirstOrDefault(t => (string)t["deviceid"] == (string)change["id"]);
                    if (thing == null)
                        return Answer(4002, "device is offline");
                    var state = thing["params"].AsObject();
                    if (change["params"]["switch"] != null)
                        state["switch"] = (string)change["params"]["switch"];
                    foreach (var outlet in change["params"]["switches"]?.AsArray() ?? new JsonArray())
                        state["switches"].AsArray().First(o => (int)o["outlet"] == (int)outlet["outlet"])["switch"] = (string)outlet["switch"];
                    var reply = Answer(0, "", new JsonObject()).Result;
                    reply.Note = (string)change["id"] + " " + change["params"].ToJsonString();
                    return Task.FromResult(reply);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }

        static Task<CloudReply> Answer(int error, string message, JsonObject data = null)
        {
            var reply = CloudReply.Json(new JsonObject { ["error"] = error, ["msg"] = message, ["data"] = data ?? new JsonObject() });
            reply.Note = error != 0 ? $"error {error} ({message})" : null;
            return Task.FromResult(reply);
        }
    }
}
