// Stand-in for a HEOS speaker's command line interface on 127.0.0.1: "heos://group/command?args" one a line, JSON replies and change events; one player, its music sources and queue in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    /// <summary>
    /// `heos &lt;port&gt;` (the source connects to 1255): the player pid 1 "Living Room". Each
    /// command is answered with {"heos":{command, result, message}, "payload"}; a change made by a
    /// command is sent as an event to every connection registered for change events.
    /// </summary>
    static class HeosSpeaker
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, string> player = new Dictionary<string, string>
        {
            ["level"] = "20", ["mute"] = "off", ["state"] = "stop", ["repeat"] = "off", ["shuffle"] = "off",
        };
        // The music sources: sid 1028 lists stations, sid 1024 a folder "Music" (cid music) of songs.
        static readonly (string Name, string Mid, string Type)[] stations = { ("Jazz Radio", "s1", "station"), ("News Radio", "s2", "station") };
        static readonly (string Name, string Mid, string Type)[] songs = { ("First Song", "m1", "song"), ("Second Song", "m2", "song") };
        static (string Song, string Station, string Type, int Sid) nowPlaying = ("First Song", "", "song", 1024);
        static readonly List<string> queue = new List<string> { "First Song" };
        static readonly List<StreamWriter> listeners = new List<StreamWriter>();

        public static async Task RunAsync(int port, CancellationToken cancellationToken)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"heos player on 127.0.0.1:{port}");
            using (cancellationToken.Register(listener.Stop))
            {
                try
                {
                    while (true)
                        _ = Serve(await listener.AcceptTcpClientAsync(cancellationToken), cancellationToken);
                }
                catch (Exception) when (cancellationToken.IsCancellationRequested)
                {
                }
            }
        }

        static async Task Serve(TcpClient client, CancellationToken cancellationToken)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream()))
            using (var writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true })
            {
                try
                {
                    string line;
                    while ((line = await reader.ReadLineAsync(cancellationToken)) != null)
                    {
                        if (!line.StartsWith("heos://"))
                            continue;
                        Console.WriteLine(line);
                        var uri = line.Substring(7).Split('?', 2);
                        var args = (uri.Length > 1 ? uri[1] : "").Split('&', StringSplitOptions.RemoveEmptyEntries)
                            .Select(x => x.Split('=', 2)).ToDictionary(x => x[0], x => x.Length > 1 ? WebUtility.UrlDecode(x[1]) : "");
                        List<string> events;
                        string reply;
                        lock (gate)
                        {
                            reply = Answer(uri[0], args, writer, out events);
                        }
                        await writer.WriteLineAsync(reply);
                        foreach (var e in events)
                            foreach (var to in Listeners())
                                await to.WriteLineAsync(Message(e.Split('?')[0], null, e.Split('?')[1], null));
                    }
                }
                catch (Exception)
                {
                }
                lock (gate)
                    listeners.Remove(writer);
            }
        }

        static StreamWriter[] Listeners()
        {
            lock (gate)
                return listeners.ToArray();
        }

        static string Message(string command, string result, string message, JsonNode payload)
        {
            var heos = new JsonObject { ["command"] = command };
            if (result != null)
                heos["result"] = result;
            heos["message"] = message;
            var json = new JsonObject { ["heos"] = heos };
            if (payload != null)
                json["payload"] = payload;
            return json.ToJsonString();
        }

        static JsonArray Items(IEnumerable<(string Name, string Mid, string Type)> items) =>
            new JsonArray(items.Select(x => (JsonNode)new JsonObject { ["name"] = x.Name, ["mid"] = x.Mid, ["type"] = x.Type, ["playable"] = "yes", ["image_url"] = "" }).ToArray());

        /// <summary>The reply to one command; the events it causes go to the listeners after it.</summary>
        static string Answer(string command, Dictionary<string, string> args, StreamWriter writer, out List<string> events)
        {
            events = new List<string>();
            string Pid() => "pid=1";
            string Ok(string message = "", JsonNode payload = null) => Message(command, "success", message, payload);
            if (args.TryGetValue("pid", out var pid) && pid != "1")
                return Message(command, "fail", "eid=2&text=ID Not Valid&pid=" + pid, null);
            switch (command)
            {
                case "player/get_players":
                    return Ok("", new JsonArray(new JsonObject { ["name"] = "Living Room", ["pid"] = 1, ["model"] = "HEOS 1", ["ip"] = "127.0.0.1" }));
                case "system/register_for_change_events":
                    if (args["enable"] == "on")
                        listeners.Add(writer);
                    else
                        listeners.Remove(writer);
                    return Ok("enable=" + args["enable"]);
                case "system/heart_beat":
                case "system/sign_in":
                    return Ok();
                case "player/get_volume":
                    return Ok($"{Pid()}&level={player["level"]}");
                case "player/get_mute":
                    return Ok($"{Pid()}&state={player["mute"]}");
                case "player/get_play_state":
                    return Ok($"{Pid()}&state={player["state"]}");
                case "player/get_play_mode":
                    return Ok($"{Pid()}&repeat={player["repeat"]}&shuffle={player["shuffle"]}");
                case "player/get_now_playing_media":
                    return Ok(Pid(), new JsonObject
                    {
                        ["type"] = nowPlaying.Type, ["song"] = nowPlaying.Song, ["station"] = nowPlaying.Station, ["album"] = "Album",
                        ["artist"] = "Artist", ["image_url"] = "", ["sid"] = nowPlaying.Sid,
                    });
                case "player/set_volume":
                case "player/set_mute":
                    player[command == "player/set_volume" ? "level" : "mute"] = args[command == "player/set_volume" ? "level" : "state"];
                    events.Add($"event/player_volume_changed?{Pid()}&level={player["level"]}&mute={player["mute"]}");
                    return Ok(Pid() + (command == "player/set_volume" ? "&level=" + args["level"] : "&state=" + args["state"]));
                case "player/set_play_state":
                    player["state"] = args["state"];
                    events.Add($"event/player_state_changed?{Pid()}&state={player["state"]}");
                    return Ok($"{Pid()}&state={args["state"]}");
                case "player/set_play_mode":
                    foreach (var mode in new[] { "repeat", "shuffle" }.Where(args.ContainsKey))
                    {
                        player[mode] = args[mode];
                        events.Add($"event/{mode}_mode_changed?{Pid()}&{mode}={args[mode]}");
                    }
                    return Ok(string.Join("&", args.Select(x => x.Key + "=" + x.Value)));
                case "player/play_next":
                case "player/play_previous":
                    int index = Math.Clamp(queue.IndexOf(nowPlaying.Song) + (command == "player/play_next" ? 1 : -1), 0, queue.Count - 1);
                    nowPlaying = (queue[index], "", "song", 1024);
                    events.Add($"event/player_now_playing_changed?{Pid()}");
                    return Ok(Pid());
                case "player/get_queue":
                    return Ok(Pid(), new JsonArray(queue.Select((x, i) => (JsonNode)new JsonObject { ["song"] = x, ["qid"] = i + 1, ["image_url"] = "" }).ToArray()));
                case "browse/get_music_sources":
                    return Ok("", new JsonArray(new JsonObject { ["name"] = "HEOS Favorites", ["sid"] = 1028, ["type"] = "heos_service" },
                        new JsonObject { ["name"] = "Local Music", ["sid"] = 1024, ["type"] = "heos_server" }));
                case "browse/browse" when args.GetValueOrDefault("sid") == "1028":
                    return Ok("sid=1028", Items(stations));
                case "browse/browse" when args.GetValueOrDefault("sid") == "1024" && !args.ContainsKey("cid"):
                    return Ok("sid=1024", new JsonArray(new JsonObject { ["name"] = "Music", ["cid"] = "music", ["type"] = "album", ["playable"] = "no" }));
                case "browse/browse" when args.GetValueOrDefault("sid") == "1024":
                    return Ok("sid=1024&cid=" + args["cid"], Items(songs));
                case "browse/play_stream" when stations.Any(x => x.Mid == args.GetValueOrDefault("mid")):
                    var station = stations.First(x => x.Mid == args["mid"]);
                    nowPlaying = ("", station.Name, "station", int.Parse(args["sid"]));
                    player["state"] = "play";
                    events.Add($"event/player_now_playing_changed?{Pid()}");
                    events.Add($"event/player_state_changed?{Pid()}&state=play");
                    return Ok(string.Join("&", args.Select(x => x.Key + "=" + x.Value)));
                default:
                    return Message(command, "fail", "eid=1&text=Unrecognized Command", null);
            }
        }
    }
}
