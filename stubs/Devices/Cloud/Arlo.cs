// Stand-in for Arlo's cloud (arlo.netgear.com/hmsweb): the sign-in of one account (the cloud mode's user and password),
// its base station and camera, and the event stream of the client's subscription (server-sent events). A notify POST
// is answered {success:true} at once; its reply (same transId) comes as an event on the stream, from the device it was
// sent to: subscriptions, the cameras, modes and siren asked for, and the changes set (mode, siren, a camera's privacy).
// A snapshot is taken into the library (an event tells its upload), downloaded from its media address (the camera's
// picture, a bitmap) and recycled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Arlo : CloudVendor
    {
        const string UserId = "7Q2A-336-9011207", BaseStation = "4R0SD17BA1B2C", Camera = "5A5178S0A1B2C", Media = "arlos3-prod-z2.s3.amazonaws.com";

        readonly JsonArray devices = new JsonArray
        {
            new JsonObject { ["deviceId"] = BaseStation, ["deviceType"] = "basestation", ["deviceName"] = "Home Base", ["state"] = "provisioned", ["userId"] = UserId,
                ["parentId"] = BaseStation, ["xCloudId"] = "3YN4-A57-2P9XW", ["properties"] = new JsonObject { ["olsonTimeZone"] = "America/Chicago" },
                ["connectivity"] = new JsonObject { ["connected"] = true } },
            new JsonObject { ["deviceId"] = Camera, ["deviceType"] = "camera", ["deviceName"] = "Front Yard", ["state"] = "provisioned", ["userId"] = UserId,
                ["parentId"] = BaseStation, ["xCloudId"] = "3YN4-A57-2P9XW", ["properties"] = new JsonObject { ["olsonTimeZone"] = "America/Chicago" },
                ["presignedLastImageUrl"] = $"https://{Media}/{UserId}/{Camera}/lastImage.bmp",
                ["connectivity"] = new JsonObject { ["connected"] = true } },
        };

        /// <summary>The base station's mode and siren, and the camera's state as the cameras resource gives it.</summary>
        string mode = "mode0", siren = "off";
        readonly JsonObject camera = new JsonObject { ["serialNumber"] = Camera, ["privacyActive"] = false, ["batteryLevel"] = 76, ["motionDetected"] = false, ["audioDetected"] = false, ["activityState"] = "idle" };

        /// <summary>The snapshots in the library, newest first.</summary>
        readonly JsonArray library = new JsonArray();

        /// <summary>The event streams open, each with its session's token.</summary>
        readonly List<(string Token, Channel<string> Events)> streams = new List<(string, Channel<string>)>();

        public override string[] Hosts => new[] { "arlo.netgear.com", Media };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            // Media addresses are presigned: they need no token.
            if (request.Host == Media)
                return Task.FromResult(request.Method == "GET" && request.Path.StartsWith($"/{UserId}/{Camera}/") ? Picture() : null);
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
                    case "/hmsweb/users/devices/startStream":
                        camera["activityState"] = "userStreamActive";
                        return Task.FromResult(Success(new JsonObject { ["url"] = $"rtsps://arlo.netgear.com:443/vzmodulelive/{Camera}?egressToken=" + Issue("egress-") }));
                    case "/hmsweb/users/devices/takeSnapshot":
                        var now = DateTimeOffset.Now;
                        string url = $"https://{Media}/{UserId}/{Camera}/{now.ToUnixTimeMilliseconds()}.bmp";
                        library.Insert(0, new JsonObject { ["deviceId"] = Camera, ["reason"] = "snapshot", ["name"] = now.ToUnixTimeMilliseconds().ToString(),
                            ["utcCreatedDate"] = now.ToUnixTimeMilliseconds(), ["createdDate"] = now.ToString("yyyyMMdd"), ["presignedContentUrl"] = url });
                        Publish(token, new JsonObject { ["from"] = Camera, ["resource"] = "mediaUploadNotification", ["action"] = "mediaUploadNotification", ["presignedContentUrl"] = url });
                        return Task.FromResult(Success(null));
                    case "/hmsweb/users/library":
                        string from = (string)request.Json?["dateFrom"], to = (string)request.Json?["dateTo"];
                        return Task.FromResult(Success(new JsonArray(library.Where(i => string.CompareOrdinal((string)i["createdDate"], from) >= 0 && string.CompareOrdinal((string)i["createdDate"], to) <= 0).Select(i => i.DeepClone()).ToArray())));
                    case "/hmsweb/users/library/recycle":
                        var recycled = request.Json?["data"]?.AsArray().Select(d => (long?)d["utcCreatedDate"]).ToList() ?? new List<long?>();
                        foreach (var item in library.Where(i => recycled.Contains((long)i["utcCreatedDate"])).ToList())
                            library.Remove(item);
                        var answer = Success(null);
                        answer.Note = $"{recycled.Count} recycled, {library.Count} left";
                        return Task.FromResult(answer);
                }
                if (request.Method == "POST" && request.Path.StartsWith("/hmsweb/users/devices/notify/"))
                {
                    var body = request.Json;
                    var messages = body is JsonArray array ? array.ToList() : new List<JsonNode> { body };
                    foreach (var message in messages)
                        Publish(token, Answer(message));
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

        void Publish(string token, JsonNode message)
        {
            foreach (var stream in streams.Where(s => s.Token == token))
                stream.Events.Writer.TryWrite(message.ToJsonString());
        }

        /// <summary>What the camera sees: a 64x48 bitmap whose shade follows the time of day.</summary>
        static CloudReply Picture()
        {
            const int width = 64, height = 48, size = 54 + width * height * 3;
            var bitmap = new MemoryStream();
            var writer = new BinaryWriter(bitmap);
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            foreach (int value in new[] { size, 0, 54, 40, width, height })
                writer.Write(value);
            writer.Write((short)1);
            writer.Write((short)24);
            foreach (int value in new[] { 0, width * height * 3, 2835, 2835, 0, 0 })
                writer.Write(value);
            int shade = (int)(DateTime.Now.TimeOfDay.TotalMinutes / 1440 * 128);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    writer.Write(new[] { (byte)(shade + y), (byte)(shade + x), (byte)shade });
            var reply = new CloudReply { ContentType = "image/bmp", Body = bitmap.ToArray() };
            reply.Note = $"{reply.Body.Length} bytes";
            return reply;
        }

        static CloudReply Success(JsonNode data) => CloudReply.Json(new JsonObject { ["success"] = true, ["data"] = data });

        static CloudReply Failure(string error, string message, string reason) =>
            CloudReply.Json(new JsonObject { ["success"] = false, ["data"] = new JsonObject { ["error"] = error, ["message"] = message, ["reason"] = reason } }, 401);
    }
}
