// Stand-in for SmartThings' clouds: the API (api.smartthings.com/v1: devices, their status and commands, scenes) signed in
// with the account's token (the cloud mode's password), and the SmartApp host (graph.api.smartthings.com: the OAuth
// authorize page and token, the app's endpoint, under which the same devices and scenes answer to the token it gave).
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class SmartThings : CloudVendor
    {
        const string Endpoint = "/api/smartapps/installations/app-1";

        // A dimmable light and a lock, each one component; a device's status is its capabilities' attributes.
        readonly JsonArray devices = new JsonArray
        {
            new JsonObject { ["deviceId"] = "d-light", ["name"] = "dimmer", ["label"] = "Desk Lamp", ["components"] = new JsonArray(new JsonObject { ["id"] = "main",
                ["capabilities"] = new JsonArray(new JsonObject { ["id"] = "switch" }, new JsonObject { ["id"] = "switchLevel" }) }) },
            new JsonObject { ["deviceId"] = "d-lock", ["name"] = "lock", ["label"] = "Front Door", ["components"] = new JsonArray(new JsonObject { ["id"] = "main",
                ["capabilities"] = new JsonArray(new JsonObject { ["id"] = "lock" }, new JsonObject { ["id"] = "battery" }) }) },
        };
        readonly JsonObject status = new JsonObject
        {
            ["d-light"] = new JsonObject { ["switch"] = new JsonObject { ["switch"] = new JsonObject { ["value"] = "off" } },
                ["switchLevel"] = new JsonObject { ["level"] = new JsonObject { ["value"] = 50, ["unit"] = "%" } } },
            ["d-lock"] = new JsonObject { ["lock"] = new JsonObject { ["lock"] = new JsonObject { ["value"] = "locked" } },
                ["battery"] = new JsonObject { ["battery"] = new JsonObject { ["value"] = 87, ["unit"] = "%" } } },
        };

        public override string[] Hosts => new[] { "api.smartthings.com", "graph.api.smartthings.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Host == "graph.api.smartthings.com")
            {
                if (request.Path == "/oauth/authorize")
                    return Task.FromResult(Authorize(request));
                if (request.Method == "POST" && request.Path == "/oauth/token")
                    return Task.FromResult(Token(request));
                if (!Valid(request.Bearer))
                    return Task.FromResult(Unauthorized("invalid_token"));
                if (request.Path == "/api/smartapps/endpoints")
                    return Task.FromResult(CloudReply.Json(new JsonArray(new JsonObject { ["uri"] = "https://graph.api.smartthings.com" + Endpoint })));
                return Task.FromResult(request.Path.StartsWith(Endpoint + "/") ? Api(request, request.Path.Substring(Endpoint.Length)) : null);
            }
            if (request.Bearer != Password)
                return Task.FromResult(Unauthorized("Invalid access token"));
            return Task.FromResult(request.Path.StartsWith("/v1/") ? Api(request, request.Path.Substring(3)) : null);
        }

        CloudReply Api(CloudRequest request, string path)
        {
            string[] parts = path.Split('/');
            lock (Gate)
            {
                if (request.Method == "GET" && path == "/devices")
                    return CloudReply.Json(new JsonObject { ["items"] = devices.DeepClone() });
                if (request.Method == "GET" && path == "/scenes")
                    return CloudReply.Json(new JsonObject { ["items"] = new JsonArray(new JsonObject { ["sceneId"] = "s-evening", ["sceneName"] = "Evening" }) });
                if (request.Method == "POST" && parts.Length == 4 && parts[1] == "scenes" && parts[3] == "execute")
                    return CloudReply.Json(new JsonObject { ["status"] = "success" });
                if (parts.Length != 4 || parts[1] != "devices" || !(status[parts[2]] is JsonObject main))
                    return null;
                if (request.Method == "GET" && parts[3] == "status")
                    return CloudReply.Json(new JsonObject { ["components"] = new JsonObject { ["main"] = main.DeepClone() } });
                if (request.Method == "POST" && parts[3] == "commands")
                {
                    // switch on/off, switchLevel setLevel, lock lock/unlock.
                    var command = request.Json["commands"][0];
                    string capability = (string)command["capability"], name = (string)command["command"];
                    var arguments = command["arguments"]?.AsArray();
                    if (capability == "switch")
                        main["switch"]["switch"]["value"] = name;
                    else if (capability == "switchLevel")
                        main["switchLevel"]["level"]["value"] = arguments[0].DeepClone();
                    else if (capability == "lock")
                        main["lock"]["lock"]["value"] = name + "ed";
                    else
                        return CloudReply.Json(new JsonObject { ["error"] = "unsupported command " + capability + "." + name }, 422);
                    var reply = CloudReply.Json(new JsonObject { ["results"] = new JsonArray(new JsonObject { ["status"] = "ACCEPTED" }) });
                    reply.Note = parts[2] + " " + capability + "." + name + (arguments?.Count > 0 ? " " + arguments.ToJsonString() : "");
                    return reply;
                }
            }
            return null;
        }
    }
}
