// Stand-in for Arlo's cloud (arlo.netgear.com/hmsweb): the sign-in of one account (the cloud mode's user and password),
// its base station and camera, and the event stream of the client's subscription (server-sent events). A notify POST
// is answered {success:true} at once; its reply (same transId) comes as an event on the stream, from the device it was
// sent to: subscriptions, the cameras, modes and siren asked for, and the changes set (mode, siren, a camera's privacy).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Arlo : CloudVendor
    {
        const string UserId = "7Q2A-336-9011207", BaseStation = "4R0SD17BA1B2C", Camera = "5A5178S0A1B2C";

        readonly JsonArray devices = new JsonArray
        {
            new JsonObject { ["deviceId"] = BaseStation, ["deviceType"] = "basestation", ["deviceName"] = "Home Base", ["state"] = "provisioned", ["userId"] = UserId,
                ["parentId"] = BaseStation, ["xCloudId"] = "3YN4-A57-2P9XW", ["properties"] = new JsonObject { ["olsonTimeZone"] = "America/Chicago" },
                ["connectivity"] = new JsonObject { ["connected"] = true } },
            new JsonObject { ["deviceId"] = Camera, ["deviceType"] = "camera", ["deviceName"] = "Front Yard", ["state"] = "provisioned", ["userId"] = UserId,
                ["parentId"] = BaseStation, ["xCloudId"] = "3YN4-A57-2P9XW", ["properties"] = new JsonObject { ["olsonTimeZone"] = "America/Chicago" },
                ["presignedLastImageUrl"] = $"https://arlo.netgear.com/hmsweb/users/devices/{Camera}/lastImage.jpg",
                ["connectivity"] = new JsonObject { ["connected"] = true } },
        };

        /// <summary>The base station's mode and siren, and the camera's state as the cameras resource gives it.</summary>
        string mode = "mode0", siren = "off";
        readonly JsonObject camera = new JsonObject { ["serialNumber"] = Camera, ["privacyActive"] = false, ["batteryLevel"] = 76, ["motionDetected"] = false, ["audioDetected"] = false, ["activityState"] = "idle" };

        /// <summary>The event streams open, each with its session's token.</summary>
        readonly List<(string Token, Channel<string> Events)> streams = new List<(string, Channel<string>)>();

        public override string[] Hosts => new[] { "arlo.netgear.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "POST" && request.Path == "/hmsweb/login/v2")
            {
                if (!SignsIn((string)request.Json?["email"], (string)request.Json?["password"]))
                    return Task.FromResult(Failure("2103", "The username or password is incorrect.", "The username or password is incorrect"));
                return Task.FromResult(Success(new JsonObject { ["token"] = Issue("arlo-"), ["userId"] = UserId, ["authenticated"] = 1 }));
            }
            string token = request.Path == "/hmsweb/client/subscribe" ? request.Arg("token") : request.Header("Authorization");
            if (!Valid(token))
                return Task.FromResult(Failure("2015", "Your session has expired. Please log in.", "session expired"));
            lock (Gate)
            {
                switch (request.Path)
                {
                    case "/hmsweb/users/devices":
                        return Task.FromResult(Success(devices.DeepClone()));
                    case "/hmsweb/client/subscribe":
                        var events = Channel.CreateUnbounded<string>();
                        streams.Add((token, events));
                        return Task.FromResult(new CloudReply { ContentType = "text/event-stream", Stream = async (write, cancellationToken) =>
                        {
                            try
                            {
                                await write("event: message\ndata: {\"status\":\"connected\"}\n\n");
                                await foreach (var data in events.Reader.ReadAllAsync(cancellationToken))
                                    await write("event: message\ndata: " + data + "\n\n");
                            }
                            finally
                            {
                                lock (Gate)
                                    streams.RemoveAll(s => s.Events == events);
                            }
                        } });
                    case "/hmsweb/client/unsubscribe":
                        foreach (var stream in streams.Where(s => s.Token == token))
                            stream.Events.Writer.TryComplete();
                        return Task.FromResult(Success(null));
                }
                if (request.Method == "POST" && request.Path.StartsWith("/hmsweb/users/devices/notify/"))
                {
                    var body = request.Json;
                    var messages = body is JsonArray array ? array.ToList() : new List<JsonNode> { body };
                    var replies = messages.Select(Answer).ToList();
                    foreach (var stream in streams.Where(s => s.Token == token))
                        foreach (var reply in replies)
                            stream.Events.Writer.TryWrite(reply.ToJsonString());
                    var answer = Success(null);
                    answer.Note = string.Join(", ", messages.Where(m => (string)m["action"] == "set" && !((string)m["resource"]).StartsWith("subscriptions/"))
                        .Select(m => (string)m["resource"] + " " + m["properties"].ToJsonString()));
                    if (answer.Note == "")
                        answer.Note = null;
                    return Task.FromResult(answer);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }

        /// <summary>The event that answers one notify message: the device it went to tells what it now is.</summary>
        JsonNode Answer(JsonNode message)
        {
            string to = (string)message["to"], resource = (string)message["resource"], action = (string)message["action"];
            var properties = message["properties"];
            var reply = new JsonObject { ["from"] = to, ["to"] = (string)message["from"], ["action"] = "is", ["resource"] = resource, ["transId"] = (string)message["transId"] };
            if (!devices.Any(d => (string)d["deviceId"] == to))
            {
                reply["error"] = new JsonObject { ["code"] = 2059, ["message"] = "Device is offline." };
                return reply;
            }
            if (action == "set" && resource == "modes")
                mode = (string)properties["active"];
            else if (action == "set" && resource == "siren")
                siren = (string)properties["sirenState"];
            else if (action == "set" && resource == "cameras/" + Camera)
                foreach (var field in new[] { "privacyActive", "activityState" }.Where(f => properties[f] != null))
                    camera[field] = properties[field].DeepClone();
            if (resource == "modes")
                reply["properties"] = new JsonObject { ["active"] = mode, ["modes"] = new JsonArray("mode0", "mode1", "mode2") };
            else if (resource == "siren")
                reply["properties"] = new JsonObject { ["sirenState"] = siren };
            else if (resource == "cameras")
                reply["properties"] = new JsonArray(camera.DeepClone());
            else if (resource.StartsWith("cameras/"))
                reply["properties"] = camera.DeepClone();
            else
                reply["properties"] = properties?.DeepClone();
            return reply;
        }

        static CloudReply Success(JsonNode data) => CloudReply.Json(new JsonObject { ["success"] = true, ["data"] = data });

        static CloudReply Failure(string error, string message, string reason) =>
            CloudReply.Json(new JsonObject { ["success"] = false, ["data"] = new JsonObject { ["error"] = error, ["message"] = message, ["reason"] = reason } }, 401);
    }
}
