// Stand-in for a HomeSeer server's JSON interface on 127.0.0.1: /JSON?request=getstatus|controldevicebyvalue|controldevicebylabel|runevent[&user=&pass=], devices in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    static class HomeSeerServer
    {
        class HsDevice
        {
            public int Ref;
            public string Name, Status, Image;
            public double Value;
            public DateTime LastChange = DateTime.UtcNow;
        }

        internal static readonly object gate = new object();
        static readonly List<HsDevice> devices = new List<HsDevice>
        {
            new HsDevice { Ref = 101, Name = "Lamp", Value = 0, Status = "Off", Image = "/images/HomeSeer/status/off.gif" },
            new HsDevice { Ref = 102, Name = "Temperature", Value = 21.5, Status = "21.5 C", Image = "/images/HomeSeer/status/thermometer.png" },
        };
        static readonly Dictionary<int, string> events = new Dictionary<int, string> { [1] = "Good Night" };

        /// <summary>With a user, every request must carry it and its password.</summary>
        public static Task RunAsync(int port, string user, string password, CancellationToken cancellationToken)
        {
            Console.WriteLine($"homeseer json on http://127.0.0.1:{port}/JSON" + (user != null ? $" (user {user})" : ""));
            return Http.Serve(port, context => Handle(context, user, password), cancellationToken);
        }

        static Task Handle(HttpListenerContext context, string user, string password)
        {
            var query = context.Request.QueryString;
            JsonObject answer;
            lock (gate)
            {
                if (context.Request.Url.AbsolutePath != "/JSON")
                    answer = new JsonObject { ["Response"] = "Error, bad request" };
                else if (user != null && (query["user"] != user || query["pass"] != password))
                    answer = new JsonObject { ["Response"] = "error, invalid user or password" };
                else
                    answer = Answer(query);
            }
            Console.WriteLine($"{context.Request.Url.Query} -> {answer["Response"] ?? "status"}");
            return Http.Reply(context.Response, 200, answer.ToJsonString(), "application/json");
        }

        internal static JsonObject Answer(System.Collections.Specialized.NameValueCollection query)
        {
            int.TryParse(query["ref"], out int reference);
            var device = devices.FirstOrDefault(d => d.Ref == reference);
            switch (query["request"])
            {
                case "getstatus":
                    return Status(devices);
                case "controldevicebyvalue" when device != null && double.TryParse(query["value"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value):
                    Set(device, value);
                    return Status(new[] { device });
                case "controldevicebylabel" when device != null && (query["label"] == "On" || query["label"] == "Off"):
                    Set(device, query["label"] == "On" ? 100 : 0);
                    return Status(new[] { device });
                case "runevent" when int.TryParse(query["id"], out int id) && events.ContainsKey(id):
                    Console.WriteLine($"event {id} ({events[id]}) runs");
                    return new JsonObject { ["Response"] = "ok" };
                default:
                    return new JsonObject { ["Response"] = "Error, bad request" };
            }
        }

        /// <summary>A value of 0 is Off, 100 or more On, in between Dim n%.</summary>
        static void Set(HsDevice device, double value)
        {
            device.Value = value;
            device.Status = value <= 0 ? "Off" : value >= 100 ? "On" : $"Dim {value}%";
            device.Image = "/images/HomeSeer/status/" + (value <= 0 ? "off" : "on") + ".gif";
            device.LastChange = DateTime.UtcNow;
            Console.WriteLine($"device {device.Ref} ({device.Name}): {device.Status}");
        }

        static JsonObject Status(IEnumerable<HsDevice> list) => new JsonObject
        {
            ["Name"] = "HomeSeer Devices",
            ["Version"] = "1.0",
            ["Devices"] = new JsonArray(list.Select(d => (JsonNode)new JsonObject
            {
                ["ref"] = d.Ref,
                ["name"] = d.Name,
                ["location"] = "Home",
                ["value"] = d.Value,
                ["status"] = d.Status,
                ["status_image"] = d.Image,
                ["last_change"] = $"/Date({new DateTimeOffset(d.LastChange).ToUnixTimeMilliseconds()})/",
            }).ToArray())
        };
    }
}
