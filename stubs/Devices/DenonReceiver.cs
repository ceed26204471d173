// Stand-in for a Denon/Marantz receiver's web interface on 127.0.0.1: AppCommand.xml status queries, formiPhoneAppDirect.xml commands and the network player's list; three zones and the network sources' lists in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlveMex.Devices
{
    /// <summary>
    /// `denon &lt;port&gt;` (the source's URI http://127.0.0.1:&lt;port&gt;): zones 1 to 3 with power, volume
    /// (dB), mute and input; the inputs CD, TUNER, NET, IRADIO (nine stations) and SERVER (a folder
    /// "Music" of two songs). The network player shows seven lines of the chosen source's list with
    /// the cursor on the first; a line scroll moves the cursor, CurRight opens a folder or plays an
    /// entry, NS92 goes back.
    /// </summary>
    sealed class DenonReceiver
    {
        sealed class Zone
        {
            public string Power = "OFF", Mute = "off", Source = "CD";
            public double Volume = -40;
        }

        static readonly (string Code, string Name, string Rename, bool Use)[] inputs =
        {
            ("PHONO", "PHONO", "Phono", false), ("CD", "CD", "CD Player", true), ("TUNER", "TUNER", "Tuner", true),
            ("NET", "NETWORK", "Network", true), ("IRADIO", "IRADIO", "Internet Radio", true), ("SERVER", "SERVER", "Media Server", true),
        };
        // Each list by source and path: entries with their kind, "d" a folder, "p" playable.
        static readonly Dictionary<string, (string Text, string Kind)[]> lists = new Dictionary<string, (string, string)[]>
        {
            ["IRADIO"] = new[] { "Jazz", "News", "Rock", "Classic", "Pop", "Talk", "Folk", "Blues", "Soul" }.Select(x => (x + " Radio", "p")).ToArray(),
            ["SERVER"] = new[] { ("Music", "d") },
            ["SERVER/Music"] = new[] { ("First Song", "p"), ("Second Song", "p") },
        };

        readonly object gate = new object();
        readonly Zone[] zones = { new Zone { Power = "ON" }, new Zone(), new Zone() };
        string surround = "STEREO";
        // The network player: its source, the folders opened, the cursor's index, and what plays.
        string netSource = "NET", playing = "", playStatus = "Stop";
        readonly List<string> path = new List<string>();
        int cursor;
        bool playScreen;

        public static Task RunAsync(int port, CancellationToken cancellationToken)
        {
            Console.WriteLine($"denon receiver on http://127.0.0.1:{port}/");
            var receiver = new DenonReceiver();
            return Http.Serve(port, receiver.Handle, cancellationToken);
        }

        async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string reply = "";
            string body = request.HasEntityBody ? await new StreamReader(request.InputStream).ReadToEndAsync() : null;
            lock (gate)
            {
                switch (request.Url.AbsolutePath)
                {
                    case "/goform/AppCommand.xml" when body != null:
                        reply = AppCommand(XDocument.Parse(body).Root);
                        break;
                    case "/goform/formiPhoneAppDirect.xml":
                        Direct(Uri.UnescapeDataString(request.Url.Query.TrimStart('?')));
                        break;
                    case "/goform/formiPhoneAppNetAudioCommand.xml" when request.Url.Query == "?CurRight":
                        Console.WriteLine("CurRight");
                        Enter();
                        break;
                    default:
                        Console.WriteLine("not found: " + request.Url.PathAndQuery);
                        reply = null;
                        break;
                }
            }
            await Http.Reply(context.Response, reply == null ? 404 : 200, reply ?? "");
        }

        /// <summary>One answer element a command, in the order asked; a Set command answers empty.</summary>
        string AppCommand(XElement tx)
        {
            var answer = new XElement("rx");
            foreach (var cmd in tx.Elements("cmd"))
            {
                // A command's arguments are the elements after it, up to the next command.
                var args = cmd.ElementsAfterSelf().TakeWhile(x => x.Name != "cmd").ToDictionary(x => x.Name.LocalName, x => x.Value);
                Console.WriteLine("AppCommand " + cmd.Value + string.Concat(args.Select(x => $" {x.Key}={x.Value}")));
                answer.Add(new XElement("cmd", Status(cmd.Value, args)));
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + answer;
        }

        IEnumerable<object> Status(string command, Dictionary<string, string> args)
        {
            IEnumerable<XElement> ForZones(Func<Zone, object> content) => zones.Select((z, i) => new XElement("zone" + (i + 1), content(z)));
            switch (command)
            {
                case "GetAllZonePowerStatus": return ForZones(z => z.Power);
                case "GetAllZoneVolume": return ForZones(z => new XElement("volume", z.Volume.ToString("0.0", CultureInfo.InvariantCulture)));
                case "GetAllZoneMuteStatus": return ForZones(z => z.Mute);
                case "GetAllZoneSource": return ForZones(z => new XElement("source", z.Source));
                case "GetSurroundModeStatus": return new[] { new XElement("surround", surround) };
                case "GetTunerStatus": return new[] { new XElement("band", "FM"), new XElement("frequency", "98.10"), new XElement("automanual", "AUTO") };
                case "GetTunerPresetList":
                    return new[] { new XElement("presetlist", new XElement("preset", new XElement("number", "01"), new XElement("name", "FM 98.10"))) };
                case "GetDeletedSource":
                    return new[] { new XElement("functiondelete", inputs.Select(x => new XElement("list", new XElement("name", x.Name), new XElement("FuncName", x.Code), new XElement("use", x.Use ? 1 : 0)))) };
                case "GetRenameSource":
                    return new[] { new XElement("functionrename", inputs.Select(x => new XElement("list", new XElement("name", x.Name), new XElement("rename", x.Rename)))) };
                case "GetNetAudioStatus": return NetAudioStatus();
                case "SetNetAudioLineScroll":
                    // Direction 0 moves down the list, 1 up.
                    int distance = int.Parse(args["value"]) * (args["direction"] == "1" ? -1 : 1);
                    cursor = Math.Clamp(cursor + distance, 0, Math.Max(List().Length - 1, 0));
                    return Array.Empty<object>();
                case "SetNetAudio":
                    if (args.GetValueOrDefault("value") == "stop")
                        playStatus = "Stop";
                    return Array.Empty<object>();
                default:
                    return Array.Empty<object>();
            }
        }

        (string Text, string Kind)[] List() => lists.GetValueOrDefault(string.Join("/", new[] { netSource }.Concat(path)), Array.Empty<(string, string)>());

        IEnumerable<object> NetAudioStatus()
        {
            var list = List();
            var status = new List<object>();
            for (int line = 0; line < 7; line++)
            {
                int index = cursor + line;
                var entry = index < list.Length ? list[index] : ("", "");
                // The cursor's line carries the selected flag ("ds" a folder, "ps" playable).
                string flag = line == 0 ? entry.Item2 + "s" : entry.Item2;
                status.Add(new XElement("text", new XAttribute("id", "line" + line), new XAttribute("flag", flag), entry.Item1));
            }
            status.Add(new XElement("listposition", list.Length == 0 ? 0 : cursor + 1));
            status.Add(new XElement("listmax", list.Length));
            status.Add(new XElement("type", playScreen ? "play" : "browse"));
            status.Add(new XElement("playstatus", playStatus));
            status.Add(new XElement("playcontents", netSource));
            status.Add(new XElement("repeat", "Off"));
            status.Add(new XElement("shuffle", "Off"));
            status.Add(new XElement("text", new XAttribute("id", "scrid"), netSource + "." + (path.Count + 1)));
            status.Add(new XElement("text", new XAttribute("id", "title"), path.Count > 0 ? path.Last() : inputs.FirstOrDefault(x => x.Code == netSource).Rename));
            status.Add(new XElement("text", new XAttribute("id", "track"), playing));
            status.Add(new XElement("text", new XAttribute("id", "artist"), ""));
            status.Add(new XElement("text", new XAttribute("id", "album"), ""));
            status.Add(new XElement("text", new XAttribute("id", "albart"), "no"));
            return status;
        }

        /// <summary>CurRight: the cursor's folder opens, its playable entry plays.</summary>
        void Enter()
        {
            var list = List();
            if (cursor >= list.Length)
                return;
            if (list[cursor].Kind == "d")
            {
                path.Add(list[cursor].Text);
                cursor = 0;
            }
            else
            {
                playing = list[cursor].Text;
                playStatus = "Play";
                playScreen = true;
                Console.WriteLine("plays " + playing);
            }
        }

        /// <summary>The receiver's command strings (PWON, MV45, MUON, SIIRADIO, Z2ON, NS92 ...).</summary>
        void Direct(string command)
        {
            Console.WriteLine(command);
            var zone = zones[0];
            if (command.StartsWith("Z2") || command.StartsWith("Z3"))
            {
                zone = zones[command[1] - '1'];
                command = command.Substring(2);
                if (command == "ON" || command == "OFF")
                    zone.Power = command;
                else if (command.StartsWith("MU"))
                    zone.Mute = command.Substring(2).ToLower();
                else if (command.All(char.IsDigit))
                    zone.Volume = int.Parse(command) - 80;
                else if (inputs.Any(x => x.Code == command))
                    Select(zone, command);
                return;
            }
            if (command == "PWON" || command == "ZMON")
                zone.Power = "ON";
            else if (command == "PWSTANDBY" || command == "ZMOFF")
                zone.Power = "OFF";
            else if (command.StartsWith("MU"))
                zone.Mute = command.Substring(2).ToLower();
            else if (command.StartsWith("MV") && command.Skip(2).All(char.IsDigit))
                zone.Volume = (command.Length == 5 ? int.Parse(command.Substring(2, 2)) + 0.5 : int.Parse(command.Substring(2))) - 80;
            else if (command.StartsWith("MS"))
                surround = command.Substring(2);
            else if (command.StartsWith("SI"))
                Select(zone, command.Substring(2));
            else if (command == "NS92")
            {
                // Back: from the play screen to the list, else up one folder.
                if (playScreen)
                    playScreen = false;
                else if (path.Count > 0)
                {
                    path.RemoveAt(path.Count - 1);
                    cursor = 0;
                }
            }
            else if (command == "NS9A" || command == "NS9B" || command == "NS9C")
                playStatus = command == "NS9A" ? "Play" : command == "NS9B" ? "Pause" : "Stop";
        }

        /// <summary>A network source becomes the network player's, at the top of its list.</summary>
        void Select(Zone zone, string source)
        {
            zone.Source = source;
            if (lists.Keys.Any(x => x.Split('/')[0] == source) || source == "NET")
            {
                netSource = source;
                path.Clear();
                cursor = 0;
                playScreen = false;
            }
        }
    }
}
