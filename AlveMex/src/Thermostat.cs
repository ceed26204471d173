/*
 * Abstract thermostat base that turns a weekly JSON schedule into two Schedule objects and maps
 * its mode and hold data onto named variables. LoadSchedules builds the real week from
 * dailySchedules and a default week by repeating Saturday's switchpoints on all seven days;
 * subclasses decode each point's value through ReadPointValue. ResolveHold turns a requested hold
 * into a state, value and end time, reading the loaded schedule for NextActivity, so LoadSchedules
 * must run first for that case. UpdateVariables derives the hold text, activity and end time from
 * the mode and the stored hold state, then writes them to known variable names and hands every
 * other variable to UpdateVariable.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal abstract class Thermostat : DeviceBase
{
    private static readonly bool fixedOffset;

    private string holdState;
    private DateTime? holdEndTime;
    private Schedule schedule;
    private Schedule defaultSchedule;
    private double? targetTemperature;

    public Thermostat(string id) : base(id)
    {
    }

    protected abstract object ReadPointValue(JObject point);

    internal string GetHoldState()
    {
        return this.holdState;
    }
    internal void SetHoldState(string value)
    {
        this.holdState = value;
    }

    internal DateTime? GetHoldEndTime()
    {
        return this.holdEndTime;
    }
    internal void SetHoldEndTime(DateTime? value)
    {
        this.holdEndTime = value;
    }

    protected Schedule GetSchedule()
    {
        return this.schedule;
    }
    protected void SetSchedule(Schedule value)
    {
        this.schedule = value;
    }
    protected Schedule GetDefaultSchedule()
    {
        return this.defaultSchedule;
    }
    protected void SetDefaultSchedule(Schedule value)
    {
        this.defaultSchedule = value;
    }

    internal double? GetTargetTemperature()
    {
        return this.targetTemperature;
    }
    internal void SetHoldEndTime(double? value)
    {
        this.targetTemperature = value;
    }

    /// <summary>
    /// LoadSchedules always sets both schedules, possibly with no periods, so this turns true once
    /// it has run even on empty data.
    /// </summary>
    public bool HasSchedules()
    {
        return this.GetSchedule() != null && this.GetDefaultSchedule() != null;
    }

    public virtual void OnStateChanged()
    {
    }

    public virtual void OnScheduleChanged()
    {
    }

    public virtual void OnTemperatureChanged()
    {
    }

    /// <summary>
    /// Renames two activities for display and passes the rest unchanged, e.g. "HeatingOff" becomes
    /// "Off".
    /// </summary>
    private string GetActivityName(string activity)
    {
        switch (activity)
        {
            case "AutoWithEco":
                return "Eco";
            case "HeatingOff":
                return "Off";
            default:
                return activity;
        }
    }

    /// <summary>
    /// With fixedOffset set, local time is UTC plus 60 minutes whatever the season, e.g. 10:00 UTC
    /// gives 11:00; otherwise the system time zone applies. ToUtc below undoes the same shift.
    /// </summary>
    protected DateTime ToLocal(DateTime value)
    {
        if (fixedOffset)
        {
            return DateTime.SpecifyKind(value.AddMinutes(60.0), DateTimeKind.Local);
        }
        return value.ToLocalTime();
    }
    protected DateTime ToUtc(DateTime value)
    {
        if (fixedOffset)
        {
            return DateTime.SpecifyKind(value.AddMinutes(-60.0), DateTimeKind.Utc);
        }
        return value.ToUniversalTime();
    }

    /// <summary>
    /// FollowSchedule clears the value and end time, PermanentOverride keeps the value with no end,
    /// TemporaryOverride needs a stored hold end time, and NextActivity is reported as a
    /// TemporaryOverride that ends at the schedule's next change.
    /// </summary>
    public void ResolveHold(string hold, object value, out string resolvedHold, out object resolvedValue, out DateTime? endTime)
    {
        switch (hold)
        {
            case "FollowSchedule":
                resolvedHold = "FollowSchedule";
                resolvedValue = null;
                endTime = null;
                break;
            case "PermanentOverride":
                resolvedHold = "PermanentOverride";
                resolvedValue = value;
                endTime = null;
                break;
            case "TemporaryOverride":
            {
                if (!this.GetHoldEndTime().HasValue)
                {
                    // A temporary hold without an end time is refused instead of being turned into
                    // a permanent one.
                    throw new Exception("Invalid 'ThermostatHoldEndTime'");
                }

                resolvedHold = "TemporaryOverride";
                resolvedValue = value;
                endTime = GetHoldEndTime();

                break;
            }
            case "NextActivity":
            {
                resolvedHold = "TemporaryOverride";
                resolvedValue = value;

                // Gives the schedule the current local time, then reads b() and converts it back
                // to UTC; this throws NullReferenceException if LoadSchedules has not run.
                GetSchedule().c(this.ToLocal(DateTime.UtcNow));
                endTime = this.ToUtc(GetSchedule().b());

                break;
            }
            default:
                // Any other hold string, null included, lands here.
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The mode string from f() counts as scheduled only for the values listed; Away, Off,
    /// HeatingOff and null do not.
    /// </summary>
    public bool IsScheduleMode()
    {
        switch (f())
        {
            case "Cool":
            case "Heat":
            case "Auto":
            case "DayOff":
            case "AutoChangeover":
            case "AutoWithEco":
            case "AutoWithReset":
                return true;
            default:
                return false;
        }
    }

    public void LoadSchedules(JObject data)
    {
        List<SchedulePeriod> periods = new List<SchedulePeriod>();
        JArray saturdayPoints = null;
        // A null data object or a missing array leaves both schedules with no periods.
        JArray dailySchedules = data?["dailySchedules"] as JArray;
        if (dailySchedules != null)
        {
            foreach (JToken dailySchedule in dailySchedules)
            {
                string dayOfWeek = (string)dailySchedule["dayOfWeek"];
                // Days without a switchpoints array are skipped; Saturday's array is also kept to
                // seed the default week, and a later Saturday entry replaces an earlier one.
                if (!(dailySchedule["switchpoints"] is JArray switchPoints))
                {
                    continue;
                }

                if (dayOfWeek == "Saturday")
                {
                    saturdayPoints = switchPoints;
                }

                foreach (JObject switchPoint in switchPoints)
                {
                    // timeOfDay must start "H:M"; extra parts such as seconds are ignored, and a
                    // point with a missing or unparsable time is dropped.
                    string[] timeParts = ((string)switchPoint["timeOfDay"])?.Split(':');
                    if (timeParts == null || timeParts.Length < 2)
                    {
                        continue;
                    }

                    if (!int.TryParse(timeParts[0], out int hours) || !int.TryParse(timeParts[1], out int minutes))
                    {
                        continue;
                    }

                    // Offsets count minutes from Monday 00:00, 1440 per day; an unrecognised day
                    // name stays at 0 and so falls on Monday.
                    int offset = 0;
                    switch (dayOfWeek)
                    {
                        case "Monday":
                            offset = 0;
                            break;
                        case "Tuesday":
                            offset = 1440;
                            break;
                        case "Wednesday":
                            offset = 2880;
                            break;
                        case "Thursday":
                            offset = 4320;
                            break;
                        case "Friday":
                            offset = 5760;
                            break;
                        case "Saturday":
                            offset = 7200;
                            break;
                        case "Sunday":
                            offset = 8640;
                            break;
                    }

                    // Example: Wednesday 06:30 gives 2880 + 390 = 3270 and the id "p3270".
                    offset = offset + hours * 60 + minutes;
                    SchedulePeriod period = new SchedulePeriod();
                    period.a(string.Format("p{0}", offset));
                    period.a(offset);
                    period.a(ReadPointValue(switchPoint));
                    periods.Add(period);
                }
            }
        }
        // Anchored on Monday to match the offsets above.
        this.SetSchedule(new Schedule(periods, DayOfWeek.Monday));

        // Default week: Saturday's points copied onto days 0 to 6, so a 07:00 point becomes
        // offsets 420, 1860 and so on up to 9060.
        List<SchedulePeriod> defaultPeriods = new List<SchedulePeriod>();
        if (saturdayPoints != null)
        {
            int minutesPerDay = 1440;
            for (int day = 0; day <= 6; day++)
            {
                foreach (JObject switchPoint in saturdayPoints)
                {
                    string[] timeParts = ((string)switchPoint["timeOfDay"])?.Split(':');
                    if (timeParts == null || timeParts.Length < 2)
                    {
                        continue;
                    }

                    if (!int.TryParse(timeParts[0], out int hours) || !int.TryParse(timeParts[1], out int minutes))
                    {
                        continue;
                    }

                    int offset = day * minutesPerDay;
                    offset = offset + hours * 60 + minutes;
                    SchedulePeriod period = new SchedulePeriod();
                    period.a(string.Format("p{0}", offset));
                    period.a(offset);
                    period.a(ReadPointValue(switchPoint));
                    defaultPeriods.Add(period);
                }
            }
        }
        this.SetDefaultSchedule(new Schedule(defaultPeriods, DayOfWeek.Monday));
    }

    protected string FormatTemperature(double? value)
    {
        if (value.HasValue)
        {
            // Math.Round uses banker's rounding, so 21.25 becomes 21.2, and ToString follows the
            // current culture's decimal separator.
            return Math.Round(value.Value, 1).ToString();
        }
        return null;
    }

    public override void UpdateVariables()
    {
        string holdStateText;
        // A false from fyr() means a temporary override; null or true falls through to the mode
        // check.
        bool? followsSchedule = fyr();
        if (followsSchedule.HasValue && !followsSchedule.Value)
        {
            holdStateText = "TemporaryOverride";
        }
        else if (!string.IsNullOrEmpty(this.f()))
        {
            holdStateText = IsScheduleMode() ? "FollowSchedule" : "PermanentOverride";
        }
        else
        {
            holdStateText = "Unknown";
        }

        string mode = this.f();
        string activity;
        string state;
        DateTime? endTime;
        // For away and off modes the mode itself is the activity and the stored hold state is
        // ignored.
        if (mode == "Away" || mode == "HeatingOff" || mode == "Off")
        {
            activity = this.f();
            state = holdStateText;
            endTime = fyq();
        }
        else
        {
            // Otherwise the stored hold state decides; a null or unrecognised value reports
            // Unknown for both the activity and the state.
            switch (this.GetHoldState())
            {
                case "FollowSchedule":
                    activity = this.f();
                    state = holdStateText;
                    endTime = fyq();
                    break;
                case "PermanentOverride":
                    activity = "Manual";
                    state = this.GetHoldState();
                    endTime = null;
                    break;
                case "TemporaryOverride":
                    activity = "Manual";
                    state = this.GetHoldState();
                    endTime = GetHoldEndTime();
                    break;
                default:
                    activity = "Unknown";
                    state = "Unknown";
                    endTime = null;
                    break;
            }
        }

        // Variables are matched by the name that b() returns.
        foreach (Variable variable in base.a())
        {
            switch (variable.b())
            {
                case "temperature":
                    variable.a(FormatTemperature(GetTargetTemperature()), "C");
                    break;
                case "holdState":
                    variable.d(state);
                    break;
                case "holdEndTime":
                    if (endTime.HasValue)
                    {
                        // Shown as a short time in the current culture, after conversion to local
                        // time.
                        variable.d(this.ToLocal(endTime.Value).ToString("t"));
                        break;
                    }
                    variable.hmv();
                    break;
                case "holdActivity":
                    variable.d(GetActivityName(activity));
                    break;
                default:
                    // Every other name goes to UpdateVariable, which does nothing unless a
                    // subclass overrides it.
                    UpdateVariable(variable);
                    break;
            }
        }
    }

    protected virtual void UpdateVariable(Variable variable)
    {
    }
}
