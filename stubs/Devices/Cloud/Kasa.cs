// Stand-in for TP-Link's Kasa cloud (wap.tplinkcloud.com and the app server use1-wap.tplinkcloud.com that the device list
// names): login with the account's user and password, getDeviceList (a colour bulb and a two-outlet power strip), and
// passthrough of a device's own commands (system.get_sysinfo, set_relay_state, the lighting service, the dimmer) to the
// devices kept in memory. Every answer is {error_code, msg, result}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Kasa : CloudVendor
    {
        const string AppServer = "https://use1-wap.tplinkcloud.com";

        readonly Dictionary<string, JsonObject> sysinfo = new Dictionary<string, JsonObject>
        {
            ["8012A1B2C3D4E5F60718293A4B5C6D7E8F901234"] = new JsonObject
            {
                ["alias"] = "Reading Lamp", ["model"] = "KL130(US)", ["is_color"] = 1, ["is_dimmable"] = 1, ["is_variable_color_temp"] = 1,
                ["light_state"] = new JsonObject { ["on_off"] = 1, ["brightness"] = 60, ["hue"] = 0, ["saturation"] = 0, ["color_temp"] = 2700 },
            },
            ["8006F1E2D3C4B5A69788796A5B4C3D2E1F009876"] = new JsonObject
            {
                ["alias"] = "Desk Strip", ["model"] = "HS300(US)", ["relay_state"] = 0,
                ["children"] = new JsonArray
                {
                    new JsonObject { ["id"] = "8006F1E2D3C4B5A69788796A5B4C3D2E1F00987600", ["alias"] = "Monitor", ["state"] = 1 },
                    new JsonObject { ["id"] = "8006F1E2D3C4B5A69788796A5B4C3D2E1F00987601", ["alias"] = "Speakers", ["state"] = 0 },
                },
            },
        };

        public override string[] Hosts => new[] { "wap.tplinkcloud.com", "use1-wap.tplinkcloud.com" };

        static CloudReply Answer(JsonNode result, int code = 0, string message = null)
        {
            var reply = CloudReply.Json(new JsonObject { ["error_code"] = code, ["msg"] = message, ["result"] = result });
            reply.Note = message;
            return reply;
        }

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            var body = request.Json;
            if (request.Method != "POST" || request.Path != "/" || body == null)
                return Task.FromResult<CloudReply>(null);
            string method = (string)body["method"];
            var parameters = body["params"];
            if (method == "login")
            {
                if (!SignsIn((string)parameters?["cloudUserName"], (string)parameters?["cloudPassword"]))
                    return Task.FromResult(Answer(null, -20601, "Incorrect email or password"));
                return Task.FromResult(Answer(new JsonObject { ["accountId"] = "4711", ["regTime"] = "2024-03-01 10:00:00", ["email"] = User, ["token"] = Issue("kasa-") }));
            }
            if (!Valid(request.Arg("token")))
                return Task.FromResult(Answer(null, -20651, "Token expired"));
            lock (Gate)
            {
                if (method == "getDeviceList")
                    return Task.FromResult(Answer(new JsonObject
                    {
                        ["deviceList"] = new JsonArray(sysinfo.Select(d => (JsonNode)new JsonObject
                        {
                            ["deviceId"] = d.Key,
                            ["alias"] = (string)d.Value["alias"],
                            ["deviceModel"] = (string)d.Value["model"],
                            ["deviceType"] = d.Value["light_state"] != null ? "IOT.SMARTBULB" : "IOT.SMARTPLUGSWITCH",
                            ["appServerUrl"] = AppServer,
                            ["status"] = 1,
                        }).ToArray()),
                    }));
                if (method == "passthrough")
                {
                    if (!sysinfo.TryGetValue((string)parameters?["deviceId"] ?? "", out var device))
                        return Task.FromResult(Answer(null, -20571, "Device is offline"));
                    var data = JsonNode.Parse((string)parameters["requestData"]).AsObject();
                    var (response, note) = Run(device, data);
                    var reply = Answer(new JsonObject { ["responseData"] = response.ToJsonString() });
                    reply.Note = note;
                    return Task.FromResult(reply);
                }
            }
            return Task.FromResult(Answer(null, -20103, "Method not found"));
        }

        /// <summary>Does the device's own commands of one request; the answer holds each with err_code, as the device gives it.</summary>
        static (JsonObject, string) Run(JsonObject device, JsonObject data)
        {
            var response = new JsonObject();
            var notes = new List<string>();
            foreach (var module in data.Where(m => m.Key != "context"))
            {
                var answers = new JsonObject();
                response[module.Key] = answers;
                foreach (var command in module.Value.AsObject())
                {
                    var args = command.Value.AsObject();
                    switch (module.Key + "." + command.Key)
                    {
                        case "system.get_sysinfo":
                            var info = device.DeepClone().AsObject();
                            info["err_code"] = 0;
                            answers[command.Key] = info;
                            continue;
                        case "system.set_relay_state":
                            var children = data["context"]?["child_ids"]?.AsArray().Select(c => (string)c).ToList();
                            if (children == null)
                                device["relay_state"] = (int)args["state"];
                            foreach (var child in device["children"]?.AsArray().Where(c => children == null || children.Contains((string)c["id"])) ?? Enumerable.Empty<JsonNode>())
                                child["state"] = (int)args["state"];
                            notes.Add($"{device["alias"]} {(children == null ? "" : string.Join(",", children) + " ")}relay_state {args["state"]}");
                            break;
                        case "smartlife.iot.smartbulb.lightingservice.transition_light_state":
                            var light = device["light_state"].AsObject();
                            foreach (var field in args.Where(f => light.ContainsKey(f.Key)).ToList())
                                light[field.Key] = field.Value.DeepClone();
                            notes.Add($"{device["alias"]} light_state {args.ToJsonString()}");
                            break;
                        case "smartlife.iot.dimmer.set_brightness":
                            device["brightness"] = (int)args["brightness"];
                            notes.Add($"{device["alias"]} brightness {args["brightness"]}");
                            break;
                        default:
                            answers[command.Key] = new JsonObject { ["err_code"] = -2, ["err_msg"] = "member not support" };
                            continue;
                    }
                    answers[command.Key] = new JsonObject { ["err_code"] = 0 };
                }
            }
            return (response, notes.Count > 0 ? string.Join("; ", notes) : null);
        }
    }
}
