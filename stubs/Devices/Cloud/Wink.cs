// Stand-in for Wink's cloud (api.wink.com): the password sign-in, the user, a light bulb and a lock with their last
// readings and desired states (a desired state asked for is reached at once), a group of the bulb and a scene, read and
// set with the token it gave.
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Wink : CloudVendor
    {
        readonly JsonArray devices = new JsonArray
        {
            new JsonObject { ["object_type"] = "light_bulb", ["object_id"] = "101", ["name"] = "Desk Lamp",
                ["last_reading"] = new JsonObject { ["powered"] = false, ["brightness"] = 0.5 }, ["desired_state"] = new JsonObject { ["powered"] = false, ["brightness"] = 0.5 },
                ["subscription"] = new JsonObject { ["pubnub"] = new JsonObject { ["channel"] = "light-101" } } },
            new JsonObject { ["object_type"] = "lock", ["object_id"] = "201", ["name"] = "Front Door",
                ["last_reading"] = new JsonObject { ["locked"] = true, ["battery"] = 0.9 }, ["desired_state"] = new JsonObject { ["locked"] = true },
                ["subscription"] = new JsonObject { ["pubnub"] = new JsonObject { ["channel"] = "lock-201" } } },
        };

        public override string[] Hosts => new[] { "api.wink.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "POST" && request.Path == "/oauth2/token")
                return Task.FromResult(Token(request, "email"));
            if (!Valid(request.Bearer))
                return Task.FromResult(Unauthorized("invalid_token"));
            string[] parts = request.Path.Split('/');
            lock (Gate)
            {
                var bulb = devices[0].AsObject();
                var group = new JsonObject { ["group_id"] = "301", ["name"] = "Office",
                    ["members"] = new JsonArray(new JsonObject { ["object_type"] = "light_bulb", ["object_id"] = "101" }),
                    ["reading_aggregation"] = new JsonObject { ["powered"] = new JsonObject { ["or"] = bulb["last_reading"]["powered"].DeepClone() },
                        ["brightness"] = new JsonObject { ["average"] = bulb["last_reading"]["brightness"].DeepClone() } } };
                switch (request.Method + " " + request.Path)
                {
                    case "GET /users/me":
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["data"] = new JsonObject { ["user_id"] = "u-27", ["email"] = User } }));
                    case "GET /users/me/wink_devices":
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["data"] = devices.DeepClone() }));
                    case "GET /users/me/groups":
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["data"] = new JsonArray(group) }));
                    case "GET /groups/301":
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["data"] = group }));
                    case "GET /users/me/scenes":
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["data"] = new JsonArray(new JsonObject { ["scene_id"] = "401", ["name"] = "Evening" }) }));
                    case "POST /scenes/401/activate":
                        return Task.FromResult(CloudReply.Json(new JsonObject { ["data"] = new JsonObject { ["scene_id"] = "401" } }));
                }
                // PUT /{type}s/{id}/desired_state and POST /groups/301/activate: the state asked for is reached at once.
                var desired = request.Json?["desired_state"]?.AsObject();
                var chosen = request.Method == "POST" && request.Path == "/groups/301/activate" ? bulb
                    : devices.Select(d => d.AsObject()).FirstOrDefault(d => request.Method == "PUT" && parts.Length == 4 && parts[1] == (string)d["object_type"] + "s" && parts[2] == (string)d["object_id"] && parts[3] == "desired_state");
                if (chosen == null || desired == null)
                    return Task.FromResult<CloudReply>(null);
                foreach (var field in desired.ToList())
                {
                    chosen["desired_state"][field.Key] = field.Value?.DeepClone();
                    chosen["last_reading"][field.Key] = field.Value?.DeepClone();
                }
                var reply = CloudReply.Json(new JsonObject { ["data"] = chosen.DeepClone() });
                reply.Note = request.Path + " " + desired.ToJsonString();
                return Task.FromResult(reply);
            }
        }
    }
}
