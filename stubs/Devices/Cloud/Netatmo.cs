// Stand-in for Netatmo's cloud (api.netatmo.com): the OAuth authorize page and token endpoint, the energy home (a
// thermostat and a radiator valve in two rooms, with a weekly schedule) with its status, a weather station with an
// outdoor module, the security home with a camera (its vpn_url, the camera's own address, is not answered: no video is
// served here), and the thermostat commands setroomthermpoint and setthermmode, which change the rooms kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Netatmo : CloudVendor
    {
        const string HomeId = "5e1a2b3c4d5e6f7a8b9c0d1e";
        const string VpnHost = "prodvpn-eu-1.netatmo.net";

        sealed class Room
        {
            public string Id, Name, Module, ModuleType;
            public double Measured, Comfort, Night;
            public string Mode = "schedule";
            public double Setpoint;
            public long EndTime;
        }

        readonly List<Room> rooms = new List<Room>
        {
            new Room { Id = "2255031728", Name = "Living Room", Module = "04:00:00:0a:1b:2c", ModuleType = "NATherm1", Measured = 20.5, Comfort = 21, Night = 17 },
            new Room { Id = "3311950622", Name = "Bedroom", Module = "09:00:00:0d:3e:4f", ModuleType = "NRV", Measured = 18.5, Comfort = 19, Night = 16 },
        };

        /// <summary>The home's mode: schedule, away or hg (frost guard).</summary>
        string thermMode = "schedule";

        public override string[] Hosts => new[] { "api.netatmo.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Method == "GET" && request.Path == "/oauth2/authorize")
                return Task.FromResult(Authorize(request));
            if (request.Method == "POST" && request.Path == "/oauth2/token")
                return Task.FromResult(Token(request));
            if (!Valid(request.Bearer))
                return Task.FromResult(CloudReply.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = 3, ["message"] = "Access token expired" } }, 403));
            lock (Gate)
            {
                switch (request.Path)
                {
                    case "/api/homesdata":
                        return Task.FromResult(Body(new JsonObject { ["homes"] = new JsonArray(HomesData()), ["user"] = new JsonObject { ["email"] = User, ["language"] = "en-US" } }));
                    case "/api/homestatus" when request.Arg("home_id") == HomeId:
                        return Task.FromResult(Body(new JsonObject { ["home"] = HomeStatus() }));
                    case "/api/getstationsdata":
                        return Task.FromResult(Body(Stations()));
                    case "/api/gethomedata":
                        return Task.FromResult(Body(SecurityHomes()));
                    case "/api/setroomthermpoint":
                        return Task.FromResult(SetRoom(request));
                    case "/api/setthermmode":
                        string mode = request.Arg("mode");
                        if (request.Arg("home_id") != HomeId || !new[] { "schedule", "away", "hg" }.Contains(mode))
                            return Task.FromResult(Error(21, "Invalid mode"));
                        thermMode = mode;
                        foreach (var room in rooms)
                            (room.Mode, room.EndTime) = (mode, 0);
                        var reply = Body(null);
                        reply.Note = "home mode " + mode;
                        return Task.FromResult(reply);
                }
            }
            return Task.FromResult<CloudReply>(null);
        }

        static CloudReply Body(JsonNode body) => CloudReply.Json(new JsonObject { ["body"] = body, ["status"] = "ok", ["time_server"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });

        static CloudReply Error(int code, string message) => CloudReply.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } }, 400);

        CloudReply SetRoom(CloudRequest request)
        {
            var room = rooms.FirstOrDefault(r => r.Id == request.Arg("room_id"));
            if (request.Arg("home_id") != HomeId || room == null)
                return Error(9, "Device not found");
            string mode = request.Arg("mode");
            if (mode == "manual")
            {
                if (!double.TryParse(request.Arg("temp"), NumberStyles.Float, CultureInfo.InvariantCulture, out double temp))
                    return Error(21, "Invalid temp");
                room.Setpoint = temp;
                room.EndTime = long.TryParse(request.Arg("endtime"), out long end) ? end : 0;
            }
            else if (mode != "home")
                return Error(21, "Invalid mode");
            // "home" hands the room back to the home's mode.
            room.Mode = mode == "home" ? thermMode : mode;
            var reply = Body(null);
            reply.Note = $"{room.Name} {mode}{(mode == "manual" ? " " + room.Setpoint.ToString(CultureInfo.InvariantCulture) : "")}";
            return reply;
        }

        /// <summary>The week of the schedule: night from 22:00, comfort from 07:00, every day (m_offset in minutes from Monday 0:00).</summary>
        static JsonArray Timetable()
        {
            var periods = new JsonArray();
            for (int day = 0; day < 7; day++)
            {
                periods.Add(new JsonObject { ["zone_id"] = 1, ["m_offset"] = day * 1440 });
                periods.Add(new JsonObject { ["zone_id"] = 0, ["m_offset"] = day * 1440 + 7 * 60 });
                periods.Add(new JsonObject { ["zone_id"] = 1, ["m_offset"] = day * 1440 + 22 * 60 });
            }
            return periods;
        }

        /// <summary>The zone the schedule has now (0 comfort, 1 night), in UTC as the timetable is read.</summary>
        static bool Comfort => DateTime.UtcNow.Hour >= 7 && DateTime.UtcNow.Hour < 22;

        JsonObject HomesData() => new JsonObject
        {
            ["id"] = HomeId,
            ["name"] = "Maison",
            ["therm_setpoint_default_duration"] = 180,
            ["therm_mode"] = thermMode,
            ["rooms"] = new JsonArray(rooms.Select(r => (JsonNode)new JsonObject { ["id"] = r.Id, ["name"] = r.Name, ["type"] = "livingroom", ["module_ids"] = new JsonArray(r.Module) }).ToArray()),
            ["modules"] = new JsonArray(new[] { (JsonNode)new JsonObject { ["id"] = "70:ee:50:1a:2b:3c", ["type"] = "NAPlug", ["name"] = "Relay" } }
                .Concat(rooms.Select(r => (JsonNode)new JsonObject { ["id"] = r.Module, ["type"] = r.ModuleType, ["name"] = r.Name + " " + r.ModuleType, ["room_id"] = r.Id, ["bridge"] = "70:ee:50:1a:2b:3c" })).ToArray()),
            ["schedules"] = new JsonArray(new JsonObject
            {
                ["id"] = "5e1a000000000000000000aa",
                ["name"] = "Standard",
                ["selected"] = true,
                ["away_temp"] = 12,
                ["hg_temp"] = 7,
                ["zones"] = new JsonArray(
                    new JsonObject { ["id"] = 0, ["name"] = "Comfort", ["type"] = 0, ["rooms_temp"] = new JsonArray(rooms.Select(r => (JsonNode)new JsonObject { ["room_id"] = r.Id, ["temp"] = r.Comfort }).ToArray()) },
                    new JsonObject { ["id"] = 1, ["name"] = "Night", ["type"] = 1, ["rooms_temp"] = new JsonArray(rooms.Select(r => (JsonNode)new JsonObject { ["room_id"] = r.Id, ["temp"] = r.Night }).ToArray()) }),
                ["timetable"] = Timetable(),
            }),
        };

        JsonObject HomeStatus() => new JsonObject
        {
            ["id"] = HomeId,
            ["modules"] = new JsonArray(rooms.Select(r => (JsonNode)new JsonObject
            {
                ["id"] = r.Module, ["type"] = r.ModuleType, ["reachable"] = true, ["battery_state"] = "high",
                ["battery_level"] = r.ModuleType == "NRV" ? 2950 : 4100,
                // The boiler heats while the thermostat's room is below its setpoint.
                ["boiler_status"] = r.ModuleType == "NATherm1" ? (JsonNode)(r.Measured < Setpoint(r)) : null,
            }).ToArray()),
            ["rooms"] = new JsonArray(rooms.Select(r => (JsonNode)new JsonObject
            {
                ["id"] = r.Id, ["reachable"] = true, ["therm_measured_temperature"] = r.Measured, ["therm_setpoint_temperature"] = Setpoint(r),
                ["therm_setpoint_mode"] = r.Mode, ["therm_setpoint_end_time"] = r.Mode == "manual" && r.EndTime > 0 ? r.EndTime : null,
            }).ToArray()),
        };

        static double Setpoint(Room room) => room.Mode switch
        {
            "manual" => room.Setpoint,
            "away" => 12,
            "hg" => 7,
            _ => Comfort ? room.Comfort : room.Night,
        };

        JsonObject Stations() => new JsonObject
        {
            ["user"] = new JsonObject { ["mail"] = User, ["administrative"] = new JsonObject { ["unit"] = 0, ["windunit"] = 0, ["pressureunit"] = 0, ["lang"] = "en-US" } },
            ["devices"] = new JsonArray(new JsonObject
            {
                ["_id"] = "70:ee:50:2c:3d:4e", ["module_name"] = "Indoor", ["station_name"] = "Maison", ["type"] = "NAMain", ["reachable"] = true, ["wifi_status"] = 52,
                ["data_type"] = new JsonArray("Temperature", "CO2", "Humidity", "Noise", "Pressure"),
                ["dashboard_data"] = new JsonObject
                {
                    ["time_utc"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["Temperature"] = 21.3, ["CO2"] = 612, ["Humidity"] = 48, ["Noise"] = 38,
                    ["Pressure"] = 1016.4, ["AbsolutePressure"] = 1004.1, ["min_temp"] = 19.8, ["max_temp"] = 21.9, ["temp_trend"] = "stable", ["pressure_trend"] = "up",
                },
                ["modules"] = new JsonArray(new JsonObject
                {
                    ["_id"] = "02:00:00:2c:5f:6a", ["module_name"] = "Garden", ["type"] = "NAModule1", ["reachable"] = true, ["rf_status"] = 71, ["battery_vp"] = 5320, ["battery_percent"] = 78,
                    ["data_type"] = new JsonArray("Temperature", "Humidity"),
                    ["dashboard_data"] = new JsonObject { ["time_utc"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["Temperature"] = 7.4, ["Humidity"] = 83, ["min_temp"] = 3.1, ["max_temp"] = 9.6, ["temp_trend"] = "down" },
                }),
            }),
        };

        JsonObject SecurityHomes() => new JsonObject
        {
            ["user"] = new JsonObject { ["mail"] = User },
            ["homes"] = new JsonArray(new JsonObject
            {
                ["id"] = HomeId,
                ["name"] = "Maison",
                ["cameras"] = new JsonArray(new JsonObject
                {
                    ["id"] = "70:ee:50:3a:4b:5c", ["type"] = "NACamera", ["name"] = "Entrance", ["status"] = "on", ["is_local"] = false,
                    ["vpn_url"] = $"https://{VpnHost}/restricted/10.255.12.34/6f1e2d3c4b5a/MTU0NDYwNDAwMDpTQTUxF7ZY,,",
                }),
                ["events"] = new JsonArray(new JsonObject
                {
                    ["id"] = "5e1a0000000000000000e001", ["type"] = "movement", ["time"] = DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds(),
                    ["camera_id"] = "70:ee:50:3a:4b:5c", ["video_id"] = "0c1d2e3f-4a5b-6c7d-8e9f-a0b1c2d3e4f5", ["message"] = "Motion detected",
                }),
            }),
        };
    }
}
