// Stand-in for Insteon's cloud (graph.api.insteon.com): the password and refresh-token grants of /api/v2/oauth2/token, the
// account's devices (a dimmer and a thermostat) and scene, and /api/v2/commands: a command is taken as pending, done on
// the device kept in memory, and reported succeeded with the device's status when it is polled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Insteon : CloudVendor
    {
        readonly JsonArray devices = new JsonArray
        {
            new JsonObject { ["DeviceID"] = 301, ["DeviceName"] = "Kitchen Dimmer", ["InsteonID"] = "1A2B3C", ["DevCat"] = 1, ["SubCat"] = 32, ["IconID"] = 1, ["HouseID"] = 77 },
            new JsonObject { ["DeviceID"] = 302, ["DeviceName"] = "Upstairs Thermostat", ["InsteonID"] = "4D5E6F", ["DevCat"] = 5, ["SubCat"] = 11, ["IconID"] = 21, ["HouseID"] = 77 },
        };

        /// <summary>Each device's status as get_status answers it.</summary>
        readonly Dictionary<string, JsonObject> status = new Dictionary<string, JsonObject>
        {
            ["301"] = new JsonObject { ["level"] = 0 },
            ["302"] = new JsonObject { ["ambient"] = 70, ["humidity"] = 41, ["heat_point"] = 68, ["cool_point"] = 76, ["mode"] = "heat", ["fan"] = "auto" },
        };

        readonly Dictionary<string, JsonObject> commands = new Dictionary<string, JsonObject>();
        int nextCommand = 9000;

        public override string[] Hosts => new[] { "graph.api.insteon.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "POST" && request.Path == "/api/v2/oauth2/token")
                return Task.FromResult(Token(request));
            if (!Valid(request.Bearer))
                return Task.FromResult(CloudReply.Json(new JsonObject { ["code"] = 4010, ["message"] = "Access token is invalid or expired" }, 401));
            lock (Gate)
            {
                if (request.Method == "GET" && request.Path == "/api/v2/devices")
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["DeviceList"] = devices.DeepClone() }));
                if (request.Method == "GET" && request.Path == "/api/v2/scenes")
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["SceneList"] = new JsonArray(new JsonObject { ["SceneID"] = 501, ["SceneName"] = "All Off", ["HouseID"] = 77 }) }));
                if (request.Method == "POST" && request.Path == "/api/v2/commands")
                {
                    var command = request.Json.AsObject();
                    string id = (nextCommand++).ToString();
                    commands[id] = command;
                    var reply = CloudReply.Json(new JsonObject { ["id"] = id, ["status"] = "pending", ["command"] = command.DeepClone() });
                    reply.Note = "pending " + command.ToJsonString();
                    return Task.FromResult(reply);
                }
                if (request.Method == "GET" && request.Path.StartsWith("/api/v2/commands/") && commands.Remove(request.Path.Substring(17), out var done))
                {
                    var (response, note) = Run(done);
                    var reply = CloudReply.Json(new JsonObject { ["id"] = request.Path.Substring(17), ["status"] = response == null ? "failed" : "succeeded", ["command"] = done.DeepClone(), ["response"] = response });
                    reply.Note = note;
                    return Task.FromResult(reply);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }

        /// <summary>Does a command on its device: the device's status after it, or null for a command it can't do.</summary>
        (JsonObject, string) Run(JsonObject command)
        {
            string name = (string)command["command"];
            if (command["scene_id"] != null)
            {
                // A scene sets the level of every light it holds; the one scene here turns all off.
                foreach (var light in status.Values.Where(s => s["level"] != null))
                    light["level"] = name == "on" ? 100 : 0;
                return (new JsonObject(), $"scene {command["scene_id"]} {name}");
            }
            if (!status.TryGetValue(command["device_id"]?.ToString() ?? "", out var device))
                return (null, "no device " + command["device_id"]);
            switch (name)
            {
                case "get_status":
                    break;
                case "on":
                case "off" when device["level"] != null:
                    if (device["level"] == null)
                        return (null, "not a light");
                    device["level"] = name == "off" ? 0 : (int?)command["level"] ?? 100;
                    break;
                case "set_heat_to":
                case "set_cool_to":
                    device[name == "set_heat_to" ? "heat_point" : "cool_point"] = (double)command["temp"];
                    break;
                case "heat":
                case "cool":
                case "auto":
                case "off":
                    device["mode"] = name;
                    break;
                case "fan_on":
                case "fan_auto":
                    device["fan"] = name.Substring(4);
                    break;
                default:
                    return (null, "unknown command " + name);
            }
            return ((JsonObject)device.DeepClone(), $"device {command["device_id"]} {name} -> {device.ToJsonString()}");
        }
    }
}
