// Stand-in for a Hubitat hub's Maker API app: /apps/api/<appId>/devices[/all|/<id>[/events|/<command>[/<argument>]]]?access_token=<token> on 127.0.0.1, device states in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    static class HubitatHub
    {
        class HubDevice
        {
            public string Id, Label, Type;
            public string[] Capabilities, Commands;
            public Dictionary<string, object> Attributes;
            public List<(string Name, string Value, DateTime Date)> Events = new List<(string, string, DateTime)>();
        }

        static readonly object gate = new object();
        static readonly List<HubDevice> devices = new List<HubDevice>
        {
            new HubDevice { Id = "1", Label = "Lamp", Type = "Generic Zigbee Bulb", Capabilities = new[] { "Switch", "SwitchLevel", "Refresh" },
                Commands = new[] { "on", "off", "setLevel", "refresh" }, Attributes = new Dictionary<string, object> { ["switch"] = "off", ["level"] = 100 } },
            new HubDevice { Id = "2", Label = "Front Door", Type = "Generic Z-Wave Lock", Capabilities = new[] { "Lock", "Battery" },
                Commands = new[] { "lock", "unlock" }, Attributes = new Dictionary<string, object> { ["lock"] = "locked", ["battery"] = 87 } },
            new HubDevice { Id = "3", Label = "Hall Sensor", Type = "Generic Zigbee Motion Sensor", Capabilities = new[] { "MotionSensor", "TemperatureMeasurement" },
                Commands = new string[0], Attributes = new Dictionary<string, object> { ["motion"] = "inactive", ["temperature"] = 21.5 } },
        };

        public static async Task RunAsync(int port, string appId, string token, CancellationToken cancellationToken)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"hubitat maker api on http://127.0.0.1:{port}/apps/api/{appId}/ (access_token {token})");
            using (cancellationToken.Register(() => listener.Stop()))
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch when (cancellationToken.IsCancellationRequested) { break; }
                    _ = Task.Run(() => Handle(context, appId, token));
                }
            }
        }

        static async Task Handle(HttpListenerContext context, string appId, string token)
        {
            string prefix = $"/apps/api/{appId}/";
            string path = context.Request.Url.AbsolutePath;
            int status = 200;
            JsonNode answer;
            lock (gate)
            {
                if (context.Request.QueryString["access_token"] != token)
                {
                    status = 401;
                    answer = new JsonObject { ["error"] = true, ["type"] = "AccessDenied" };
                }
                else if (!path.StartsWith(prefix))
                {
                    status = 404;
                    answer = new JsonObject { ["error"] = "no such app" };
                }
                else
                {
                    answer = Answer(path.Substring(prefix.Length).Split('/').Select(Uri.UnescapeDataString).ToArray(), ref status);
                }
            }
            Console.WriteLine($"{context.Request.HttpMethod} {path} -> {status}");
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static JsonNode Answer(string[] parts, ref int status)
        {
            if (parts.Length == 1 && parts[0] == "devices")
                return new JsonArray(devices.Select(d => (JsonNode)new JsonObject { ["id"] = d.Id, ["name"] = d.Type, ["label"] = d.Label }).ToArray());
            if (parts.Length == 2 && parts[1] == "all")
                return new JsonArray(devices.Select(d => (JsonNode)new JsonObject
                {
                    ["id"] = d.Id, ["name"] = d.Type, ["label"] = d.Label, ["type"] = d.Type,
                    ["capabilities"] = new JsonArray(d.Capabilities.Select(c => (JsonNode)c).ToArray()),
                    ["attributes"] = new JsonObject(d.Attributes.Select(a => new KeyValuePair<string, JsonNode>(a.Key, JsonValue.Create(a.Value)))),
                    ["commands"] = new JsonArray(d.Commands.Select(c => (JsonNode)c).ToArray())
                }).ToArray());

            var device = parts.Length >= 2 ? devices.FirstOrDefault(d => d.Id == parts[1]) : null;
            if (device == null)
            {
                status = 404;
                return new JsonObject { ["error"] = "no such device" };
            }
            if (parts.Length == 3 && parts[2] == "events")
                return new JsonArray(device.Events.AsEnumerable().Reverse().Select(e => (JsonNode)new JsonObject { ["name"] = e.Name, ["value"] = e.Value, ["date"] = e.Date.ToString("o") }).ToArray());
            if (parts.Length >= 3)
            {
                if (!device.Commands.Contains(parts[2]))
                {
                    status = 400;
                    return new JsonObject { ["error"] = "unsupported command " + parts[2] };
                }
                Run(device, parts[2], parts.Length > 3 ? parts[3] : null);
            }
            return new JsonObject
            {
                ["id"] = device.Id, ["name"] = device.Type, ["label"] = device.Label,
                ["attributes"] = new JsonArray(device.Attributes.Select(a => (JsonNode)new JsonObject
                    { ["name"] = a.Key, ["currentValue"] = JsonValue.Create(a.Value), ["dataType"] = a.Value is string ? "ENUM" : "NUMBER" }).ToArray()),
                ["capabilities"] = new JsonArray(device.Capabilities.Select(c => (JsonNode)c).ToArray()),
                ["commands"] = new JsonArray(device.Commands.Select(c => (JsonNode)c).ToArray())
            };
        }

        /// <summary>
        /// on/off set "switch", lock/unlock set "lock"; set<Name>/<value> sets attribute <name> (a
        /// level above 0 also switches on).
        /// </summary>
        static void Run(HubDevice device, string command, string argument)
        {
            switch (command)
            {
                case "on": case "off": Set(device, "switch", command); break;
                case "lock": Set(device, "lock", "locked"); break;
                case "unlock": Set(device, "lock", "unlocked"); break;
                case "refresh": break;
                default:
                    if (command.StartsWith("set") && argument != null)
                    {
                        string name = char.ToLowerInvariant(command[3]) + command.Substring(4);
                        Set(device, name, double.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double number) ? number : argument);
                        if (name == "level" && number > 0)
                            Set(device, "switch", "on");
                    }
                    break;
            }
        }

        static void Set(HubDevice device, string name, object value)
        {
            device.Attributes[name] = value;
            device.Events.Add((name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), DateTime.UtcNow));
            Console.WriteLine($"device {device.Id} ({device.Label}): {name} = {value}");
        }
    }
}
