using System.Collections.Generic;
using System.Linq;
using AlveMex.Objects;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Names of the thermostat presets shown to the user (hold activities).
    /// </summary>
    internal static class NetatmoStrings
    {
        public const string Away = "Away";
        public const string FrostGuard = "Frost Guard";
        public const string Schedule = "Schedule";
        public const string ManualBoost = "Manual";
    }

    /// <summary>
    /// The answer of /api/homesdata: the account's e-mail and its homes.
    /// </summary>
    internal class NetatmoHomesData
    {
        public string Email { get; }
        public NetatmoHomeData[] Homes { get; }

        public NetatmoHomesData(JObject json)
        {
            Email = (string)json["body"]?["user"]?["email"];
            Homes = (json["body"]?["homes"] as JArray)?.Select(x => new NetatmoHomeData((JObject)x)).ToArray();
        }
    }

    internal class NetatmoModuleData
    {
        public string Id { get; }
        public string Type { get; }
        public string Name { get; }
        public string RoomId { get; }

        public NetatmoModuleData(JObject json)
        {
            Id = (string)json["id"];
            Type = (string)json["type"];
            Name = (string)json["name"];
            RoomId = (string)json["room_id"];
        }
    }

    internal class NetatmoRoomData
    {
        public string Id { get; }
        public string Name { get; }

        public NetatmoRoomData(JObject json)
        {
            Id = (string)json["id"];
            Name = (string)json["name"];
        }
    }

    /// <summary>
    /// A heating schedule: its zones (comfort, night ... with a temperature per room), the away
    /// and frost guard temperatures, and the weekly timetable whose periods are named by zone id
    /// and start m_offset minutes into the week.
    /// </summary>
    internal class NetatmoScheduleData
    {
        public NetatmoZoneData[] Zones { get; }
        public double AwayTemp { get; }
        public double FrostGuardTemp { get; }
        public Schedule Timetable { get; }

        public NetatmoScheduleData(JObject json)
        {
            Zones = (json["zones"] as JArray)?.Select(x => new NetatmoZoneData((JObject)x)).ToArray() ?? new NetatmoZoneData[0];
            AwayTemp = (double?)json["away_temp"] ?? 0d;
            FrostGuardTemp = (double?)json["hg_temp"] ?? 0d;
            Timetable = new Schedule((json["timetable"] as JArray)?.Select(x => new SchedulePeriod
            {
                Name = (string)x["zone_id"],
                MOffset = (int?)x["m_offset"] ?? 0
            }) ?? Enumerable.Empty<SchedulePeriod>());
        }
    }

    internal class NetatmoZoneData
    {
        public int Id { get; }
        public string Name { get; }
        public Dictionary<string, double> RoomTemperatures { get; }

        public NetatmoZoneData(JObject json)
        {
            Id = (int?)json["id"] ?? 0;
            Name = (string)json["name"];
            RoomTemperatures = (json["rooms_temp"] as JArray)?.OfType<JObject>()
                .Where(x => x["room_id"] != null && x["temp"] != null)
                .GroupBy(x => (string)x["room_id"])
                .ToDictionary(x => x.Key, x => (double)x.First()["temp"]) ?? new Dictionary<string, double>();
        }
    }
}
