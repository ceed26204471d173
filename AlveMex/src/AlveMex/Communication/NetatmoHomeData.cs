/*
 * Parses one home's JSON object into a snapshot: its id, rooms, modules, default setpoint
 * duration, thermostat mode, mode end time and one schedule. The constructor reads these keys in
 * that order and picks the schedule last, through FindSelectedSchedule, from the same object. Each
 * room, module and the chosen schedule is wrapped in its own data class built from its JSON
 * element. Only the mode and its end time stay settable after construction.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication;

internal sealed class NetatmoHomeData
{
    private readonly string id;
    private readonly int setpointDefaultDuration;
    private readonly NetatmoModuleData[] modules;
    private readonly NetatmoRoomData[] rooms;
    private readonly NetatmoScheduleData activeSchedule;
    private string thermMode;
    private long thermModeEndTime;
    internal NetatmoHomeData(JObject data)
    {
        this.id = (string)data["id"];
        JArray roomArray = data["rooms"] as JArray;
        // A missing or non-array "rooms" leaves Rooms null rather than empty, and every element
        // must be an object or the cast throws; modules below follow the same rule.
        this.rooms = roomArray == null ? null : roomArray.Select(a => new NetatmoRoomData((JObject)a)).ToArray();
        JArray moduleArray = data["modules"] as JArray;
        this.modules = moduleArray == null ? null : moduleArray.Select(a => new NetatmoModuleData((JObject)a)).ToArray();
        // This key gets no fallback, unlike the end time below.
        this.setpointDefaultDuration = (int)data["therm_setpoint_default_duration"];
        this.ThermMode = (string)data["therm_mode"];
        JToken endTime = data["therm_mode_endtime"];
        // Only numeric tokens count, so a missing, null or string end time is stored as 0.
        if (endTime != null && (endTime.Type == JTokenType.Integer || endTime.Type == JTokenType.Float))
        {
            this.ThermModeEndTime = (long)endTime;
        }
        else
        {
            this.ThermModeEndTime = 0;
        }
        JObject schedule = this.FindSelectedSchedule(data);
        if (schedule != null)
        {
            this.activeSchedule = new NetatmoScheduleData(schedule);
        }
    }

    internal string Id => this.id;
    internal int DefaultDuration => this.setpointDefaultDuration;
    internal NetatmoModuleData[] Modules => this.modules;
    internal NetatmoRoomData[] Rooms => this.rooms;
    internal NetatmoScheduleData SelectedSchedule => this.activeSchedule;
    internal string ThermMode { get => this.thermMode; set => this.thermMode = value; }
    internal long ThermModeEndTime { get => this.thermModeEndTime; set => this.thermModeEndTime = value; }

    /// <summary>
    /// Returns the first schedule whose "selected" is boolean true, else the first array element if
    /// it is an object, else null; a missing or non-array "schedules" also gives null, and a
    /// non-object element throws in the loop.
    /// </summary>
    private JObject FindSelectedSchedule(JObject data)
    {
        JArray schedules = data["schedules"] as JArray;
        if (schedules != null)
        {
            foreach (JObject schedule in schedules)
            {
                JToken selected = schedule["selected"];
                if (selected != null && selected.Type == JTokenType.Boolean && (bool)selected)
                {
                    return schedule;
                }
            }
            return schedules.FirstOrDefault() as JObject;
        }
        return null;
    }
}
