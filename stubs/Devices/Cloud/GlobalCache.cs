// Stand-in for Global Caché's IR database (irdb.globalcache.com:8081): the sign-in of its account (an API key), its
// brands, their device types and models, and each model's codeset: NEC codes (the model's address, one command number a
// function) written in the iTach's sendir form.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace AlveMex.Devices
{
    sealed class GlobalCache : CloudVendor
    {
        const string Account = "remoteuser";
        readonly HashSet<string> signedOut = new HashSet<string>();

        // brand → type → models (id, name, NEC address)
        static readonly Dictionary<string, Dictionary<string, (string Id, string Name, int Address)[]>> brands = new Dictionary<string, Dictionary<string, (string, string, int)[]>>
        {
            ["Denon"] = new Dictionary<string, (string, string, int)[]> { ["Receiver/Preamp"] = new[] { ("2101", "AVR-X1600H", 0x2A) } },
            ["LG"] = new Dictionary<string, (string, string, int)[]> { ["TV"] = new[] { ("3101", "OLED55C1", 0x04), ("3102", "43UP7000", 0x04) }, ["Blu Ray"] = new[] { ("3201", "BP350", 0x2D) } },
            ["Panasonic"] = new Dictionary<string, (string, string, int)[]> { ["TV"] = new[] { ("4101", "TX-55HZ1000", 0x80) } },
            ["Samsung"] = new Dictionary<string, (string, string, int)[]> { ["TV"] = new[] { ("5101", "UE55TU7100", 0x07) }, ["Soundbar"] = new[] { ("5201", "HW-Q60T", 0x2C) } },
            ["Sony"] = new Dictionary<string, (string, string, int)[]> { ["TV"] = new[] { ("6101", "KD-55X80J", 0x01) }, ["Blu Ray"] = new[] { ("6201", "UBP-X700", 0x1A) } },
            ["Yamaha"] = new Dictionary<string, (string, string, int)[]> { ["Receiver/Preamp"] = new[] { ("7101", "RX-V685", 0x7A) } },
        };

        // type → functions (name, NEC command)
        static readonly Dictionary<string, (string, int)[]> functions = new Dictionary<string, (string, int)[]>
        {
            ["TV"] = new[] { ("POWER ON", 0x08), ("POWER OFF", 0x09), ("VOLUME UP", 0x02), ("VOLUME DOWN", 0x03), ("MUTE TOGGLE", 0x0B), ("CHANNEL UP", 0x00), ("CHANNEL DOWN", 0x01), ("CURSOR UP", 0x40), ("CURSOR DOWN", 0x41), ("CURSOR ENTER", 0x44), ("DIGIT 1", 0x11), ("DIGIT 2", 0x12) },
            ["Blu Ray"] = new[] { ("POWER TOGGLE", 0x30), ("PLAY PAUSE TOGGLE", 0x31), ("STOP", 0x32), ("NEXT", 0x33), ("PREVIOUS", 0x34), ("MENU MAIN", 0x35) },
            ["Receiver/Preamp"] = new[] { ("POWER ON", 0x1D), ("POWER OFF", 0x1E), ("VOLUME UP", 0x1A), ("VOLUME DOWN", 0x1B), ("MUTE TOGGLE", 0x1C) },
            ["Soundbar"] = new[] { ("POWER TOGGLE", 0x10), ("VOLUME UP", 0x11), ("VOLUME DOWN", 0x12), ("MUTE TOGGLE", 0x13) },
        };

        public override string[] Hosts => new[] { "irdb.globalcache.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            string path = "/" + request.Path.TrimStart('/');
            if (request.Method == "POST" && path == "/api/account/login")
            {
                // The account is the one the app names; its password arrives as the placeholder.
                if ((string)request.Json?["Email"] != Account)
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["Status"] = "failed", ["Message"] = "Invalid email or password." }));
                return Task.FromResult(CloudReply.Json(new JsonObject { ["Status"] = "success", ["Account"] = new JsonObject { ["Email"] = Account, ["ApiKey"] = Issue("key-") } }));
            }
            lock (Gate)
                if (!Valid(request.Arg("apikey")) || signedOut.Contains(request.Arg("apikey")))
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["Message"] = "Invalid API key." }, 401));
            if (request.Method == "POST" && path.EndsWith("/account/logout"))
            {
                lock (Gate)
                    signedOut.Add(request.Arg("apikey"));
                return Task.FromResult(CloudReply.Json(new JsonObject { ["Status"] = "success" }));
            }
            string[] parts = path.Trim('/').Split('/').Select(Unescape).ToArray();
            if (request.Method != "GET" || parts[0] != "api")
                return Task.FromResult<CloudReply>(null);
            if (parts.Length == 2 && parts[1] == "brands")
                return Task.FromResult(CloudReply.Json(new JsonArray(brands.Keys.Select(b => (JsonNode)new JsonObject { ["Name"] = b }).ToArray())));
            if (parts.Length >= 4 && parts[1] == "brands" && brands.TryGetValue(parts[2], out var types) && parts[3] == "types")
            {
                if (parts.Length == 4)
                    return Task.FromResult(CloudReply.Json(new JsonArray(types.Keys.Select(t => (JsonNode)new JsonObject { ["Type"] = t }).ToArray())));
                if (parts.Length == 6 && parts[5] == "models" && types.TryGetValue(parts[4], out var models))
                    return Task.FromResult(CloudReply.Json(new JsonArray(models.Select(m => (JsonNode)new JsonObject { ["ID"] = m.Id, ["Name"] = m.Name }).ToArray())));
            }
            if (parts.Length == 3 && parts[1] == "codesets")
            {
                var found = brands.Values.SelectMany(t => t.SelectMany(x => x.Value.Select(m => (Type: x.Key, Model: m)))).FirstOrDefault(x => x.Model.Id == parts[2]);
                if (found.Model.Id == null)
                    return Task.FromResult(CloudReply.Json(new JsonObject { ["Message"] = "No codeset " + parts[2] + "." }));
                var reply = CloudReply.Json(new JsonArray(functions[found.Type].Select(f => (JsonNode)new JsonObject { ["Function"] = f.Item1, ["Code1"] = Nec(found.Model.Address, f.Item2) }).ToArray()));
                reply.Note = $"codeset {found.Model.Name}: {functions[found.Type].Length} functions";
                return Task.FromResult(reply);
            }
            return Task.FromResult<CloudReply>(null);
        }

        /// <summary>The app's escapes of reserved characters in a path part ("Receiver/Preamp" is "ReceiverxfslxPreamp").</summary>
        static string Unescape(string part) => HttpUtility.UrlDecode(part).Replace("xampx", "&").Replace("xfslx", "/").Replace("xgtx", ">").Replace("xltx", "<")
            .Replace("xcolx", ":").Replace("xquex", "?").Replace("xmodx", "%").Replace("xaddx", "+");

        /// <summary>
        /// An NEC frame at 38 kHz in carrier periods: 9 ms mark, 4.5 ms space, then address, its inverse, command, its
        /// inverse, least significant bit first (0 = 560 µs mark and space, 1 = 560 µs mark, 1690 µs space), a stop mark
        /// and the gap to 108 ms.
        /// </summary>
        static string Nec(int address, int command)
        {
            var code = new StringBuilder("sendir,1:1,1,38000,1,1,342,171");
            int used = 342 + 171;
            foreach (int value in new[] { address, ~address & 0xFF, command, ~command & 0xFF })
                for (int bit = 0; bit < 8; bit++)
                {
                    int space = (value >> bit & 1) == 1 ? 64 : 21;
                    code.Append(",21,").Append(space);
                    used += 21 + space;
                }
            code.Append(",21,").Append(4104 - used - 21);
            return code.ToString();
        }
    }
}
