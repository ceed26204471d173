using System;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// Snapshot of one home parsed from JSON: rooms, modules, thermostat mode and the selected
/// schedule.
/// </summary>
internal sealed class HomeInfo
{
    private readonly string id;
    private readonly int setpointDefaultDuration;
    private readonly Module[] modules;
    private readonly JsonIdentity[] rooms;
    private readonly ActiveSchedule activeSchedule;
    private string thermMode;
    private long thermModeEndTime;
    internal HomeInfo(JObject data)
    {
        this.id = (string)data["id"];
        JArray roomArray = data["rooms"] as JArray;
        // A missing rooms or modules array leaves the field null, not empty.
        this.rooms = roomArray == null ? null : roomArray.Select(a => new JsonIdentity((JObject)a)).ToArray();
        JArray moduleArray = data["modules"] as JArray;
        this.modules = moduleArray == null ? null : moduleArray.Select(a => new Module((JObject)a)).ToArray();
        // Throws if the default setpoint duration is absent, because the explicit int conversion
        // cannot take null.
        this.setpointDefaultDuration = (int)data["therm_setpoint_default_duration"];
        this.SetThermMode((string)data["therm_mode"]);
        JToken endTime = data["therm_mode_endtime"];
        // A non-numeric or missing end time is stored as 0.
        if (endTime != null && (endTime.Type == JTokenType.Integer || endTime.Type == JTokenType.Float))
        {
            this.SetThermModeEndTime((long)endTime);
        }
        else
        {
            this.SetThermModeEndTime(0);
        }
        JObject schedule = this.FindSelectedSchedule(data);
        if (schedule != null)
        {
            this.activeSchedule = new ActiveSchedule(schedule);
        }
    }

    internal string GetId() => this.id;
    internal int GetSetpointDefaultDuration() => this.setpointDefaultDuration;
    internal Module[] GetModules() => this.modules;
    internal JsonIdentity[] GetRooms() => this.rooms;
    internal ActiveSchedule GetActiveSchedule() => this.activeSchedule;
    internal string GetThermMode() => this.thermMode;
    internal void SetThermMode(string value) => this.thermMode = value;
    internal long GetThermModeEndTime() => this.thermModeEndTime;
    internal void SetThermModeEndTime(long value) => this.thermModeEndTime = value;

    /// <summary>
    /// Returns the first schedule flagged selected, otherwise the first schedule, otherwise null.
    /// An empty array gives null.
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
